using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Gives a launched body some air control and no fall damage until it lands again. Destroyed on touchdown, or after a
    // maximum duration, restoring the body's own air control.
    public class LaunchFlight : MonoBehaviour
    {
        /// <summary>
        /// Public so other code can grant the same steering value.
        /// </summary>
        public const float airControl = 0.1f;
        const float maxDuration = 6f;
        // a grace, so the ground it is pushed off can't end the flight before it has begun.
        const float minAirTime = 0.2f;

        CharacterBody body;
        CharacterMotor motor;
        float normalAirControl;
        float age;
        bool airborne;

        // keepControl leaves the motor's air control as it is and only grants the fall damage immunity.
        public static void Begin(CharacterBody body, bool keepControl = false)
        {
            if (!body)
            {
                return;
            }

            // Calling again on a body already in flight restarts the timers instead of stacking a
            // second component.
            LaunchFlight flight = body.GetComponent<LaunchFlight>();
            if (!flight)
            {
                flight = body.gameObject.AddComponent<LaunchFlight>();
            }

            flight.age = 0f;
            flight.airborne = false;
            body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            // On the first call the component was just added and Awake has already run, so motor
            // is set here.
            if (flight.motor && !keepControl)
            {
                flight.motor.airControl = airControl;
            }
        }

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            motor = GetComponent<CharacterMotor>();
            if (motor)
            {
                // Captured once when the component is created, so a later Begin never overwrites
                // the value restored on destroy.
                normalAirControl = motor.airControl;
            }
        }

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (motor && !motor.isGrounded)
            {
                airborne = true;
            }

            // Ends on a landing that follows real airtime, or after six seconds even if it never
            // left the ground.
            if ((airborne && motor && motor.isGrounded && age > minAirTime) || age > maxDuration)
            {
                Destroy(this);
            }
        }

        void OnDestroy()
        {
            if (body)
            {
                // Clears the flag even if something else had also set it.
                body.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            }
            if (motor)
            {
                motor.airControl = normalAirControl;
            }
        }
    }
}
