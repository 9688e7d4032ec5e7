using System.Collections.Generic;
using KizunaMod;
using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.Bonds
{
    /// <summary>
    /// Registers Minato with the team-up system: his combo parts and their entity states, the
    /// checks, counts and places other heroes can query, the effects he shares, and his replies to
    /// allies' signals.
    /// </summary>
    internal static class MinatoKizuna
    {
        private const float lentMarkDuration = 8f;

        public static GameObject chargeEffect;
        private const float cloakRange = 40f;
        private const float cloakDuration = 8f;
        private const float cloakBarrier = 0.2f;
        public static BuffDef cloakBuff;

        private const int finisherSeals = 3;
        private const int stakesSeals = 4;

        public static void Init()
        {
            chargeEffect = CreateChargeEffect();
            Kizuna.RegisterCharacter("MinatoBody", FormController.Shown, chargeEffect);

            Kizuna.RegisterPart<DoubleRasenganMinato>("DoubleRasengan", "MinatoBody");
            Kizuna.RegisterPart<HiraishinRasenShurikenMinato>("HiraishinRasenShuriken", "MinatoBody");
            Kizuna.RegisterPart<LightningCageMinato>("LightningCage", "MinatoBody");
            Kizuna.RegisterPart<BlackKunaiMinato>("BlackKunai", "MinatoBody");
            Content.AddEntityState(typeof(DoubleRasenganMinato));
            Content.AddEntityState(typeof(HiraishinRasenShurikenMinato));
            Content.AddEntityState(typeof(LightningCageMinato));
            Content.AddEntityState(typeof(BlackKunaiMinato));

            Kizuna.RegisterPart<YinYangMinato>("YinYang", "MinatoBody");
            Kizuna.RegisterPart<OutOfTimeMinato>("OutOfTime", "MinatoBody");
            Content.AddEntityState(typeof(YinYangMinato));
            Content.AddEntityState(typeof(OutOfTimeMinato));

            Kizuna.RegisterPart<CrystalRasenganMinato>("CrystalRasengan", "MinatoBody");
            Content.AddEntityState(typeof(CrystalRasenganMinato));

            Kizuna.RegisterPart<FlashCleaverMinato>("FlashCleaver", "MinatoBody");
            Content.AddEntityState(typeof(FlashCleaverMinato));

            // Reads false while the mark buff is not loaded, so partners can query this check
            // without a null buff.
            Kizuna.RegisterCheck("Minato.Marked", body => (bool)(Object)MinatoBuffs.markBuff && body.HasBuff(MinatoBuffs.markBuff));
            Kizuna.RegisterCheck("Minato.FormulaClaim", Claim);
            Kizuna.RegisterPlaces("Minato.Kunai", StuckKunai);

            Kizuna.Share("Minato.Flash", MinatoAssets.flashEffect);
            Kizuna.Share("Minato.Seal", MinatoAssets.hiraishinSealEffect);

            // A kumite hit lends one seal with no thread, while a Sasuke finisher lends three and
            // threads to a Minato partner.
            Kizuna.On("NarutoSage.KumiteHit", signal => LendMarks(signal, 1, false));
            Kizuna.On("SasukeShippuden.FinisherHit", signal => LendMarks(signal, finisherSeals, true));
            // Amaterasu lends four seals only when the signal value reaches 1.
            Kizuna.On("SasukeRinnegan.AmaterasuHit", signal =>
            {
                if (signal.value >= 1f)
                {
                    LendMarks(signal, stakesSeals, true);
                }
            });
            Kizuna.On("NarutoSixPaths.Barrage", OnSixPathsBarrage);

            // The buff itself stays hidden, and Kizuna.ShowWhile ties its visible effect to it.
            cloakBuff = Content.CreateAndAddBuff("MinatoKuramaCloak", null, new Color(1f, 0.6f, 0.15f), false, false);
            cloakBuff.isHidden = true;
            Kizuna.ShowWhile(cloakBuff, Kizuna.KuramaCloak);

            // Claim records are keyed by body, so they are dropped at each server stage start and
            // no entries outlive the stage.
            Stage.onServerStageBegin += stage => ownFormulas.Clear();
            // Seals are the victim's mark stacks, or 0 while the mark buff is not loaded.
            Kizuna.RegisterCount("Minato.Seals", body => (bool)(Object)MinatoBuffs.markBuff ? body.GetBuffCount(MinatoBuffs.markBuff) : 0);
        }

        /// <summary>
        /// Lazy iterator: yields nothing for a null Minato or when no Minato–Haku pair exists,
        /// otherwise every mirror point of each Haku partner.
        /// </summary>
        public static IEnumerable<Vector3> PartnerMirrors(CharacterBody minato)
        {
            if (!(bool)(Object)minato)
            {
                yield break;
            }
            if (!Kizuna.AnyPair("MinatoBody", "HakuBody"))
            {
                yield break;
            }
            foreach (var haku in Kizuna.Partners(minato, "HakuBody"))
            {
                foreach (var point in Kizuna.Places("Haku.Mirrors", haku))
                {
                    yield return point;
                }
            }
        }

        /// <summary>
        /// Each Minato partner within 40 units of the source gets a barrier of 20% of full combined
        /// health and an 8 s cloak. For example, 1000 full combined health gives 200 barrier.
        /// </summary>
        private static void OnSixPathsBarrage(Kizuna.Signal signal)
        {
            if (!(bool)(Object)signal.source)
            {
                return;
            }
            foreach (var minato in Kizuna.Partners(signal.source, "MinatoBody"))
            {
                // Compares squared distances, 1600 against the squared offset, to avoid a square
                // root.
                if ((minato.corePosition - signal.source.corePosition).sqrMagnitude > cloakRange * cloakRange)
                {
                    continue;
                }
                if (!(bool)(Object)minato.healthComponent)
                {
                    continue;
                }
                minato.healthComponent.AddBarrier(minato.healthComponent.fullCombinedHealth * cloakBarrier);
                // Clearing first makes a repeated barrage restart the 8 s timer rather than add a
                // second stack.
                minato.ClearTimedBuffs(cloakBuff);
                minato.AddTimedBuff(cloakBuff, cloakDuration);
                Kizuna.Thread(signal.source, minato);
            }
        }

        /// <summary>
        /// Server only. The seal count travels as the signal value.
        /// </summary>
        public static void Arrived(CharacterBody minato, CharacterBody enemy, int seals)
        {
            if (!NetworkServer.active || !(bool)(Object)minato || !(bool)(Object)enemy)
            {
                return;
            }
            Kizuna.Raise("Minato.Arrived", new Kizuna.Signal { source = minato, other = enemy, point = enemy.corePosition, value = seals });
        }

        /// <summary>
        /// Returns null when the seal effect is not loaded, and the registration in Init then
        /// receives null.
        /// </summary>
        private static GameObject CreateChargeEffect()
        {
            if (!(bool)(Object)MinatoAssets.hiraishinSealEffect)
            {
                return null;
            }

            GameObject effect = PrefabAPI.InstantiateClone(MinatoAssets.hiraishinSealEffect, "KizunaChargeMinato", false);
            EffectComponent component = effect.GetComponent<EffectComponent>();
            // Follows the referenced transform but keeps its own position and its fixed 1.4 scale,
            // because applyScale is off and EffectData scale is ignored.
            component.parentToReferencedTransform = true;
            component.positionAtReferencedTransform = false;
            component.applyScale = false;
            effect.transform.localScale = Vector3.one * 1.4f;

            DestroyOnTimer timer = effect.GetComponent<DestroyOnTimer>();
            if ((bool)(Object)timer)
            {
                timer.duration = 1.2f;
            }

            Content.CreateAndAddEffectDef(effect);
            return effect;
        }

        /// <summary>
        /// Maps a marked victim to whether its formula has already been claimed.
        /// </summary>
        private static readonly Dictionary<CharacterBody, bool> ownFormulas = new Dictionary<CharacterBody, bool>();

        /// <summary>
        /// Starts an unclaimed record when the victim has no mark yet or is not tracked. A victim
        /// that is already marked and tracked keeps its claimed flag.
        /// </summary>
        public static void OwnMark(CharacterBody victim)
        {
            if (!NetworkServer.active || !(bool)(Object)victim)
            {
                return;
            }
            if (!((bool)(Object)MinatoBuffs.markBuff && victim.HasBuff(MinatoBuffs.markBuff)) || !ownFormulas.ContainsKey(victim))
            {
                ownFormulas[victim] = false;
            }
        }

        /// <summary>
        /// Returns true at most once per tracked victim while the mark lasts. Once the mark is gone
        /// the record is removed and the claim fails.
        /// </summary>
        private static bool Claim(CharacterBody victim)
        {
            if (!NetworkServer.active || !(bool)(Object)victim || !ownFormulas.TryGetValue(victim, out var owned))
            {
                return false;
            }
            if (!(bool)(Object)MinatoBuffs.markBuff || !victim.HasBuff(MinatoBuffs.markBuff))
            {
                ownFormulas.Remove(victim);
                return false;
            }
            if (owned)
            {
                return false;
            }
            ownFormulas[victim] = true;
            return true;
        }

        /// <summary>
        /// Adds seals only when the source has at least one Minato partner. Each seal is a separate
        /// 8 s mark stack, and only the first partner is threaded.
        /// </summary>
        private static void LendMarks(Kizuna.Signal signal, int seals, bool thread)
        {
            CharacterBody victim = signal.other;
            if (!(bool)(Object)signal.source || !(bool)(Object)victim || !(bool)(Object)victim.healthComponent ||
                !victim.healthComponent.alive || !(bool)(Object)MinatoBuffs.markBuff)
            {
                return;
            }
            List<CharacterBody> minatos = Kizuna.Partners(signal.source, "MinatoBody");
            if (minatos.Count == 0)
            {
                return;
            }
            for (int seal = 0; seal < seals; seal++)
            {
                victim.AddTimedBuff(MinatoBuffs.markBuff, lentMarkDuration);
            }
            if (thread)
            {
                Kizuna.Thread(signal.source, minatos[0]);
            }
        }

        /// <summary>
        /// Only this Minato's landed mark kunai count. Kunai still flying are left out, and a null
        /// Minato gives an empty list.
        /// </summary>
        private static List<Vector3> StuckKunai(CharacterBody minato)
        {
            List<Vector3> points = new List<Vector3>();
            if (!(bool)(Object)minato)
            {
                return points;
            }
            foreach (HiraishinKunai kunai in HiraishinKunai.all)
            {
                if ((bool)(Object)kunai && (Object)kunai.Owner == (Object)minato.gameObject && kunai.IsMark && !kunai.Flying)
                {
                    points.Add(kunai.transform.position);
                }
            }
            return points;
        }

        /// <summary>
        /// Scans every body for living Naruto clones whose minion owner's body is Minato's partner.
        /// Clones without an owner are skipped.
        /// </summary>
        public static IEnumerable<CharacterBody> PartnerClones(CharacterBody minato)
        {
            if (!(bool)(Object)minato)
            {
                yield break;
            }
            if (!Kizuna.AnyPair("MinatoBody", "NarutoShippudenBody"))
            {
                yield break;
            }
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!(bool)(Object)body || !(bool)(Object)body.healthComponent || !body.healthComponent.alive)
                {
                    continue;
                }
                if (!Kizuna.Check("NarutoShippuden.Clone", body))
                {
                    continue;
                }
                CharacterMaster owner = (bool)(Object)body.master && (bool)(Object)body.master.minionOwnership ? body.master.minionOwnership.ownerMaster : null;
                if ((bool)(Object)owner && Kizuna.ArePartners(minato, owner.GetBody()))
                {
                    yield return body;
                }
            }
        }

        /// <summary>
        /// Server only, and raised only when the body passes the clone check.
        /// </summary>
        public static void ArrivedBy(CharacterBody minato, CharacterBody body)
        {
            if (!NetworkServer.active || !(bool)(Object)minato || !(bool)(Object)body)
            {
                return;
            }
            if (!Kizuna.Check("NarutoShippuden.Clone", body))
            {
                return;
            }
            Kizuna.Raise("Minato.AtClone", new Kizuna.Signal { source = minato, other = body, point = body.corePosition });
        }
    }

    /// <summary>
    /// Shared base for Minato's combo parts. It holds his facing every fixed frame, owns the orb
    /// and the kunai thrown during the state, and removes both on exit.
    /// </summary>
    public abstract class MinatoKizunaPart : KizunaPart
    {
        protected static readonly Color goldRim = new Color(2.4f, 1.9f, 0.6f, 1f);
        protected static readonly Color goldFill = new Color(0.25f, 0.2f, 0.05f, 0.35f);

        protected GameObject orb;
        private readonly List<GameObject> thrownKunai = new List<GameObject>();
        private float orbFrom;
        private float orbTo;
        private float orbStart;
        private float orbGrowTime;
        protected Vector3 facing;

        public override void OnEnter()
        {
            base.OnEnter();
            facing = forward;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Face(facing);
        }

        protected static void Flash(Vector3 at, float scale)
        {
            if ((bool)(Object)MinatoAssets.flashEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = at, scale = scale }, false);
            }
        }

        protected static void Seal(Vector3 feet, float radius)
        {
            if ((bool)(Object)MinatoAssets.hiraishinSealEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.hiraishinSealEffect, new EffectData { origin = feet + Vector3.up * 0.05f, scale = radius }, false);
            }
        }

        /// <summary>
        /// Returns where Appear actually placed him, which callers keep instead of the requested
        /// feet point. The lift raises flashes from foot to core height.
        /// </summary>
        protected Vector3 FlashTo(Vector3 feet, Vector3 face, bool strike = false, bool ghost = true, Color? rim = null, Color? fill = null)
        {
            Vector3 lift = characterBody.corePosition - characterBody.footPosition;
            Vector3 from = characterBody.corePosition;
            if (ghost)
            {
                Afterimage.Spawn(gameObject, rim ?? goldRim, fill ?? goldFill, 0.45f);
                Flash(from, 1.3f);
            }
            Vector3 at = Appear(feet);
            facing = Kizuna.Level(face, forward);
            Face(facing);
            Flash(at + lift, 1.6f);
            // The streak is drawn only for jumps under 60 units, since 3600 is 60 squared.
            if (ghost && (at + lift - from).sqrMagnitude < 3600f)
            {
                FlashStreak.Create(from, at + lift, 0.45f, 0.3f, false);
            }
            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
            if (strike)
            {
                PlayCrossfade("FullBody, Override", "HiraishinStrike", "Roll.playbackRate", 0.45f, 0.03f);
                KunaiTrail.Emit(gameObject, 0.25f);
                Util.PlaySound(MinatoSounds.senkoCut, gameObject);
            }
            else
            {
                PlayCrossfade("FullBody, Override", "HiraishinLand", "Roll.playbackRate", 0.3f, 0.03f);
            }
            return at;
        }

        protected void Vanish()
        {
            Afterimage.Spawn(gameObject, goldRim, goldFill, 0.5f);
            Flash(characterBody.corePosition, 1.8f);
            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
            SetHidden(true);
            if ((bool)(Object)orb)
            {
                orb.SetActive(false);
            }
        }

        protected void Show()
        {
            SetHidden(false);
            if ((bool)(Object)orb)
            {
                orb.SetActive(true);
            }
        }

        /// <summary>
        /// Kunai are recorded so OnExit destroys them with the state. The throw falls back to the
        /// core position when KunaiTip is missing.
        /// </summary>
        protected GameObject Plant(Vector3 to, float flight)
        {
            Transform tip = FindModelChild("KunaiTip");
            GameObject kunai = PlantedKunai.Throw(tip ? tip.position : characterBody.corePosition, to, flight);
            if ((bool)(Object)kunai)
            {
                thrownKunai.Add(kunai);
            }
            return kunai;
        }

        protected void PlayThrow(float releaseIn)
        {
            // Playback rate is releaseIn / 0.43, so a 0.15 s release gives about 0.35.
            PlayCrossfade("FullBody, Override", "SenkoThrow", "Roll.playbackRate", releaseIn / 0.43f, 0.05f);
            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
        }

        /// <summary>
        /// Replaces any existing orb, and does nothing when RasenganPoint or the orb prefab is
        /// missing. Sizes are in orb units, drawn at 1.3 times.
        /// </summary>
        protected void FormOrb(float from, float to, float growTime)
        {
            ClearOrb();
            Transform point = FindModelChild("RasenganPoint");
            if (!(bool)(Object)point || !(bool)(Object)MinatoAssets.rasenganOrbPrefab)
            {
                return;
            }
            orb = Object.Instantiate(MinatoAssets.rasenganOrbPrefab, point);
            orb.transform.localPosition = Vector3.zero;
            orb.transform.localRotation = Quaternion.identity;
            orb.transform.localScale = Vector3.one * from * 1.3f;
            GrowOrb(to, growTime, from);
            Util.PlaySound(MinatoSounds.rasenganForm, gameObject);
        }

        /// <summary>
        /// A negative from continues from the current size. With no orb it starts at to, so nothing
        /// jumps.
        /// </summary>
        protected void GrowOrb(float to, float growTime, float from = -1f)
        {
            orbFrom = from >= 0f ? from : (orb ? orb.transform.localScale.x / 1.3f : to);
            orbTo = to;
            orbStart = age;
            // The 0.01 floor keeps Update from dividing by zero.
            orbGrowTime = Mathf.Max(0.01f, growTime);
        }

        protected void ClearOrb()
        {
            if ((bool)(Object)orb)
            {
                Object.Destroy(orb);
            }
            orb = null;
        }

        /// <summary>
        /// Only the authority fires. Damage is damageStat × coefficient, so 12 × 3 = 36.
        /// </summary>
        protected void Cut(Vector3 at, float radius, float coefficient, bool enton = false)
        {
            if (!isAuthority)
            {
                return;
            }
            BlastAttack attack = FinalBlast(DamageTypeCombo.GenericSpecial);
            attack.position = at;
            attack.radius = radius;
            attack.baseDamage = damageStat * coefficient;
            attack.baseForce = 300f;
            MinatoDamage.Mark(attack);
            if (enton)
            {
                KizunaMarks.Mark(attack, KizunaMarks.enton);
            }
            attack.Fire();
        }

        protected static void Slash(Vector3 at, Vector3 way, float scale)
        {
            // LookRotation needs a nonzero direction. Each slash is rolled randomly within ±50°.
            if (!(bool)(Object)MinatoAssets.senkoSlashEffect || way.sqrMagnitude < 0.0001f)
            {
                return;
            }
            EffectManager.SpawnEffect(MinatoAssets.senkoSlashEffect, new EffectData
            {
                origin = at,
                rotation = Quaternion.LookRotation(way.normalized) * Quaternion.Euler(0f, 0f, Random.Range(-50f, 50f)),
                scale = scale
            }, false);
        }

        public override void Update()
        {
            base.Update();
            if (orb)
            {
                // SmoothStep clamps its fraction, so the orb holds at orbTo once growTime has
                // passed.
                orb.transform.localScale = Vector3.one * 1.3f * Mathf.Lerp(orbFrom, orbTo, Mathf.SmoothStep(0f, 1f, (age - orbStart) / orbGrowTime));
            }
        }

        public override void OnExit()
        {
            foreach (GameObject kunai in thrownKunai)
            {
                if ((bool)(Object)kunai)
                {
                    Object.Destroy(kunai);
                }
            }
            thrownKunai.Clear();
            ClearOrb();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
