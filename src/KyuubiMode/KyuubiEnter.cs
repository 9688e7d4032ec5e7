/*
 * Plays the transformation into and out of the Nine-Tails form. KyuubiEnter starts the awaken
 * animation and sound, gives a short window of invincibility and holds the body nearly still. At
 * 0.35 seconds it bursts: the form is shown, the server enters the form and the authority fires a
 * blast. It returns to the main state at 0.6 seconds, and before the burst only Death can
 * interrupt it. KyuubiExit hides the form, has the server exit it and plays a flash and sound. It
 * returns to main after 0.35 seconds, or from 0.15 seconds on if a skill cancel is requested.
 */
using EntityStates;
using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.KyuubiMode
{
    public class KyuubiEnter : BaseState
    {
        /// <summary>
        /// Makes sure Burst runs only once per state.
        /// </summary>
        private bool burst;

        public override void OnEnter()
        {
            base.OnEnter();
            // The crossfade is given 0.84 seconds (0.6 × 1.4).
            PlayCrossfade("FullBody, Override", "KcmAwaken", "Roll.playbackRate", 0.6f * 1.4f, 0.05f);
            Util.PlaySound(KyuubiSounds.gather, gameObject);
            StormVoice.Say(gameObject, MinatoVoiceLines.Awaken, 1f, true);

            // Server-only, 0.85 seconds, which covers the state's 0.6-second run and the burst at
            // 0.35.
            if (NetworkServer.active) { characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.85f); }
            // Transforming is a formal break from whatever combo string he was in: the next hit must open the next string.
            if (isAuthority) { SkillCancel.CancelCombo(gameObject); }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && characterMotor)
            {
                // Clears move input and halves horizontal speed every tick, so 10 becomes 5, then
                // 2.5. Falling speed is capped at 3 downward.
                characterMotor.moveDirection = Vector3.zero;
                Vector3 velocity = characterMotor.velocity;
                characterMotor.velocity = new Vector3(velocity.x * 0.5f, Mathf.Max(velocity.y, -3f), velocity.z * 0.5f);
            }

            // Runs on every machine running the state. Burst itself keeps the server and authority
            // parts to themselves.
            if (!burst && fixedAge >= 0.35f) { Burst(); }
            if (isAuthority && fixedAge >= 0.6f) { outer.SetNextStateToMain(); }
        }

        private void Burst()
        {
            burst = true;
            // Shown locally right away on every machine running the state. The server alone
            // changes the form state.
            FormController.ShowNow(gameObject, true);
            if (NetworkServer.active) { FormController.ServerEnter(characterBody); }
            if (!isAuthority) { return; }

            Vector3 origin = characterBody.corePosition;
            BlastAttack attack = new BlastAttack { attacker = gameObject, inflictor = gameObject };
            attack.teamIndex = GetTeam();
            attack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            attack.position = origin;
            // The effect below is scaled to 10, the same as this radius.
            attack.radius = 10f;
            attack.falloffModel = BlastAttack.FalloffModel.None;
            attack.baseDamage = 3f * damageStat;
            attack.baseForce = 1200f;
            attack.bonusForce = Vector3.up * 500f;
            attack.crit = RollCrit();
            attack.damageType = DamageTypeCombo.GenericSpecial;
            attack.procCoefficient = 1f;
            attack.Fire();

            if (KyuubiContent.enterBurstEffect) { EffectManager.SpawnEffect(KyuubiContent.enterBurstEffect, new EffectData { origin = origin, scale = 10f }, true); }
            ShakeEmitter.CreateSimpleShakeEmitter(origin, new Wave { amplitude = 3f, frequency = 25f, cycleOffset = 0f }, 0.4f, 30f, true);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before the burst, only Death can interrupt, so the transformation cannot be cut off
            // halfway.
            return burst ? InterruptPriority.Any : InterruptPriority.Death;
        }
    }

    public class KyuubiExit : BaseState
    {
        /// <summary>
        /// Before this age, only PrioritySkill and above can interrupt, and a skill cancel request
        /// is not honored.
        /// </summary>
        private const float minimumAge = 0.15f;

        public override void OnEnter()
        {
            base.OnEnter();
            // The form is hidden here on entry. The server exit runs ServerExit, which decides on
            // exhaustion.
            FormController.ShowNow(gameObject, false);
            if (NetworkServer.active) { FormController.ServerExit(characterBody); }

            if (MinatoAssets.flashEffect) { EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = characterBody.corePosition, scale = 2f }, false); }
            Util.PlaySound(KyuubiSounds.exit, gameObject);
            StormVoice.Say(gameObject, MinatoVoiceLines.AwakenEnd, 1f, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority)
            {
                // Returns to main after 0.35 seconds, or sooner once minimumAge has passed and a
                // cancel is requested.
                if (fixedAge >= 0.35f || (fixedAge >= minimumAge && SkillCancel.Requested(skillLocator, inputBank, true))) { outer.SetNextStateToMain(); }
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return fixedAge < minimumAge ? InterruptPriority.PrioritySkill : InterruptPriority.Any;
        }
    }
}
