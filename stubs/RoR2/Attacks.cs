// Stand-in for RoR2's attacks and searches: BlastAttack, OverlapAttack with hitbox groups, BullseyeSearch.
using System.Collections.Generic;
using System.Linq;
using RoR2.Audio;
using UnityEngine;

namespace RoR2
{
    public enum AttackerFiltering : int
    {
        NeverHitSelf = 2,
    }

    // Every enemy body with a hurtbox in the radius is hit once.
    public partial class BlastAttack
    {
        public GameObject attacker, inflictor;
        public TeamIndex teamIndex;
        public AttackerFiltering attackerFiltering;
        public FalloffModel falloffModel;
        public DamageTypeCombo damageType;
        public Vector3 position, bonusForce;
        public bool crit;
        public float baseDamage, baseForce, procCoefficient = 1f, radius;

        /// <summary>
        /// falloffModel is never read, so every body hit takes the full baseDamage; RoR2 lowers
        /// damage with distance for its Linear and SweetSpot models.
        /// </summary>
        public Result Fire()
        {
            var result = new Result();
            // Each body is struck at the first of its hurtboxes the overlap returns, whereas RoR2
            // sorts hits by distance and keeps each body's hurtbox nearest the centre.
            var struck = new HashSet<HealthComponent>();
            foreach (Collider collider in Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                HealthComponent victim = hurtBox ? hurtBox.healthComponent : null;
                if (!victim || !victim.alive || (attackerFiltering == AttackerFiltering.NeverHitSelf && victim.gameObject == attacker)
                    || !FriendlyFireManager.ShouldDirectHitProceed(victim, teamIndex) || !struck.Add(victim)) continue;
                Vector3 point = hurtBox.transform.position, outward = (point - position).normalized;
                // Only TakeDamage is called; RoR2's blast also runs GlobalEventManager's
                // OnHitEnemy and OnHitAll for each body it hits.
                victim.TakeDamage(new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    damage = baseDamage,
                    crit = crit,
                    force = (outward == Vector3.zero ? Vector3.up : outward) * baseForce + bonusForce,
                    procCoefficient = procCoefficient,
                    damageType = damageType,
                    position = point,
                    inflictedHurtbox = hurtBox,
                });
                result.hitCount++;
            }
            return result;
        }

        public enum FalloffModel : int
        {
            None = 0,
        }

        public partial struct Result
        {
            public int hitCount;
        }
    }

    // Each body is hit once for the life of the attack, however often it fires.
    public partial class OverlapAttack
    {
        public GameObject attacker, inflictor, hitEffectPrefab;
        public TeamIndex teamIndex;
        public HitBoxGroup hitBoxGroup;
        public DamageTypeCombo damageType;
        public Vector3 forceVector;
        public bool isCrit;
        public float damage, procCoefficient = 1f, pushAwayForce;
        public NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;
        readonly HashSet<HealthComponent> struck = new HashSet<HealthComponent>();

        public bool Fire(List<HurtBox> hitResults = null)
        {
            if (!hitBoxGroup) return false;
            bool hit = false;
            foreach (HitBox hitBox in hitBoxGroup.hitBoxes)
            {
                Transform box = hitBox.transform;
                if (!hitBox.gameObject.activeInHierarchy) continue;
                foreach (Collider collider in Physics.OverlapBox(box.position, box.lossyScale * 0.5f, box.rotation, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
                {
                    HurtBox hurtBox = collider.GetComponent<HurtBox>();
                    HealthComponent victim = hurtBox ? hurtBox.healthComponent : null;
                    if (!victim || !victim.alive || victim.gameObject == attacker || struck.Contains(victim)
                        || !FriendlyFireManager.ShouldDirectHitProceed(victim, teamIndex)) continue;
                    struck.Add(victim);
                    Vector3 point = hurtBox.transform.position;
                    // As with the blast above, only TakeDamage runs here, while RoR2's
                    // OverlapAttack also calls GlobalEventManager's OnHitEnemy and OnHitAll for
                    // each hit.
                    victim.TakeDamage(new DamageInfo
                    {
                        attacker = attacker,
                        inflictor = inflictor,
                        damage = damage,
                        crit = isCrit,
                        force = forceVector + pushAwayForce * (point - hitBoxGroup.transform.position).normalized,
                        procCoefficient = procCoefficient,
                        damageType = damageType,
                        position = point,
                        inflictedHurtbox = hurtBox,
                    });
                    if (hitEffectPrefab) EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = point }, true);
                    if (impactSound != NetworkSoundEventIndex.Invalid) EffectManager.SimpleSoundEffect(impactSound, point, true);
                    hitResults?.Add(hurtBox);
                    hit = true;
                }
            }
            return hit;
        }
    }

    // A box of world size lossyScale around its transform.
    public partial class HitBox : MonoBehaviour
    {
    }

    public partial class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes = new HitBox[0];
    }

    // Living hurtboxes, one per body, filtered by team, distance, angle and line of sight.
    public partial class BullseyeSearch
    {
        public TeamMask teamMaskFilter = TeamMask.all;
        public Vector3 searchOrigin, searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity, maxAngleFilter = 180f;
        public bool filterByLoS = true;
        public SortMode sortMode = SortMode.Distance;
        List<(HurtBox hurtBox, float distance, float angle)> candidates = new List<(HurtBox, float, float)>();

        public void RefreshCandidates()
        {
            candidates.Clear();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                HurtBox hurtBox = body.mainHurtBox;
                if (!hurtBox || !hurtBox.healthComponent || !hurtBox.healthComponent.alive || !teamMaskFilter.HasTeam(hurtBox.teamIndex)) continue;
                Vector3 point = hurtBox.transform.position, to = point - searchOrigin;
                float angle = searchDirection == Vector3.zero ? 0f : Vector3.Angle(searchDirection, to);
                if (to.magnitude > maxDistanceFilter || angle > maxAngleFilter) continue;
                if (filterByLoS && Physics.Linecast(searchOrigin, point, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) continue;
                candidates.Add((hurtBox, to.magnitude, angle));
            }
        }

        public void FilterOutGameObject(GameObject gameObject)
        {
            candidates.RemoveAll(c => c.hurtBox.healthComponent.gameObject == gameObject);
        }

        public IEnumerable<HurtBox> GetResults()
        {
            var sorted = sortMode == SortMode.Angle ? candidates.OrderBy(c => c.angle) : candidates.OrderBy(c => c.distance);
            return sorted.Select(c => c.hurtBox).ToList();
        }

        public enum SortMode : int
        {
            Distance = 1,
            Angle = 2,
        }
    }
}
