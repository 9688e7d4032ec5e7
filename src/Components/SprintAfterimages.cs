/*
 * Spawns a golden afterimage of the body at a fixed interval while it is sprinting, alive, moving
 * and not cloaked. The interval and the ghost's lifetime come from `MinatoStaticValues`.
 */
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Sprinting streak. Works while moving; suppressed while cloaked or dead.
    public class SprintAfterimages : MonoBehaviour
    {
        private static readonly Color rim = new Color(1.5f, 1.15f, 0.3f, 0.8f);
        private static readonly Color fill = new Color(0.12f, 0.1f, 0.02f, 0.12f);
        private RoR2.CharacterBody body;
        private RoR2.CharacterModel model;
        private float next;

        private void Awake()
        {
            body = GetComponent<RoR2.CharacterBody>();
        }

        private void Update()
        {
            if (!body || !body.isSprinting || !body.healthComponent || !body.healthComponent.alive || Time.time < next)
            {
                return;
            }
            // Require actual movement, not just the sprint flag.
            if (body.characterMotor && body.characterMotor.velocity.sqrMagnitude < 3f * 3f)
            {
                return;
            }
            if (!model && body.modelLocator && body.modelLocator.modelTransform)
            {
                // The CharacterModel is looked up once and cached. An invisibility count above
                // zero then blocks the spawn.
                model = body.modelLocator.modelTransform.GetComponent<RoR2.CharacterModel>();
            }
            if (model && model.invisibilityCount > 0)
            {
                return; // Cloaked.
            }
            // The timer moves forward only when a ghost spawns, so any blocked frame is tried
            // again on the next frame.
            next = Time.time + MinatoStaticValues.sprintAfterimageInterval;
            Afterimage.Spawn(gameObject, rim, fill, MinatoStaticValues.sprintAfterimageLifetime);
        }
    }
}
