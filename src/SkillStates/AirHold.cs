/*
 * Shapes airborne movement on the authority while the body is not grounded and not in hit pause. A
 * nonzero lunge is fed in as root motion during the first airFollowPercentTime share of the
 * duration. While lunging, or while the chain reports a strike, the vertical velocity gets a
 * floor: zero during the lunge, minus airFallSpeed otherwise.
 */
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    internal static class AirHold
    {
        public static void Update(bool authority, CharacterMotor motor, Vector3 lunge,
            AirChain chain, float stopwatch, float duration, bool inHitPause)
        {
            if (!authority || !motor || motor.isGrounded || inHitPause)
            {
                return;
            }

            float lungeSeconds = duration * MinatoStaticValues.airFollowPercentTime;
            bool lunging = lunge != Vector3.zero && stopwatch < lungeSeconds;

            if (lunging)
            {
                // Each call adds lunge times fixedDeltaTime over lungeSeconds, so one call per
                // fixed step across lungeSeconds sums to the whole lunge.
                motor.rootMotion += lunge * (Time.fixedDeltaTime / lungeSeconds);
            }
            else if (!chain || !chain.Striking(MinatoStaticValues.airHoldTime))
            {
                return;
            }

            Vector3 velocity = motor.velocity;
            velocity.y = Mathf.Max(velocity.y, lunging ? 0.0f : -MinatoStaticValues.airFallSpeed);
            motor.velocity = velocity;
        }
    }
}
