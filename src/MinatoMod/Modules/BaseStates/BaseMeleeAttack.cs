/*
 * A subclass sets the protected fields before base.OnEnter, which reads them to size the swing and
 * build the attack. Time runs on a stopwatch measured in fractions of duration. The swing sound,
 * effect and recoil come once at the start fraction, the attack fires each authority tick up to
 * the end fraction, and the authority returns to the main state at duration. A hit freezes the
 * stopwatch, body and animation for the hit stop, and both EndHitPause and OnExit restore them.
 */
using EntityStates;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Modules.BaseStates
{
    // One melee swing: a single OverlapAttack fired every tick of its hit window, a hop and a hit stop
    // on each hit, and an early exit that lets the next press of the combo take over.
    public abstract class BaseMeleeAttack : BaseSkillState
    {
        /// <summary>
        /// Sent with the state so every peer knows which combo step this is.
        /// </summary>
        public int swingIndex;

        protected string hitboxGroupName = "SwordGroup";
        protected DamageTypeCombo damageType = DamageTypeCombo.GenericPrimary;
        /// <summary>
        /// Scaled by the damage stat in OnEnter: 3.5 at damage 12 deals 42.
        /// </summary>
        protected float damageCoefficient = 3.5f;
        protected float procCoefficient = 1f;
        protected float pushForce = 300f;
        protected Vector3 bonusForce = Vector3.zero;
        protected float baseDuration = 1f;
        /// <summary>
        /// At base duration 1 and attack speed 2 the swing lasts 0.5 s, hits run from 0.1 s to 0.2
        /// s, and from 0.2 s any skill may interrupt.
        /// </summary>
        protected float attackStartPercentTime = 0.2f;
        protected float attackEndPercentTime = 0.4f;
        protected float earlyExitPercentTime = 0.4f;
        /// <summary>
        /// Seconds before attack speed: 0.012 at speed 2 freezes for 0.006 s.
        /// </summary>
        protected float hitStopDuration = 0.012f;
        protected float attackRecoil = 0.75f;
        protected float hitHopVelocity = 4f;
        protected string swingSoundString = "";
        protected string hitSoundString = "";
        protected string muzzleString = "SwingCenter";
        protected string playbackRateParam = "Slash.playbackRate";
        protected GameObject swingEffectPrefab;
        protected GameObject hitEffectPrefab;
        protected NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;

        protected float duration;
        protected float stopwatch;
        /// <summary>
        /// Set during a hit stop; a further hit while it is set does not restart the freeze.
        /// </summary>
        protected bool inHitPause;

        private OverlapAttack attack;
        private bool swung;
        private bool fired;
        private float hitPauseTimer;
        /// <summary>
        /// Taken at the hit and given back when the stop ends, so the body keeps moving as before.
        /// </summary>
        private Vector3 storedVelocity;
        private Animator animator;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            animator = GetModelAnimator();
            // Faces the aim through the whole swing.
            StartAimMode(0.5f + duration, false);
            PlayAttackAnimation();

            // Damage and crit are fixed at entry; a damage stat that changes mid-swing does not
            // affect this attack.
            attack = new OverlapAttack
            {
                damageType = damageType,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = damageCoefficient * damageStat,
                procCoefficient = procCoefficient,
                hitEffectPrefab = hitEffectPrefab,
                forceVector = bonusForce,
                pushAwayForce = pushForce,
                hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                isCrit = RollCrit(),
                impactSound = impactSound,
            };
            // Runs after every field is set, so a subclass can change any of them.
            ModifyOverlapAttack(attack);
        }

        protected virtual void PlayAttackAnimation() { }

        protected virtual void PlaySwingEffect()
        {
            Transform muzzle = FindModelChild(muzzleString);
            EffectManager.SpawnEffect(swingEffectPrefab, new EffectData { origin = muzzle ? muzzle.position : transform.position, rootObject = gameObject }, false);
        }

        // A hop in the air and a short freeze of the attacker.
        protected virtual void OnHitEnemyAuthority()
        {
            if (!string.IsNullOrEmpty(hitSoundString)) Util.PlaySound(hitSoundString, gameObject);
            // Grounded bodies get no hop, and one already rising faster than hitHopVelocity keeps
            // its speed.
            if (characterMotor && !characterMotor.isGrounded && hitHopVelocity > 0f)
            {
                Vector3 velocity = characterMotor.velocity;
                characterMotor.velocity = new Vector3(velocity.x, Mathf.Max(velocity.y, hitHopVelocity), velocity.z);
            }
            if (inHitPause || hitStopDuration <= 0f) return;
            storedVelocity = characterMotor ? characterMotor.velocity : Vector3.zero;
            hitPauseTimer = hitStopDuration / attackSpeedStat;
            inHitPause = true;
            // Playback rate 0 through the subclass's parameter freezes the swing animation.
            if (animator) animator.SetFloat(playbackRateParam, 0f);
        }

        protected virtual void ModifyOverlapAttack(OverlapAttack attack) { }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Counts down every tick; it only ends a pause when inHitPause is set.
            hitPauseTimer -= Time.fixedDeltaTime;
            if (inHitPause && hitPauseTimer <= 0f) EndHitPause();

            // The stopwatch stands still and the body hangs in place while the hit stop lasts.
            if (inHitPause)
            {
                if (characterMotor) characterMotor.velocity = Vector3.zero;
            }
            else
            {
                stopwatch += Time.fixedDeltaTime;
            }

            if (stopwatch >= duration * attackStartPercentTime)
            {
                if (!swung)
                {
                    swung = true;
                    Util.PlayAttackSpeedSound(swingSoundString, gameObject, attackSpeedStat);
                    PlaySwingEffect();
                    if (isAuthority) AddRecoil(-1f * attackRecoil, -2f * attackRecoil, -0.5f * attackRecoil, 0.5f * attackRecoil);
                }
                // Every tick of the window, and once if a tick passed the whole window.
                if (isAuthority && (stopwatch <= duration * attackEndPercentTime || !fired))
                {
                    fired = true;
                    // Fire returns whether anything was hit; OverlapAttack remembers struck
                    // targets, so each takes damage once per swing.
                    if (attack.Fire()) OnHitEnemyAuthority();
                }
            }

            // Only the authority changes state; other peers follow its network updates.
            if (stopwatch >= duration && isAuthority) outer.SetNextStateToMain();
        }

        private void EndHitPause()
        {
            inHitPause = false;
            if (characterMotor) characterMotor.velocity = storedVelocity;
            if (animator) animator.SetFloat(playbackRateParam, 1f);
        }

        public override void OnExit()
        {
            // An interrupt during a freeze still restores the velocity and animation speed.
            if (inHitPause) EndHitPause();
            base.OnExit();
        }

        // Past the early exit any skill may take over, which is how a held primary moves on to the
        // next step of the combo.
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return stopwatch >= duration * earlyExitPercentTime ? InterruptPriority.Any : InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Must match OnDeserialize in order and type.
            writer.Write(swingIndex);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            swingIndex = reader.ReadInt32();
        }
    }
}
