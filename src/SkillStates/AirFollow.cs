/*
 * Finds the enemy hurtbox closest in angle to an aim ray, within a range and a cone and in line of
 * sight, and returns a displacement from the body's core toward it. The length is the gap minus a
 * stop distance, clamped between zero and a maximum. Zero comes back when there is no body, no
 * target, or the target sits at the core.
 */
using RoR2;
using System.Linq;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    internal static class AirFollow
    {
        public static Vector3 Lunge(CharacterBody body, Ray aim, TeamIndex team,
            float range, float angle, float stop, float max)
        {
            if (!body)
            {
                return Vector3.zero;
            }

            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(team),
                filterByLoS = true,
                searchOrigin = aim.origin,
                searchDirection = aim.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = range,
                maxAngleFilter = angle
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(body.gameObject);

            HurtBox target = search.GetResults().FirstOrDefault();
            if (!target)
            {
                return Vector3.zero;
            }

            Vector3 to = target.transform.position - body.corePosition;
            float distance = to.magnitude;
            if (distance < 0.01f)
            {
                return Vector3.zero;
            }

            // Example: a gap of 10 with stop 2 and max 5 gives a length of Clamp(8, 0, 5) = 5; a
            // gap of 1.5 with stop 2 clamps to zero.
            return to / distance * Mathf.Clamp(distance - stop, 0.0f, max);
        }
    }
}
