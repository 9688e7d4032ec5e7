using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Leans a body's model about a pivot above its feet, easing toward the target pitch. It runs late,
    // after the model has been placed under its parent for the frame.
    [DefaultExecutionOrder(10_000)]
    public class ModelTilt : MonoBehaviour
    {
        private const float pivotHeight = 0.9f;
        private const float easeRate = 14f;
        private const float maxPitch = 80f;
        private Transform restParent;
        private Quaternion target = Quaternion.identity;
        private Quaternion current = Quaternion.identity;
        private bool tilted;

        public static void Set(GameObject bodyObject, float pitch)
        {
            RoR2.ModelLocator modelLocator = bodyObject ? bodyObject.GetComponent<RoR2.ModelLocator>() : null;
            ModelTilt tilt = modelLocator && modelLocator.modelTransform
                ? modelLocator.modelTransform.GetComponent<ModelTilt>()
                : null;
            if (tilt)
            {
                // Only pitch is used, clamped to ±80°. Yaw and roll always stay zero.
                tilt.target = Quaternion.Euler(Mathf.Clamp(pitch, -maxPitch, maxPitch), 0f, 0f);
            }
        }

        // Negative pitch leans the head forward (-X), which is toward -Z when the body faces +Z.
        public static float PitchOf(Vector3 direction)
        {
            // A near-zero direction gives 0. Straight down (y = -1) gives +90 before Set clamps
            // it.
            return direction.sqrMagnitude < 1e-4f ? 0f : -Mathf.Asin(Mathf.Clamp(direction.normalized.y, -1f, 1f)) * Mathf.Rad2Deg;
        }

        private void Awake()
        {
            // The model is posed from its parent's world transform every frame, so a missing
            // parent turns the component off.
            restParent = transform.parent;
        }
        private void LateUpdate()
        {

            if (!restParent)
            {
                enabled = false;
                return;
            }

            // The 0.1° test decides whether the target counts as upright.
            bool targetUpright = Quaternion.Angle(target, Quaternion.identity) < 0.1f;
            if (!tilted && targetUpright)
            {
                return;
            }

            // Frame-rate-independent easing. At 60 fps each frame covers about 21% of the
            // remaining angle.
            current = Quaternion.Slerp(current, target, 1f - Mathf.Exp(-easeRate * Time.deltaTime));
            if (targetUpright && Quaternion.Angle(current, Quaternion.identity) < 0.5f)
            {
                // Near upright it snaps to exact identity and stops. From then on the model's own
                // placement is left untouched.
                current = Quaternion.identity;
                tilted = false;
                return;
            }

            tilted = true;
            Vector3 pivot = Vector3.up * pivotHeight;
            restParent.GetPositionAndRotation(out Vector3 restPosition, out Quaternion restRotation);
            // Rotates about a point 0.9 above the parent's origin, so that point stays fixed while
            // the feet swing.
            transform.SetPositionAndRotation(restPosition + restRotation * (pivot - current * pivot), restRotation * current);
        }
    }
}
