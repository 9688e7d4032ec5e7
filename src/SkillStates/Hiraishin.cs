/*
 * Handles the utility press and the kunai throw it can lead to. HiraishinCast decides once, on the
 * authority, in OnEnter. A flying kunai, or else an aimed mark within range and cone, sends the
 * Body machine into the jump. Otherwise it may spend a stock and hand the Weapon machine to
 * KunaiThrow. KunaiThrow releases its projectile partway through a duration scaled by attack
 * speed, and only after that can any state replace it.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.KyuubiMode;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    // a valid mark is jumped to; otherwise a press with stock left throws a kunai,
    // with a short lockout so rapid clicks throw once each
    public class HiraishinCast : BaseSkillState
    {
        /// <summary>
        /// Virtual, so a subclass can change the search range, the aim cone and whether a miss
        /// throws at all.
        /// </summary>
        protected virtual float Range => MinatoStaticValues.jumpRange;
        protected virtual float Angle => MinatoStaticValues.jumpAngle;
        protected virtual bool Throws => true;

        private const float throwLockout = 0.35f;
        /// <summary>
        /// Static because each press creates a new state object. Keyed by the body's GameObject
        /// instance ID, and each throw overwrites its entry.
        /// </summary>
        private static readonly Dictionary<int, float> lastThrow = new Dictionary<int, float>();

        public override void OnEnter()
        {
            base.OnEnter();
            // Target choice, stock spending and state changes happen only on the authority.
            if (!isAuthority) return;

            HiraishinTarget target = Target();

            if (target.Valid)
            {
                EntityStateMachine body = EntityStateMachine.FindByCustomName(gameObject, "Body");
                // The jump is set as an interrupt on the Body machine at PrioritySkill while this
                // Weapon state returns to main; a jump spends no stock.
                if (body) body.SetInterruptState(Jump(target), InterruptPriority.PrioritySkill);
                outer.SetNextStateToMain();
            }
            else if (Throws && skillLocator && skillLocator.utility && skillLocator.utility.stock > 0 && !JustThrew(gameObject))
            {
                skillLocator.utility.DeductStock(1);
                lastThrow[gameObject.GetInstanceID()] = Time.time;
                outer.SetNextState(Throw());
            }
            else
            {
                outer.SetNextStateToMain();
            }
        }

        private static bool JustThrew(GameObject body)
        {
            // For example, a throw at 10.0 s blocks another until 10.35 s, so a press at 10.2 s
            // falls to the last branch and returns to main.
            return lastThrow.TryGetValue(body.GetInstanceID(), out float at) && Time.time - at < throwLockout;
        }

        // flying kunai outrank the aimed marks
        protected virtual HiraishinTarget Target()
        {
            HiraishinTarget flying = HiraishinMarks.FindFlying(characterBody, Range);
            return flying.Valid ? flying : HiraishinMarks.Find(characterBody, GetAimRay(), Range, Angle, false);
        }

        protected virtual EntityState Jump(HiraishinTarget target) => HiraishinJump.To(target);
        protected virtual EntityState Throw() => new KunaiThrow();

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
    }

    public class KunaiThrow : BaseSkillState
    {
        protected float duration;

        protected virtual GameObject Projectile => MinatoAssets.kunaiProjectile;
        protected virtual float DamageCoefficient => MinatoStaticValues.kunaiDamageCoefficient;
        private const float releaseShare = 0.3f;
        private bool thrown;

        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 2 the duration is half of throwDuration; the kunai leaves at 30% of
            // that, and aim mode lasts 0.5 s past it.
            duration = MinatoStaticValues.throwDuration / attackSpeedStat;
            string gesture = isGrounded ? "KunaiThrow" : "AirKunaiThrow";
            PlayCrossfade("Gesture, Override", gesture, "ThrowBomb.playbackRate", duration, 0.05f);
            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
            Modules.StormVoice.Say(gameObject, MinatoVoiceLines.KunaiThrow, 0.25f, false);
            StartAimMode(duration + 0.5f);
        }

        protected virtual void Fire(Ray aim) => ThrowOne(aim.direction);

        protected void ThrowOne(Vector3 direction)
        {
            // Without a prefab nothing is fired, but the state still plays out its duration.
            if (!Projectile) return;
            Ray aim = GetAimRay();
            // The position comes from the current aim origin and the rotation from the direction
            // argument, so callers can fire along directions other than the aim ray.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = Projectile,
                position = aim.origin,
                rotation = Util.QuaternionSafeLookRotation(direction),
                owner = gameObject,
                damage = DamageCoefficient * damageStat,
                force = 200f,
                crit = RollCrit()
            });
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // thrown is set on every copy, but only the authority fires, so each throw makes one
            // projectile.
            if (!thrown && fixedAge >= duration * releaseShare)
            {
                thrown = true;
                if (isAuthority) Fire(GetAimRay());
            }
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        /// <summary>
        /// Before release the throw lets only PrioritySkill or higher cut it off; after release any
        /// state may replace it.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => thrown ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
    }
}
