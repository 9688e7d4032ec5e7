/*
 * Drives the body along a fixed line at a fixed speed with the orb held out, and ends in one
 * rasengan burst. The authority settles the direction and whether the dash began in the air in
 * OnEnter, and OnSerialize and OnDeserialize pass both values to other copies. Each tick the
 * authority pins the velocity to that line, then checks the world ahead, then enemies near the
 * palm and just ahead, then the time limit, and the first that holds calls Burst. After the burst
 * the state waits out a short recovery and returns to main.
 */
using EntityStates;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    // Moving with the orb on. It bursts on touching the world or an enemy, or when the hold runs out.
    public class RasenganDash : BaseSkillState, IRasenganState
    {
        /// <summary>
        /// Radius of both enemy checks; thrustReach is how far ahead of the core the second check
        /// sits, and that point is also where a non-world burst goes off.
        /// </summary>
        const float contactRadius = 1.4f;
        const float thrustReach = 1.2f;
        const float recoverDuration = 0.35f;
        /// <summary>
        /// After a burst the state leaves at recoverDuration, or from minimumRecover on if a cancel
        /// is asked for.
        /// </summary>
        const float minimumRecover = 0.12f;
        /// <summary>
        /// Upward slope of the direction above which the dash leaves the ground and counts as a
        /// flight.
        /// </summary>
        const float liftOff = 0.1f;

        Vector3 direction;
        bool fromAir;
        bool burst;
        float burstAge;

        RasenganCast cast;
        Transform palm;

        protected virtual float DamageCoefficient => MinatoStaticValues.rasenganDamageCoefficient;
        protected virtual float Radius => MinatoStaticValues.rasenganRadius;

        public override void OnEnter()
        {
            base.OnEnter();

            cast = RasenganCast.Get(gameObject);
            palm = FindModelChild("RasenganPoint");

            if (isAuthority)
            {
                direction = GetAimRay().direction.normalized;
                fromAir = !isGrounded;

                // A dash from the ground never drives into it: aiming down would put the whole charge
                // into the floor, so it goes level instead.
                if (!fromAir && direction.y < 0f)
                {
                    direction.y = 0f;
                    // Example: aiming (0.6, -0.8, 0) from the ground flattens to (0.6, 0, 0),
                    // which normalizes to (1, 0, 0); aiming straight down leaves nothing to
                    // normalize, so the facing is used.
                    direction = direction.sqrMagnitude > 0.001f ? direction.normalized
                        : characterDirection ? characterDirection.forward : transform.forward;
                }

                // Briefly ungrounding the motor keeps it from holding the body to the floor at the
                // start of a climb.
                if (characterMotor && direction.y > liftOff)
                    characterMotor.Motor.ForceUnground(0.1f);
            }

            // Runs on every copy, using the values the authority set or sent.
            if (fromAir || direction.y > liftOff) LaunchFlight.Begin(characterBody, true);

            PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            Util.PlaySound(MinatoSounds.rasenganDash, gameObject);
            StormVoice.Say(gameObject, MinatoVoiceLines.Rasengan, 1f, true);
            ModelTilt.Set(gameObject, ModelTilt.PitchOf(direction));
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (burst)
            {
                burstAge += Time.fixedDeltaTime;
                if (isAuthority && (burstAge >= recoverDuration
                    || burstAge >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true)))
                    outer.SetNextStateToMain();
                // Returning here stops the velocity pinning, so the body drifts on the 10% that
                // Burst left it.
                return;
            }

            if (characterDirection)
            {
                // The charge is a line; the face is not. Only the level of it turns, so a hold aimed at
                // the sky does not pull it down with it.
                Vector3 flat = direction;
                flat.y = 0f;
                if (flat.sqrMagnitude > 0.01f) characterDirection.forward = flat.normalized;
            }

            if (!isAuthority) return;

            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // The velocity is set outright each tick, so gravity and input cannot bend the
                // line.
                characterMotor.velocity = direction * MinatoStaticValues.rasenganDashSpeed;
            }

            // Without the palm child the check falls back to one unit ahead of the core.
            Vector3 palmPoint = palm ? palm.position : characterBody.corePosition + direction;
            Vector3 farPoint = characterBody.corePosition + direction * thrustReach;

            if (TouchesWorld(out Vector3 touched))
            {
                Burst(touched, onEnemy: false);
                return;
            }
            if (Targets.EnemyNear(gameObject, GetTeam(), palmPoint, contactRadius)
                || Targets.EnemyNear(gameObject, GetTeam(), farPoint, contactRadius))
            {
                Burst(farPoint, onEnemy: true);
                return;
            }

            // The time limit is distance over speed; for example a distance of 20 at a speed of 40
            // bursts at 0.5 s.
            if (fixedAge >= MinatoStaticValues.rasenganDashDistance / MinatoStaticValues.rasenganDashSpeed) Burst(farPoint, onEnemy: false);
        }

        bool TouchesWorld(out Vector3 point)
        {
            // One tick of travel plus a 0.5 margin, so a wall is found before the body reaches it.
            float reach = MinatoStaticValues.rasenganDashSpeed * Time.fixedDeltaTime + 0.5f;
            RaycastHit hit;
            if (Physics.SphereCast(characterBody.corePosition, 0.5f, direction, out hit, reach,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                // A ground state slopes with the movement, so the forward part of it runs along the
                // floor it just left - that is an arc being followed, not a wall.
                if (!characterMotor || !characterMotor.isGrounded || hit.normal.y <= 0.7f || direction.y < -0.05f)
                {
                    point = hit.point;
                    return true;
                }
            }
            point = default;
            return false;
        }

        void Burst(Vector3 position, bool onEnemy)
        {
            burst = true;

            // Keeps 10% of the velocity.
            if (characterMotor) characterMotor.velocity *= 0.1f;

            PlayCrossfade("FullBody, Override", onEnemy ? "RasenganHit" : "RasenganMiss", "Roll.playbackRate", 0.7f, 0.04f);

            // A world hit or a timeout uses a fixed lift of 270 in place of the launch force.
            RasenganBlast.Fire(gameObject, GetTeam(), DamageCoefficient * damageStat, RollCrit(), position, Radius,
                lift: onEnemy ? MinatoStaticValues.rasenganLaunchForce : 270f, arrival: false);

            // Burst runs only on the authority; on other copies RasenganCast clears the orb once
            // the body state leaves the rasengan states.
            cast.Clear();
            ModelTilt.Set(gameObject, 0f);
        }

        public override void OnExit()
        {
            // burst is only ever set on the authority, so other copies always blend back to
            // BufferEmpty here.
            if (!burst) PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            if (characterMotor && isAuthority) characterMotor.moveDirection = Vector3.zero;
            ModelTilt.Set(gameObject, 0f);
            base.OnExit();
        }

        /// <summary>
        /// Until the burst only death can interrupt the dash; after it any state can.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() =>
            burst ? InterruptPriority.Any : InterruptPriority.Death;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);

            writer.Write(direction);
            writer.Write(fromAir);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);

            direction = reader.ReadVector3();
            fromAir = reader.ReadBoolean();
        }
    }
}
