/*
 * Runs the Nine-Tails form's primary attack. KcmPrimary hands out the form's own ground, air and
 * dive states. KcmDive only swaps in golden visuals and the form's damage and radius. KcmBlow
 * fills in every setting of a ground swing from the kcmCombo animation table and
 * KyuubiStaticValues before calling the base OnEnter. Its FixedUpdate then moves the body forward
 * a set distance over the start of the swing.
 */
using EntityStates;
using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2;
using RoR2.Audio;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.KyuubiMode
{
    public class KcmPrimary : MinatoPrimary, IFormState
    {
        /// <summary>
        /// Each override returns a new form state that carries the swing or blow index it was
        /// given.
        /// </summary>
        protected override EntityState Ground(int swing) { return new KcmBlow { swingIndex = swing }; }
        protected override EntityState Air(int blow) { return new KcmAirBlow { blow = blow }; }
        protected override EntityState Dive() { return new KcmDive(); }
    }

    public class KcmDive : KunaiDive, IFormState
    {
        protected override bool Golden { get { return true; } }
        protected override float DamageCoefficient { get { return KyuubiStaticValues.diveDamageCoefficient; } }
        protected override float Radius { get { return KyuubiStaticValues.diveRadius; } }
    }

    public class KcmBlow : MultiBlow, IFormState
    {
        private float stepped;
        private bool armsOut;

        /// <summary>
        /// Any swingIndex outside 0..3 is clamped, so 5 is treated as 3 and becomes the finisher.
        /// This matches the four steps set on the form's primary skill.
        /// </summary>
        private int step { get { return Mathf.Clamp(swingIndex, 0, 3); } }

        public override void OnEnter()
        {
            MinatoAnimator.Blow blow = MinatoAnimator.kcmCombo[step];
            bool finisher = step == 3;
            golden = true;
            canFlashStep = true;
            hitboxGroupName = "KyuubiGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            marking = finisher;
            windowStarts = blow.starts;
            windowEnds = blow.ends;
            // The step's damage is split evenly across its hit windows, and a swing with more than
            // one window gets 1.2x. For comboDamage 3 with two windows, each window deals 1.8, so
            // the swing deals 3.6 in total; with one window it deals 3.
            windowDamage = Enumerable.Repeat(KyuubiStaticValues.comboDamage[step] / blow.starts.Length * (blow.starts.Length > 1 ? 1.2f : 1f), blow.starts.Length).ToArray();
            procCoefficient = 1f;
            pushForce = finisher ? 0f : 400f;
            Vector3 dir = characterDirection ? characterDirection.forward : transform.forward;
            dir.y = 0f;
            // The facing is flattened to the ground. If nearly nothing is left, as when facing
            // straight up, Vector3.forward is used instead, so the finisher push still has a
            // direction.
            bonusForce = finisher ? (dir.sqrMagnitude > 0.0001f ? dir.normalized : Vector3.forward) * KyuubiStaticValues.finisherForce : Vector3.zero;
            baseDuration = KyuubiStaticValues.comboDurations[step];
            earlyExitPercentTime = blow.earlyExit;
            hitStopDuration = finisher ? 0.07f : 0.05f;
            attackRecoil = 0.5f;
            hitHopVelocity = 4f;
            swingSoundString = finisher ? MinatoSounds.kunaiHardSwing : MinatoSounds.kunaiSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = MinatoAssets.hitSparkEffect;
            impactSound = MinatoAssets.kunaiHitSound ? MinatoAssets.kunaiHitSound.index : NetworkSoundEventIndex.Invalid;
            playbackRateParam = "Roll.playbackRate";

            // Every field above is assigned before this call, so whatever the base does on entry
            // sees this form's values. duration is read only after it.
            base.OnEnter();

            // The slow lasts exactly the part of the swing before an early exit is allowed.
            if (NetworkServer.active) { characterBody.AddTimedBuff(MinatoBuffs.slowedBuff, duration * earlyExitPercentTime); }

            if (finisher) { StormVoice.Say(gameObject, MinatoVoiceLines.KcmFinisher, 0.12f, true); StormVoice.Say(gameObject, MinatoVoiceLines.Finisher, 0.6f, false); }
            else { StormVoice.Say(gameObject, MinatoVoiceLines.Grunt, 0.3f, false); }
        }

        protected override void PlayAttackAnimation()
        {
            PlayCrossfade("FullBody, Override", MinatoAnimator.kcmCombo[step].state, "Roll.playbackRate", duration, 0.05f);
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            // armsOut keeps the arms burst to once per finisher, however many enemies or windows
            // it hits. The effect is placed 2 units in front of the body's core.
            if (step == 3 && !armsOut && KyuubiContent.armsBurstEffect)
            {
                armsOut = true;
                Vector3 dir = characterDirection ? characterDirection.forward : transform.forward;
                EffectManager.SpawnEffect(KyuubiContent.armsBurstEffect, new EffectData { origin = characterBody.corePosition + dir * 2f, scale = 3f }, true);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || !characterMotor || inHitPause) { return; }
            // The forward move finishes within the wind-up plus a tenth of the swing, and never in
            // less than a tenth of it. For a duration of 0.8 and attackStartPercentTime of 0.3,
            // moveDuration is 0.32.
            float moveDuration = duration * Mathf.Max(0.1f, attackStartPercentTime + 0.1f);
            // steps is how far the body should have moved by now. stepped holds how far it has
            // moved. Only the difference is added, so the total never exceeds comboSteps[step].
            // With the numbers above, halfway through (stopwatch 0.16) steps is half of
            // comboSteps.
            float steps = KyuubiStaticValues.comboSteps[step] * Mathf.Clamp01(stopwatch / moveDuration);
            if (steps > stepped)
            {
                Vector3 moveDir = characterDirection ? characterDirection.forward : transform.forward;
                moveDir.y = 0f;
                characterMotor.rootMotion += moveDir.normalized * (steps - stepped);
                stepped = steps;
            }
        }
    }
}
