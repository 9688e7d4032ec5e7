using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // What Minato can still do in this fall: touching down clears it.
    public class AirChain : MonoBehaviour
    {
        public int hits;
        public bool spent;
        // When the last blow of this string landed.
        float struckAt = float.NegativeInfinity;
        CharacterMotor motor;

        // Whether the aim points down by at least the given angle.
        public static bool LookingDown(Vector3 aim, float degrees)
        {
            // Compares the aim's vertical part with the sine: 30 degrees needs y at or below -0.5;
            // a zero aim never passes.
            return aim.normalized.y <= -Mathf.Sin(degrees * Mathf.Deg2Rad);
        }

        public static AirChain Get(GameObject body)
        {
            AirChain chain = body.GetComponent<AirChain>();
            return chain ? chain : body.AddComponent<AirChain>();
        }

        public void Struck()
        {
            // Fixed time, to match the FixedUpdate that clears it.
            struckAt = Time.fixedTime;
        }

        public bool Striking(float seconds)
        {
            // Before any blow struck is negative infinity, so this is false.
            return Time.fixedTime - struckAt <= seconds;
        }

        void Awake()
        {
            motor = GetComponent<CharacterMotor>();
        }

        void FixedUpdate()
        {
            // While airborne the chain keeps counting; each grounded tick resets it.
            if (!motor || !motor.isGrounded)
            {
                return;
            }

            hits = 0;
            spent = false;
            struckAt = float.NegativeInfinity;
        }
    }
}
