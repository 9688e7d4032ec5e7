/*
 * An abstract base for Minato's bond parts that adds his visuals and sounds on top of KizunaPart:
 * flashes, seals, teleports with afterimages, thrown kunai, a growing rasengan orb and damage
 * blasts. The facing direction is captured on enter and re-applied every fixed tick, and FlashTo
 * replaces it, so later moves keep the last direction set. Update drives the orb's scale from the
 * start, target and timing fields that FormOrb and GrowOrb write. OnExit destroys the kunai
 * recorded by Plant that still exist and the orb, then returns the full-body layer to an empty
 * animation.
 */
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Components;
using KizunaMod;
using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    /// <summary>
    /// Shared presentation for Minato's technique bonds — the gold Hiraishin flashes, seals,
    /// thrown kunai, the rasengan orb and his cuts.
    /// </summary>
    public abstract class MinatoKizunaPart : KizunaPart
    {
        /// <summary>
        /// Default afterimage colours, used by FlashTo when no override is passed and always by
        /// Vanish.
        /// </summary>
        protected static readonly Color goldRim = new Color(2.4f, 1.9f, 0.6f, 1f);
        protected static readonly Color goldFill = new Color(0.25f, 0.2f, 0.05f, 0.35f);

        /// <summary>
        /// The live orb parented under RasenganPoint, or null when none exists.
        /// </summary>
        protected GameObject orb;

        /// <summary>
        /// orbFrom and orbTo are multipliers of rasenganOrbScale, not raw scales.
        /// </summary>
        private float orbFrom;
        private float orbTo;
        /// <summary>
        /// Part age at which the current growth began.
        /// </summary>
        private float orbStart;
        private float orbGrowTime;

        // Which way Minato is looking — set by every move, kept under all the others.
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
            if (MinatoAssets.flashEffect)
                EffectManager.SpawnEffect(MinatoAssets.flashEffect,
                    new EffectData { origin = at, scale = scale}, false);
        }

        protected static void Seal(Vector3 feet, float radius)
        {
            if (MinatoAssets.hiraishinSealEffect)
                EffectManager.SpawnEffect(MinatoAssets.hiraishinSealEffect,
                    new EffectData { origin = feet + Vector3.up * 0.05f, scale = radius }, false);
        }

        /// <summary>
        /// Minato disappearing and appearing somewhere else — the Hiraishin gets no flight frames.
        /// When ghost is set, his old position is left behind as a streaking afterimage.
        /// </summary>
        protected Vector3 FlashTo(Vector3 feet, Vector3 face, bool strike = false, bool ghost = true, Color? rim = null, Color? fill = null)
        {
            // Taken before Appear moves the body, so the new core position can be rebuilt from the
            // returned feet position.
            Vector3 footOffset = characterBody.corePosition - characterBody.footPosition;
            Vector3 old = characterBody.corePosition;
            if (ghost)
            {
                Afterimage.Spawn(gameObject, rim ?? goldRim, fill ?? goldFill, 0.45f);
                Flash(old, 1.3f);
            }
            Vector3 feetOut = Appear(feet);

            facing = Kizuna.Level(face, forward);
            Face(facing);

            Vector3 core = feetOut + footOffset;
            Flash(core, 1.6f);
            // The streak is only drawn for jumps shorter than 60 units; comparing squared lengths
            // (3600) avoids a square root.
            if (ghost && (core - old).sqrMagnitude < 60f * 60f)
                FlashStreak.Create(old, core, 0.45f, 0.3f);
            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
            if (strike)
            {
                PlayCrossfade("FullBody, Override", "HiraishinStrike", "Roll.playbackRate", 0.45f, 0.03f);
                KunaiTrail.Emit(gameObject, 0.25f);
                Util.PlaySound(MinatoSounds.senkoCut, gameObject);
            }
            else
                PlayCrossfade("FullBody, Override", "HiraishinLand", "Roll.playbackRate", 0.3f, 0.03f);
            // Returns what Appear produced rather than the requested feet, so callers should use
            // this value.
            return feetOut;
        }

        /// <summary>Hides Minato, leaving an afterimage and a flash behind.</summary>
        protected void Vanish()
        {
            Afterimage.Spawn(gameObject, goldRim, goldFill, 0.5f);
            Flash(characterBody.corePosition, 1.8f);
            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
            SetHidden(true);
            // The orb hides with him and is reactivated by Show.
            if (orb) orb.SetActive(false);
        }

        /// <summary>Shows him again.</summary>
        protected void Show()
        {
            SetHidden(false);
            if (orb) orb.SetActive(true);
        }

        /// <summary>Throws a kunai of his own from his hand to the given spot.</summary>
        protected GameObject Plant(Vector3 to, float flight)
        {
            var tip = FindModelChild("KunaiTip");
            // Falls back to the core position when the model has no KunaiTip child.
            var kunai = PlantedKunai.Throw(tip ? tip.position : characterBody.corePosition, to, flight);
            if (kunai) thrownKunai.Add(kunai);
            return kunai;
        }

        private readonly List<GameObject> thrownKunai = new List<GameObject>();

        protected void PlayThrow(float releaseIn)
        {
            // The rate passed is releaseIn divided by senkoThrowRelease, e.g. 0.2 / 0.4 gives 0.5.
            PlayCrossfade("FullBody, Override", "SenkoThrow", "Roll.playbackRate", releaseIn / MinatoStaticValues.senkoThrowRelease, 0.05f);
            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
        }

        protected void FormOrb(float from, float to, float growTime)
        {
            // Any earlier orb is destroyed first, so only one exists at a time.
            ClearOrb();
            var t = FindModelChild("RasenganPoint");
            // With no anchor or prefab the method returns with orb still null, and Update then
            // skips scaling.
            if (!t || !MinatoAssets.rasenganOrbPrefab) return;
            orb = Object.Instantiate(MinatoAssets.rasenganOrbPrefab, t);
            orb.transform.localPosition = Vector3.zero;
            orb.transform.localRotation = Quaternion.identity;
            orb.transform.localScale = Vector3.one * from * MinatoStaticValues.rasenganOrbScale;
            // Passing from explicitly makes growth start at exactly the scale just assigned.
            GrowOrb(to, growTime, from);
            Util.PlaySound(MinatoSounds.rasenganForm, gameObject);
        }

        protected void GrowOrb(float to, float growTime, float from = -1f)
        {
            // A negative from means continue from the orb's current size, recovered by dividing
            // out rasenganOrbScale; with no orb it starts at to, so nothing grows.
            orbFrom = from >= 0f ? from : (orb ? orb.transform.localScale.x / MinatoStaticValues.rasenganOrbScale : to);
            orbTo = to;
            orbStart = age;
            // The 0.01 floor keeps Update from dividing by zero.
            orbGrowTime = Mathf.Max(0.01f, growTime);
        }

        protected void ClearOrb()
        {
            if (orb) Object.Destroy(orb);
            orb = null;
        }

        /// <summary>
        /// Minato's cut: a blast at the given point, fired on authority only. enton adds the enton mark.
        /// </summary>
        protected void Cut(Vector3 at, float radius, float coefficient, bool enton = false)
        {
            // Other clients return here without any blast.
            if (!isAuthority) return;
            var blast = FinalBlast(DamageTypeCombo.GenericSpecial);
            blast.position = at;
            blast.radius = radius;
            // For example, damageStat 12 with coefficient 3 gives 36 base damage.
            blast.baseDamage = damageStat * coefficient;
            blast.baseForce = 300f;
            MinatoDamage.Mark(blast);
            if (enton) KizunaMarks.Mark(blast, KizunaMarks.enton);
            blast.Fire();
        }

        protected static void Slash(Vector3 at, Vector3 way, float scale)
        {
            // A near-zero direction is skipped because LookRotation needs a non-zero vector; each
            // slash gets a random roll of up to 50 degrees either way.
            if (!MinatoAssets.senkoSlashEffect || way.sqrMagnitude < 1e-4f) return;
            EffectManager.SpawnEffect(MinatoAssets.senkoSlashEffect,
                new EffectData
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
                // SmoothStep clamps to the 0–1 range, so past orbGrowTime the orb holds at orbTo;
                // at half the time it sits midway between the two sizes.
                float t = Mathf.SmoothStep(0f, 1f, (age - orbStart) / orbGrowTime);
                orb.transform.localScale = Vector3.one * MinatoStaticValues.rasenganOrbScale * Mathf.Lerp(orbFrom, orbTo, t);
            }
        }

        public override void OnExit()
        {
            // Kunai already destroyed elsewhere fail Unity's null check and are skipped.
            foreach (var k in thrownKunai) if (k) Object.Destroy(k);
            thrownKunai.Clear();
            ClearOrb();
            // Crossfades the full-body override layer back to an empty state so no Hiraishin or
            // throw pose lingers.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
