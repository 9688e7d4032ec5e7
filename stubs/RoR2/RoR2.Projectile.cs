// Stand-in for RoR2's projectiles: firing, straight flight with optional gravity, impacts on the world and on enemy hurtboxes.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2.Projectile
{
    public partial struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner;
        public Vector3 position;
        public Quaternion rotation;
        /// <summary>
        /// force is never passed on in this stub. The game's FireProjectile also copies it to the
        /// projectile's damage component.
        /// </summary>
        public float damage, force;
        public bool crit;
    }

    public partial struct ProjectileImpactInfo
    {
        public Collider collider;
        public Vector3 estimatedPointOfImpact;
    }

    public partial interface IProjectileImpactBehavior
    {
        void OnProjectileImpact(ProjectileImpactInfo impactInfo);
    }

    public partial class ProjectileManager : MonoBehaviour
    {
        static ProjectileManager single;
        public static ProjectileManager instance
        {
            get
            {
                if (!single)
                {
                    single = new GameObject("ProjectileManager").AddComponent<ProjectileManager>();
                    DontDestroyOnLoad(single.gameObject);
                }
                return single;
            }
        }

        // The copy takes the owner, the owner's team and the shot's damage.
        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            GameObject projectile = Instantiate(fireProjectileInfo.projectilePrefab, fireProjectileInfo.position, fireProjectileInfo.rotation);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            TeamComponent team = fireProjectileInfo.owner ? fireProjectileInfo.owner.GetComponent<TeamComponent>() : null;
            controller.owner = fireProjectileInfo.owner;
            controller.teamFilter.teamIndex = team ? team.teamIndex : TeamIndex.None;
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damage = fireProjectileInfo.damage;
                damage.crit = fireProjectileInfo.crit;
            }
            Engine.Log($"projectile: {fireProjectileInfo.projectilePrefab.name} from {Util.Name(fireProjectileInfo.owner)}");
        }
    }

    [RequireComponent(typeof(TeamFilter))]
    public partial class ProjectileController : MonoBehaviour
    {
        /// <summary>
        /// ghostPrefab is never spawned in this stub, so no visual ghost follows the projectile.
        /// The game's controller instantiates one.
        /// </summary>
        public GameObject ghostPrefab, owner;
        public TeamFilter teamFilter;
        public float procCoefficient = 1f;

        void Awake() => teamFilter = GetComponent<TeamFilter>();
    }

    public partial class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public bool crit;
        public DamageTypeCombo damageType;
    }

    // Flies along its velocity; the first enemy hurtbox or world surface on the way is an impact.
    [RequireComponent(typeof(Rigidbody))]
    public partial class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed, lifetime = 5f;
        public bool updateAfterFiring;
        float age;
        Rigidbody body;
        ProjectileController controller;
        readonly HashSet<HealthComponent> struck = new HashSet<HealthComponent>();
        static readonly Collider[] near = new Collider[32];

        void Start()
        {
            body = GetComponent<Rigidbody>();
            controller = GetComponent<ProjectileController>();
            body.velocity = transform.forward * desiredForwardSpeed;
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            age += dt;
            if (age > lifetime)
            {
                Destroy(gameObject);
                return;
            }
            if (updateAfterFiring) body.velocity = transform.forward * desiredForwardSpeed;
            if (body.useGravity) body.velocity += Physics.gravity * dt;
            if (body.isKinematic) return;

            Vector3 from = transform.position, step = body.velocity * dt;
            float length = step.magnitude;
            if (length < 1e-5f) return;
            Vector3 direction = step / length;
            SphereCollider sphere = GetComponent<SphereCollider>();
            float radius = sphere ? sphere.radius : 0.1f;

            bool wall = Physics.SphereCast(from, radius, direction, out RaycastHit hit, length, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
            if (wall) length = hit.distance;
            Collider first = null;
            int count = Physics.OverlapCapsuleNonAlloc(from, from + direction * length, radius, near, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);
            for (int i = 0; i < count; i++)
            {
                HurtBox hurtBox = near[i].GetComponent<HurtBox>();
                HealthComponent victim = hurtBox ? hurtBox.healthComponent : null;
                if (!victim || !victim.alive || victim.gameObject == controller.owner || struck.Contains(victim)
                    || !TeamManager.IsTeamEnemy(hurtBox.teamIndex, controller.teamFilter.teamIndex)) continue;
                float along = Mathf.Clamp(Vector3.Dot(near[i].transform.position - from, direction), 0f, length);
                if (first && along >= length) continue;
                first = near[i];
                length = along;
            }

            transform.position = from + direction * length;
            if (first)
            {
                struck.Add(first.GetComponent<HurtBox>().healthComponent);
                Impact(first, transform.position);
            }
            else if (wall)
            {
                Impact(hit.collider, hit.point);
            }
        }

        void Impact(Collider collider, Vector3 point)
        {
            var info = new ProjectileImpactInfo { collider = collider, estimatedPointOfImpact = point };
            foreach (IProjectileImpactBehavior behavior in GetComponents<IProjectileImpactBehavior>()) behavior.OnProjectileImpact(info);
        }
    }

    public partial class ProjectileGhostController : MonoBehaviour
    {
        public bool inheritScaleFromProjectile;
    }

    public partial class ProjectileSingleTargetImpact : MonoBehaviour
    {
    }

    public partial class ProjectileImpactExplosion : MonoBehaviour
    {
    }

    public partial class ProjectileStickOnImpact : MonoBehaviour
    {
    }

    public partial class ProjectileDotZone : MonoBehaviour
    {
    }
}
