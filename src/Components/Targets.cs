using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Minato's targeting: whether an enemy is near a point, and where the aim lands.
    internal static class Targets
    {
        public static bool EnemyNear(GameObject self, TeamIndex team, Vector3 point, float radius)
        {
            // With no self, nothing is excluded as one's own body.
            HealthComponent own = self ? self.GetComponent<HealthComponent>() : null;
            // Triggers are included so hurtboxes on trigger colliders are found; it returns on the
            // first match, not the nearest.
            foreach (Collider collider in Physics.OverlapSphere(point, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox box = collider.GetComponent<HurtBox>();
                if (box && box.healthComponent && box.healthComponent.alive && box.healthComponent != own
                    && FriendlyFireManager.ShouldDirectHitProceed(box.healthComponent, team))
                {
                    return true;
                }
            }

            return false;
        }

        // The body is its own collider, so the first thing along the line can't be it.
        public static Vector3 AimPoint(GameObject self, Ray aim, float range)
        {
            if (Util.CharacterRaycast(self, aim, out RaycastHit hit, range,
                LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore))
            {
                return hit.point;
            }

            // With nothing hit, the point at full range along the ray.
            return aim.GetPoint(range);
        }
    }
}
