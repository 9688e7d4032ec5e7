/*
 * Sets up the Minato survivor by overriding the SurvivorBase hooks. Names, body stats and renderer
 * materials are plain properties, and InitializeCharacter runs the setup steps in a fixed order.
 * That order matters because later steps read assetBundle and the prefab properties, which this
 * class never assigns itself and reads only after base.InitializeCharacter has run. Skills are
 * built only after the cloned body's state machines and generic skills are cleared. Two static
 * handlers added in AddHooks change stats from buffs and react to server-side damage dealt by this
 * body, using a body index that is looked up lazily and cached in a static field.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Modules.Characters;
using MinatoMod.Survivors.Minato.Bonds;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.KyuubiMode;
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2.WwiseUtils;
using RoR2.Skills;
using System.Linq;
using EntityStates;

namespace MinatoMod.Survivors.Minato
{
    public class MinatoSurvivor : SurvivorBase<MinatoSurvivor>
    {
        /// <summary>
        /// Prefix for every language token built here; for example the body name token becomes
        /// QUANENIA_MINATO_NAME and the passive name QUANENIA_MINATO_PASSIVE_NAME.
        /// </summary>
        public const string MINATO_PREFIX = "QUANENIA_MINATO_";

        public override string assetBundleName => "minatobundle";

        public override string bodyName => "MinatoBody";

        public override string masterName => "MinatoMonsterMaster";

        public override string modelPrefabName => "mdlMinato";
        public override string displayPrefabName => "MinatoDisplay";

        public override string survivorTokenPrefix => MINATO_PREFIX;

        /// <summary>
        /// Expression-bodied, so each read builds a new BodyInfo and loads the portrait from
        /// assetBundle again, which therefore must already be set when this is read.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = MINATO_PREFIX + "NAME",
            subtitleNameToken = MINATO_PREFIX + "SUBTITLE",
            characterPortrait = assetBundle.LoadAsset<Texture>("texMinatoIcon"),
            bodyColor = new Color(1f, 0.85f, 0.35f),
            sortPosition = 105,
            crosshair = Asset.LoadCrosshair("SimpleDot"),
            podPrefab = null,

            maxHealth = 110f,
            healthRegen = 1.5f,
            armor = 12f,
            damage = 12f,
            moveSpeed = 7.5f,

            jumpCount = 2,
        };

        /// <summary>
        /// Also rebuilt on each read. Each entry pairs a child name on the model with a material;
        /// the KCM body and coat materials go through KyuubiContent.ChakraMaterial first, with
        /// false for the body and true for the coat, while the KCM eyes use the bundle material as
        /// loaded.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos => new CustomRendererInfo[]
        {
            new CustomRendererInfo
            {
                childName = "MinatoBody",
                material = assetBundle.LoadMaterial("matMinatoBody")
            },
            new CustomRendererInfo
            {
                childName = "MinatoCloak",
                material = assetBundle.LoadMaterial("matMinatoCloak")
            },
            new CustomRendererInfo
            {
                childName = "MinatoEyes",
                material = assetBundle.LoadMaterial("matMinatoEyes")
            },
            new CustomRendererInfo
            {
                childName = "MinatoKunai",
                material = assetBundle.LoadMaterial("matMinatoKunai")
            },
            new CustomRendererInfo
            {
                childName = "KCMBody",
                material = KyuubiContent.ChakraMaterial(assetBundle.LoadMaterial("matKCMBody"), false)
            },
            new CustomRendererInfo
            {
                childName = "KCMCoat",
                material = KyuubiContent.ChakraMaterial(assetBundle.LoadMaterial("matKCMCoat"), true)
            },
            new CustomRendererInfo
            {
                childName = "KCMEyes",
                material = assetBundle.LoadMaterial("matKCMEyes")
            },
            new CustomRendererInfo
            {
                childName = "MinatoSkinBody",
                material = assetBundle.LoadMaterial("matMinatoSkinBody")
            },
        };

        /// <summary>
        /// Returning null here and for itemDisplays supplies no unlock requirement and no item
        /// display rules.
        /// </summary>
        public override UnlockableDef characterUnlockableDef => null;

        public override ItemDisplaysBase itemDisplays => null;

        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        /// <summary>
        /// Stays None until the BodyCatalog lookup in IsMinato succeeds, so the lookup is retried
        /// on each call while it is still None.
        /// </summary>
        private static BodyIndex minatoBodyIndex = BodyIndex.None;

        public override void InitializeCharacter()
        {
            // Must come first: MinatoBuffs.Init(assetBundle), the skill icons and the AddComponent
            // calls below all read assetBundle or prefab properties that this class does not
            // assign.
            base.InitializeCharacter();

            StormVoice.Init(new[] { "Minato_Voices.bnk", "Minato_Sfx.bnk" });

            MinatoDamage.Init();

            MinatoStates.Init();
            MinatoTokens.Init();

            // MinatoBuffs and MinatoAssets fields are read later by the stat and damage handlers
            // and by skill states such as KunaiThrow, which fires MinatoAssets.kunaiProjectile.
            MinatoBuffs.Init(assetBundle);
            MinatoAssets.Init(assetBundle);

            // State machines are rebuilt before skills because the skill defs name the Body and
            // Weapon machines made there.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            AdditionalBodySetup();

            AddHooks();

            KyuubiContent.Init(assetBundle, bodyName);
            KyuubiContent.AddHooks();

            bodyPrefab.AddComponent<FormController>();
            MinatoKizuna.Init();
        }

        /// <summary>
        /// Components that need the whole body go on bodyPrefab, and visual ones such as the kunai
        /// trail, tilt and chakra go on the model object, after the hitboxes have been placed on
        /// that same model.
        /// </summary>
        private void AdditionalBodySetup()
        {
            AddHitboxes();

            bodyPrefab.AddComponent<HiraishinIndicator>();

            HiraishinHud.Init();

            bodyPrefab.AddComponent<SprintAfterimages>();

            characterModelObject.AddComponent<KunaiTrail>();

            characterModelObject.AddComponent<ModelTilt>();

            CloakPhysics.Setup(characterModelObject);

            characterModelObject.AddComponent<KyuubiChakra>();

            // The body enters MinatoIntro as its first state and uses Commando's DeathState on
            // death.
            prefabCharacterBody.preferredInitialStateType = new SerializableEntityStateType(typeof(MinatoMod.Survivors.Minato.SkillStates.MinatoIntro));
            bodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));

            Ragdoll.Setup(characterModelObject);

            bodyPrefab.AddComponent<MinatoVoice>();
            // displayPrefab can be null, so the lobby voice is only added when it exists.
            if (displayPrefab) displayPrefab.AddComponent<MinatoLobbyVoice>();

            // Both prefabs get a SoundbankLoader holding the same MinatoSounds.soundbanks list;
            // the check inside the loop skips a null displayPrefab.
            foreach (var prefab in new[] { bodyPrefab, displayPrefab })
            {
                if (prefab) prefab.AddComponent<SoundbankLoader>().soundbankStrings = MinatoSounds.soundbanks;
            }
        }

        /// <summary>
        /// Builds three hitbox groups of one box each on the model. Each box sits in front of the
        /// body on +z and grows from the kunai box (2.8 wide, 1.4 ahead) through the wide box (4.0,
        /// 1.5 ahead) to the Kyuubi box (5.0, 2 ahead).
        /// </summary>
        public void AddHitboxes()
        {
            Prefabs.SetupHitBoxGroup(characterModelObject, "KunaiGroup", new[] {
                CreateHitboxTransform("KunaiHitbox", new Vector3(0f, 1.1f, 1.4f), new Vector3(2.8f, 2.6f, 2.9f)) });

            Prefabs.SetupHitBoxGroup(characterModelObject, "KunaiWideGroup", new[] {
                CreateHitboxTransform("KunaiWideHitbox", new Vector3(0f, 1.2f, 1.5f), new Vector3(4.0f, 3.2f, 3.4f)) });

            Prefabs.SetupHitBoxGroup(characterModelObject, "KyuubiGroup", new[] {
                CreateHitboxTransform("KyuubiHitbox", new Vector3(0f, 1.2f, 2f), new Vector3(5.0f, 3.8f, 4.4f)) });
        }

        // child of the model, with world position and size divided through the parent's lossy scale
        private Transform CreateHitboxTransform(string name, Vector3 localPosition, Vector3 size)
        {
            var modelTransform = characterModelObject.transform;
            var hitboxTransform = new GameObject(name).transform;
            // worldPositionStays is false, so the position and scale set below are taken directly
            // as local values under the model.
            hitboxTransform.SetParent(modelTransform, false);

            // Dividing by lossyScale makes the given numbers hold in world units whatever the
            // model's scale: with a lossy scale of 0.5 on every axis, a size of 2.8 becomes a
            // local scale of 5.6, which is 2.8 in world units. A zero axis in the scale would give
            // infinite values.
            Vector3 lossyScale = modelTransform.lossyScale;
            hitboxTransform.localPosition = new Vector3(localPosition.x / lossyScale.x, localPosition.y / lossyScale.y, localPosition.z / lossyScale.z);
            hitboxTransform.localScale = new Vector3(size.x / lossyScale.x, size.y / lossyScale.y, size.z / lossyScale.z);

            return hitboxTransform;
        }

        public override void InitializeEntityStateMachines()
        {
            //clear existing state machines from your cloned body (probably commando)
            Prefabs.ClearEntityStateMachines(bodyPrefab);

            //the main "Body" state machine has some special properties
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(MinatoMain), typeof(SpawnTeleporterState));

            // The Weapon machine runs the kunai primary and HiraishinCast, separate from the Body
            // machine that Rasengan, Senko and the Hiraishin jump use.
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon", null, null, true, true);
        }

        public override void InitializeSkills()
        {
            //remove the genericskills from the commando body we cloned
            Skills.ClearGenericSkills(bodyPrefab);
            //add our own
            AddPassiveSkill();
            // Each Add method first creates the generic skill and family for its slot and then
            // adds its single skill def to it.
            AddPrimarySkills();
            AddSecondarySkills();
            AddUtilitySkills();
            AddSpecialSkills();
        }

        private void AddPassiveSkill()
        {
            // The passive is only an entry on SkillLocator with name, description and icon; it
            // starts no state.
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = MINATO_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = MINATO_PREFIX + "PASSIVE_DESCRIPTION",
                icon = assetBundle.LoadAsset<Sprite>("texMinatoPassiveIcon"),
            };
        }

        private void AddPrimarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);

            // Built with the positional SkillDefInfo constructor on the Weapon machine, then set
            // to four combo steps with a grace time of 0.6 seconds between them.
            var Kunai = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo
            (
                "MinatoKunai",
                MINATO_PREFIX + "PRIMARY_KUNAI_NAME",
                MINATO_PREFIX + "PRIMARY_KUNAI_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texMinatoPrimaryIcon"),
                new SerializableEntityStateType(typeof(MinatoPrimary)),
                "Weapon",
                true
            ));
            Kunai.stepCount = 4;
            Kunai.stepGraceDuration = 0.6f;

            Skills.AddPrimarySkills(bodyPrefab, new SkillDef[] { Kunai });
        }

        private void AddSecondarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary);

            // Runs RasenganForm on the Body machine at Skill priority with one stock; mustKeyPress
            // needs a fresh press, and sprinting is not cancelled when it starts.
            var Rasengan = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "MinatoRasengan",
                skillNameToken = MINATO_PREFIX + "SECONDARY_RASENGAN_NAME",
                skillDescriptionToken = MINATO_PREFIX + "SECONDARY_RASENGAN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texMinatoSecondaryIcon"),

                activationState = new SerializableEntityStateType(typeof(RasenganForm)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.Skill,

                baseRechargeInterval = MinatoStaticValues.rasenganCooldown,
                baseMaxStock = 1,

                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            Skills.AddSecondarySkills(bodyPrefab, new SkillDef[] { Rasengan });
        }

        private void AddUtilitySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility);

            // With requiredStock and stockToConsume at 0 the skill can start with an empty stock,
            // so HiraishinCast can still jump to a mark at zero stock. It calls DeductStock only
            // when it throws, and stock refills one at a time up to kunaiCharges.
            var Hiraishin = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "MinatoHiraishin",
                skillNameToken = MINATO_PREFIX + "UTILITY_HIRAISHIN_NAME",
                skillDescriptionToken = MINATO_PREFIX + "UTILITY_HIRAISHIN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texMinatoUtilityIcon"),

                activationState = new SerializableEntityStateType(typeof(HiraishinCast)),
                activationStateMachineName = "Weapon",
                interruptPriority = EntityStates.InterruptPriority.Skill,

                baseRechargeInterval = MinatoStaticValues.kunaiCooldown,
                baseMaxStock = MinatoStaticValues.kunaiCharges,
                rechargeStock = 1,
                // stock is spent by the cast itself, only when a kunai is thrown
                requiredStock = 0,
                stockToConsume = 0,

                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            Skills.AddUtilitySkills(bodyPrefab, new SkillDef[] { Hiraishin });
        }

        private void AddSpecialSkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special);

            // SenkoChain runs on the Body machine at PrioritySkill, one level above the Skill
            // priority given to Rasengan and Hiraishin.
            var Senko = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "MinatoSenko",
                skillNameToken = MINATO_PREFIX + "SPECIAL_SENKO_NAME",
                skillDescriptionToken = MINATO_PREFIX + "SPECIAL_SENKO_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("texMinatoSpecialIcon"),

                activationState = new SerializableEntityStateType(typeof(SenkoChain)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,

                baseRechargeInterval = MinatoStaticValues.senkoCooldown,
                baseMaxStock = 1,

                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            Skills.AddSpecialSkills(bodyPrefab, new SkillDef[] { Senko });
        }

        public override void InitializeSkins()
        {
            MinatoSkins.Init(prefabCharacterModel, displayPrefab, assetBundle.LoadAsset<Sprite>("texMainSkin"));
        }

        //Character Master is what governs the brain of the character, tells it how to behave, where to spawn, your ai, etc.
        public override void InitializeCharacterMaster()
        {
            MinatoAI.Init(bodyPrefab, masterName);
        }

        #region Hooks

        private void AddHooks()
        {
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;

            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
        }

        /// <summary>
        /// The first call after the catalog knows the body name stores the index in
        /// minatoBodyIndex, and later calls only compare it. Returns false for a null body, for a
        /// body with no index, and while the cached index is still None.
        /// </summary>
        public static bool IsMinato(CharacterBody body)
        {
            if (minatoBodyIndex == BodyIndex.None && Modules.Characters.CharacterBase<MinatoSurvivor>.instance != null)
            {
                minatoBodyIndex = BodyCatalog.FindBodyIndex(Modules.Characters.CharacterBase<MinatoSurvivor>.instance.bodyName);
            }

            return body && body.bodyIndex != BodyIndex.None && body.bodyIndex == minatoBodyIndex;
        }

        /// <summary>
        /// Both buffs add into the RecalculateStatsAPI accumulators, so they combine with other
        /// modifiers rather than replacing them; a body holding both gets the slow and the speed-up
        /// together.
        /// </summary>
        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // slow: 18% off move speed
            if (sender.HasBuff(MinatoBuffs.slowedBuff))
            {
                args.moveSpeedReductionMultAdd += MinatoStaticValues.comboMoveSlow;
            }

            // flash: 30% up on attack and move speed
            if (sender.HasBuff(MinatoBuffs.flashBuff))
            {
                args.attackSpeedMultAdd += MinatoStaticValues.flashAttackSpeed;
                args.moveSpeedMultAdd += MinatoStaticValues.flashMoveSpeed;
            }
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            // Only the server handles this, and only for hits by a Minato body on a body; reports
            // without an attacker match or a victim body return here.
            if (!NetworkServer.active || report == null || !IsMinato(report.attackerBody) || !report.victimBody) return;

            DamageInfo dmg = report.damageInfo;
            // self-inflicted damage is ignored
            if (report.attackerBody == report.victimBody || dmg == null) return;

            // sealing hits on a living target mark it for a while
            if (MinatoDamage.WritesSeal(dmg) && report.victim && report.victim.alive)
            {
                // The victim is claimed through MinatoKizuna first, then given the mark buff for
                // sealDuration seconds.
                MinatoKizuna.OwnMark(report.victimBody);
                report.victimBody.AddTimedBuff(MinatoBuffs.markBuff, MinatoStaticValues.sealDuration);
            }

            // killing primary hits with a force of 700 or 1200 throw the victim back
            if (!report.victim.alive && (dmg.damageType.damageSource & DamageSource.Primary) != 0)
            {
                // Magnitudes are matched within 1 rather than exactly: against a constant of 700,
                // a force of 699.5 counts and 701 does not. The victim is then pushed along the
                // hit's direction with finisherKillForce in place of the original magnitude.
                if (Mathf.Abs(dmg.force.magnitude - MinatoStaticValues.finisherForce) < 1f || Mathf.Abs(dmg.force.magnitude - KyuubiMode.KyuubiStaticValues.finisherForce) < 1f)
                {
                    report.victim.TakeDamageForce(dmg.force.normalized * MinatoStaticValues.finisherKillForce, true, false);
                }
            }
        }

        #endregion
    }
}
