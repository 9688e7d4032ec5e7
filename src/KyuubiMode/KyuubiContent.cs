/*
 * Builds and registers the Nine-Tails chakra form. Init binds the form key, creates the three form
 * buffs, effects, clone kunai projectile, four skill defs and entity states. It then packs them
 * into a FormDefinition registered with FormController, so those creators must run before the
 * definition is filled. AddHooks wires the server damage and death events that fill the form gauge
 * through FormGauge. It also adds the move speed stat hook used while the form buff is held and
 * sets up the HUD, mastery, damage meter and hit stop. ChakraMaterial and its cached ramp texture
 * tint materials with a glowing chakra rim.
 */
using BepInEx.Configuration;
using EntityStates;
using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.SkillStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.KyuubiMode
{
    public static class KyuubiContent
    {
        /// <summary>
        /// Set at the end of Init. IsHim compares against this exact instance, so only bodies
        /// registered with this definition feed the gauge.
        /// </summary>
        public static FormDefinition definition;
        public static BuffDef formBuff;
        public static BuffDef gaugeBuff;
        public static BuffDef exhaustedBuff;

        public static SteppedSkillDef blows;
        public static SkillDef rasengan;
        public static SkillDef hiraishin;
        public static SkillDef clone;

        public static GameObject auraPrefab;
        public static GameObject skinFlamesPrefab;
        public static GameObject armsBurstEffect;
        public static GameObject enterBurstEffect;
        public static GameObject cloneStrikeEffect;
        public static GameObject cloneKunaiProjectile;
        public static NetworkSoundEventDef cloneImpactSound;

        /// <summary>
        /// Defaults to X.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> key;

        /// <summary>
        /// Kept from Init so CreateSkills can load icons from it.
        /// </summary>
        private static AssetBundle bundle;
        private static Texture2D fresnelRamp;

        public static void Init(AssetBundle assetBundle, string bodyName)
        {
            bundle = assetBundle;
            key = Config.BindAndOptions("Nine-Tails Chakra Mode", "Form key", new KeyboardShortcut(KeyCode.X),
                                        "The key that brings the Nine-Tails' chakra over him once its gauge holds a quarter, and lets it go", false);

            Color color = new Color(1f, 0.7f, 0.15f);
            Sprite icon = assetBundle.LoadAsset<Sprite>("texKyuubiTransformIcon");
            formBuff = Content.CreateAndAddBuff("MinatoKyuubiMode", icon, color, false, false);
            // The form and gauge buffs are hidden. Of the three buffs, only the exhaustion buff is
            // left visible.
            formBuff.isHidden = true;
            gaugeBuff = Content.CreateAndAddBuff("MinatoKyuubiGauge", null, color, true, false);
            gaugeBuff.isHidden = true;
            exhaustedBuff = Content.CreateAndAddBuff("MinatoChakraSpent", icon, new Color(0.45f, 0.42f, 0.5f), false, true);

            // These must run before the definition below, which reads auraPrefab and the four
            // skill defs.
            CreateEffects();
            CreateCloneKunai();
            CreateSkills();
            AddStates();

            FormDefinition f = new FormDefinition();
            f.bodyName = bodyName;
            f.formBuff = formBuff;
            f.gaugeBuff = gaugeBuff;
            f.gaugeMax = KyuubiStaticValues.gaugeMax;
            f.enterThreshold = KyuubiStaticValues.enterThreshold;
            f.drainPerSecond = KyuubiStaticValues.drainPerSecond;
            f.key = key;
            f.primary = blows;
            f.secondary = rasengan;
            f.utility = hiraishin;
            f.special = clone;

            // Renderer names shown while the form is active.
            f.formRenderers = new[] { "KCMBody", "KCMCoat", "KCMEyes" };
            f.normalRenderers = MinatoSkins.all;
            f.skinRenderers = MinatoSkins.Worn;
            f.animatorParameter = "Kyuubi";
            f.auraPrefab = auraPrefab;
            f.auraChild = "Chest";

            f.nameToken = "QUANENIA_MINATO_KYUUBI_NAME";
            f.descriptionToken = "QUANENIA_MINATO_KYUUBI_DESCRIPTION";
            f.icon = icon;
            f.color = color;
            // Each factory builds a new state every time it is called, so no state instance is
            // shared between uses.
            f.enterState = () => new KyuubiEnter();
            f.exitState = () => new KyuubiExit();
            f.onServerExit = OnServerExit;
            f.onServerLeftover = OnServerLeftover;
            definition = f;

            // Registration comes last, once every field of the definition is set.
            FormController.Register(definition);
            FormMastery.Init();
        }

        public static void AddHooks()
        {
            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
            FormHud.Init();
            FormMastery.AddHooks();

            // The meter only counts bodies that have some registered form definition.
            DamageMeter.Init("Minato", body => FormController.DefinitionOf(body) != null);
            // Seal-cut hits are tagged by damage source, checking Secondary first, then Special,
            // and otherwise calling the hit Utility. So a hit flagged both Secondary and Special
            // reads "Seals M2". Other hits get a null tag.
            DamageMeter.tag = info => MinatoDamage.IsSealCut(info) ? ((info.damageType.damageSource & DamageSource.Secondary) != 0 ? "Seals M2" :
                                                                      (info.damageType.damageSource & DamageSource.Special) != 0 ? "Seals Special" :
                                                                      "Seals Utility") : null;
            DamageMeter.stageNote = SealStats.Report;
            HitStop.Init(body => FormController.DefinitionOf(body) != null);
        }

        /// <summary>
        /// Returns false for a missing body and before the buff has been created.
        /// </summary>
        public static bool IsTransformed(CharacterBody body)
        {
            return body && formBuff && body.HasBuff(formBuff);
        }

        public static bool IsExhausted(CharacterBody body)
        {
            return body && exhaustedBuff && body.HasBuff(exhaustedBuff);
        }

        private static void OnServerExit(CharacterBody body)
        {
            // Exhaustion is given only when the form ended with the gauge practically empty (0.01
            // or less) and the body is alive. Leaving with gauge left over gives none.
            FormGauge gauge = FormGauge.Of(body);
            if (gauge && gauge.value <= 0.01f && body.healthComponent && body.healthComponent.alive)
            {
                body.AddTimedBuff(exhaustedBuff, KyuubiStaticValues.exhaustionDuration);
            }
        }

        private static void OnServerLeftover(CharacterBody body, float left)
        {
            // The leftover gauge becomes a number of seal stacks. For left 0.4 and
            // leftoverSealPercent 15, 40 / 15 is about 2.67, which rounds to 3.
            int count = Mathf.RoundToInt(left * 100f / KyuubiStaticValues.leftoverSealPercent);
            if (count <= 0 || !MinatoBuffs.markBuff || !body.teamComponent) { return; }

            TeamIndex team = body.teamComponent.teamIndex;
            foreach (CharacterBody enemy in CharacterBody.readOnlyInstancesList)
            {
                if (!enemy || !enemy.healthComponent || !enemy.healthComponent.alive || !enemy.teamComponent) { continue; }
                if (!TeamManager.IsTeamEnemy(team, enemy.teamComponent.teamIndex)) { continue; }
                // Distance runs core to core, and the enemy's own radius is added, so a large
                // enemy whose center is just outside the radius still counts.
                if (Vector3.Distance(enemy.corePosition, body.corePosition) > KyuubiStaticValues.leftoverSealRadius + enemy.radius) { continue; }
                // Each stack is added on its own with its own timer, so an enemy in range gets
                // count stacks.
                for (int i = 0; i < count; i++) { enemy.AddTimedBuff(MinatoBuffs.markBuff, MinatoStaticValues.sealDuration); }
            }
        }

        private static bool IsHim(CharacterBody body)
        {
            return body && FormController.DefinitionOf(body) == definition;
        }

        public static bool ArrivalBurst(CharacterBody body, Vector3 point)
        {
            // Fires only on the body's authority and only while the form is shown. The bool tells
            // the caller whether a burst happened.
            if (!body || !body.hasEffectiveAuthority || !FormController.Shown(body)) { return false; }

            BlastAttack attack = new BlastAttack { attacker = body.gameObject, inflictor = body.gameObject };
            // Falls back to the player team when the body has no team component.
            attack.teamIndex = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;
            attack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            attack.position = point;
            attack.radius = KyuubiStaticValues.armsRadius;
            attack.falloffModel = BlastAttack.FalloffModel.None;
            attack.baseDamage = KyuubiStaticValues.armsDamageCoefficient * body.damage;
            attack.baseForce = KyuubiStaticValues.armsForce;
            attack.bonusForce = Vector3.up * 400f;
            attack.crit = body.RollCrit();
            attack.damageType = DamageTypeCombo.GenericUtility;
            attack.procCoefficient = 1f;
            // MinatoDamage.Arrival is applied before Fire, since the blast is dealt by Fire.
            MinatoDamage.Arrival(attack);
            attack.Fire();

            // The effect is scaled by the same radius the blast uses.
            if (armsBurstEffect) { EffectManager.SpawnEffect(armsBurstEffect, new EffectData { origin = point, scale = KyuubiStaticValues.armsRadius }, true); }
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave { amplitude = 2f, frequency = 25f, cycleOffset = 0f }, 0.25f, 21f, true);
            return true;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            if (!NetworkServer.active || report == null || !IsHim(report.attackerBody) || report.victimBody == report.attackerBody) { return; }
            // Hits are skipped while exhausted, and also when the damage type has a particular bit
            // set, so no gauge is gained from them.
            if (IsExhausted(report.attackerBody) || ((uint)report.damageInfo.damageType.damageType & 67108864u) != 0) { return; }
            float proc = report.damageInfo.procCoefficient;
            // While transformed, every hit uses the transformed rate scaled by its proc
            // coefficient. It returns before the arrival and senko checks, so those flat amounts
            // apply only outside the form.
            if (IsTransformed(report.attackerBody))
            {
                FormGauge.Add(report.attackerBody, KyuubiStaticValues.gaugePerHitTransformed * proc);
                return;
            }
            // Arrival and senko hits add a flat amount that ignores proc coefficient. Every other
            // hit adds gaugePerHit times proc, so a hit with a proc coefficient of 0 adds nothing.
            if (MinatoDamage.IsArrival(report.damageInfo)) { FormGauge.Add(report.attackerBody, KyuubiStaticValues.gaugePerArrivalHit); return; }
            if (MinatoDamage.IsSenko(report.damageInfo)) { FormGauge.Add(report.attackerBody, KyuubiStaticValues.gaugePerSenkoHit); return; }
            FormGauge.Add(report.attackerBody, KyuubiStaticValues.gaugePerHit * proc);
        }

        private static void OnCharacterDeath(DamageReport report)
        {
            if (!NetworkServer.active || report == null || !IsHim(report.attackerBody) || IsExhausted(report.attackerBody)) { return; }
            CharacterBody victim = report.victimBody;
            // Champion or boss beats elite, which beats a normal kill. A missing victim counts as
            // a normal kill. This runs whether or not he is transformed.
            float value = victim && (victim.isChampion || victim.isBoss) ? KyuubiStaticValues.gaugePerBossKill : (victim && victim.isElite) ? KyuubiStaticValues.gaugePerEliteKill : KyuubiStaticValues.gaugePerKill;
            FormGauge.Add(report.attackerBody, value);
        }

        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // Added to the additive move speed multiplier only while the form buff is present.
            if (IsTransformed(sender)) { args.moveSpeedMultAdd += KyuubiStaticValues.moveSpeedBonus; }
        }

        private static void CreateSkills()
        {
            string prefix = "QUANENIA_MINATO_";

            blows = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo(
                "MinatoKyuubiBlows", prefix + "KYUUBI_BLOWS_NAME", prefix + "KYUUBI_BLOWS_DESCRIPTION",
                bundle.LoadAsset<Sprite>("texKyuubiPrimaryIcon"), new SerializableEntityStateType(typeof(KcmPrimary)), "Weapon", true));
            // Four steps, matching KcmBlow's clamp of swingIndex to 0..3. The grace time keeps the
            // combo index for 0.6 seconds between presses.
            blows.stepCount = 4;
            blows.stepGraceDuration = 0.6f;

            rasengan = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "MinatoKyuubiRasengan",
                skillNameToken = prefix + "KYUUBI_RASENGAN_NAME",
                skillDescriptionToken = prefix + "KYUUBI_RASENGAN_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texKyuubiSecondaryIcon"),
                activationState = new SerializableEntityStateType(typeof(KcmRasenganForm)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = KyuubiStaticValues.rasenganCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            hiraishin = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "MinatoKyuubiHiraishin",
                skillNameToken = prefix + "KYUUBI_HIRAISHIN_NAME",
                skillDescriptionToken = prefix + "KYUUBI_HIRAISHIN_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texKyuubiUtilityIcon"),
                activationState = new SerializableEntityStateType(typeof(KcmHiraishinCast)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = KyuubiStaticValues.kunaiCooldown,
                baseMaxStock = KyuubiStaticValues.kunaiCharges,
                rechargeStock = 1,
                requiredStock = 0,
                stockToConsume = 0,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            clone = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "MinatoKyuubiClone",
                skillNameToken = prefix + "KYUUBI_CLONE_NAME",
                skillDescriptionToken = prefix + "KYUUBI_CLONE_DESCRIPTION",
                skillIcon = bundle.LoadAsset<Sprite>("texKyuubiSpecialIcon"),
                activationState = new SerializableEntityStateType(typeof(KcmCloneThrow)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = KyuubiStaticValues.cloneCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });
        }

        /// <summary>
        /// Every state type that the skill defs, the KcmPrimary overrides and the form's enter and
        /// exit factories construct is registered here.
        /// </summary>
        private static void AddStates()
        {
            Content.AddEntityState(typeof(KyuubiEnter));
            Content.AddEntityState(typeof(KyuubiExit));
            Content.AddEntityState(typeof(KcmPrimary));
            Content.AddEntityState(typeof(KcmBlow));
            Content.AddEntityState(typeof(KcmAirBlow));
            Content.AddEntityState(typeof(KcmDive));
            Content.AddEntityState(typeof(KcmRasenganForm));
            Content.AddEntityState(typeof(KcmRasenganDash));
            Content.AddEntityState(typeof(KcmRasenganStrike));
            Content.AddEntityState(typeof(KcmHiraishinCast));
            Content.AddEntityState(typeof(KcmHiraishinJump));
            Content.AddEntityState(typeof(KcmCloneThrow));
        }

        private static void CreateEffects()
        {
            auraPrefab = MinatoAssets.LoadPrefab("MinatoKyuubiAura");
            // Flicker is added to the aura's lights, and fades of 0.4 and 0.6 seconds are added to
            // the two bursts, only when the prefab loaded.
            if (auraPrefab) { LightFlicker.AddTo(auraPrefab); }
            skinFlamesPrefab = MinatoAssets.LoadPrefab("MinatoKyuubiSkinFlames");

            armsBurstEffect = MinatoAssets.LoadScaledEffect("MinatoChakraArms", 1f, KyuubiSounds.arms);
            if (armsBurstEffect) { LightFade.AddTo(armsBurstEffect, 0.4f); }
            enterBurstEffect = MinatoAssets.LoadScaledEffect("MinatoKyuubiBurst", 1.5f, KyuubiSounds.enter);
            if (enterBurstEffect) { LightFade.AddTo(enterBurstEffect, 0.6f); }
            // KyuubiSounds properties are read once here, so the sound names are fixed at this
            // point.
            cloneImpactSound = Content.CreateAndAddNetworkSounds(KyuubiSounds.cloneImpact);
            cloneStrikeEffect = CreateCloneStrikeEffect();
        }

        private static GameObject CreateCloneStrikeEffect()
        {
            // A temporary scene object is cloned into a prefab and then destroyed, leaving only
            // the clone.
            GameObject empty = new GameObject("MinatoCloneStrike");
            GameObject obj = PrefabAPI.InstantiateClone(empty, "MinatoCloneStrike", false);
            UnityEngine.Object.Destroy(empty);

            EffectComponent effect = obj.AddComponent<EffectComponent>();
            effect.applyScale = false;
            effect.parentToReferencedTransform = false;
            effect.positionAtReferencedTransform = false;

            VFXAttributes attributes = obj.AddComponent<VFXAttributes>();
            // Always shown and never pooled. DestroyOnTimer removes each instance after 2 seconds,
            // and CloneStrikeVisual holds what the effect looks like.
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            attributes.DoNotPool = true;

            obj.AddComponent<DestroyOnTimer>().duration = 2f;
            obj.AddComponent<CloneStrikeVisual>();

            Content.CreateAndAddEffectDef(obj);
            return obj;
        }

        private static void CreateCloneKunai()
        {
            cloneKunaiProjectile = MinatoAssets.CreateKunaiProjectile("MinatoCloneKunaiProjectile", "MinatoChakraKunaiGhost", true);
            // If the projectile could not be built, it stays null and the tweaks below are
            // skipped.
            if (!cloneKunaiProjectile) { return; }
            // The clone's kunai is set to strike, lives 1 second and deals Special damage.
            cloneKunaiProjectile.GetComponent<HiraishinKunai>().strike = true;
            ProjectileSimple simple = cloneKunaiProjectile.GetComponent<ProjectileSimple>();
            if (simple) { simple.lifetime = 1f; }
            ProjectileDamage damage = cloneKunaiProjectile.GetComponent<ProjectileDamage>();
            if (damage) { damage.damageType = DamageTypeCombo.GenericSpecial; }
        }

        public static Material ChakraMaterial(Material material, bool coat)
        {
            // The passed material is changed in place and also returned. A null material comes
            // back as it is.
            if (!material) { return material; }
            material.SetColor("_Color", coat ? new Color(1f, 0.78f, 0.3f) : new Color(1f, 0.82f, 0.36f));
            // The main texture is reused as the emission texture. Coat materials get a slightly
            // stronger glow and rim boost than body materials.
            material.SetTexture("_EmTex", material.mainTexture);
            Materials.SetEmission(material, coat ? 0.55f : 0.45f, new Color(1f, 0.62f, 0.18f));
            material.EnableKeyword("FRESNEL_EMISSION");
            material.SetFloat("_FEON", 1f);
            material.SetTexture("_FresnelRamp", FresnelRamp());
            material.SetTexture("_FresnelMask", Texture2D.whiteTexture);
            material.SetFloat("_FresnelPower", 1.6f);
            material.SetFloat("_FresnelBoost", coat ? 3.2f : 2.6f);
            return material;
        }

        private static Texture2D FresnelRamp()
        {
            // Built once, then reused for every material.
            if (fresnelRamp) { return fresnelRamp; }

            Texture2D ramp = new Texture2D(64, 4, TextureFormat.RGBA32, false);
            ramp.wrapMode = TextureWrapMode.Clamp;
            ramp.name = "texMinatoChakraRim";
            // Cached before it is filled. The fill below completes before anything else can read
            // it.
            fresnelRamp = ramp;

            Color deep = new Color(1f, 0.32f, 0.05f);
            Color hot = new Color(1f, 0.85f, 0.4f);
            for (int x = 0; x < 64; x++)
            {
                // t runs from 0 to 1 across the 64 columns. Columns stay black until t is 0.3,
                // ease toward deep orange by 0.75, then toward hot yellow from 0.8 to 1. At x =
                // 34, t is about 0.54, InverseLerp gives 0.533, and SmoothStep gives about 0.55 of
                // the way to deep.
                float t = x / 63f;
                float rim = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.3f, 0.75f, t));
                Color c = Color.Lerp(Color.black, deep, rim);
                c = Color.Lerp(c, hot, Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.8f, 1f, t)));
                // All four rows get the same color, so only the horizontal position matters.
                for (int y = 0; y < 4; y++) { fresnelRamp.SetPixel(x, y, c); }
            }
            // Apply uploads the pixels to the GPU. Without it, the SetPixel writes would not show.
            fresnelRamp.Apply();
            return fresnelRamp;
        }
    }

    public static class KyuubiSounds
    {
        /// <summary>
        /// Each getter calls StormVoice.Sfx again on every read, passing a form sound and a
        /// base-game event name.
        /// </summary>
        public static string gather { get { return StormVoice.Sfx(MinatoSfx.KcmGather, "Play_voidman_transform"); } }
        public static string enter { get { return StormVoice.Sfx(MinatoSfx.KcmBurst, "Play_voidman_transform"); } }
        public static string exit { get { return StormVoice.Sfx(MinatoSfx.KcmEnd, "Play_voidman_transform_return"); } }
        public static string arms { get { return StormVoice.Sfx(MinatoSfx.KcmArms, "Play_acrid_shift_land"); } }
        public static string cloneImpact { get { return StormVoice.Sfx(MinatoSfx.CloneRasengan, "Play_vagrant_R_explode"); } }
    }
}
