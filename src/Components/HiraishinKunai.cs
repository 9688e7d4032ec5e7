/*
 * Runs Minato's thrown kunai on the server and describes where a Hiraishin jump can go. An impact
 * on a hostile hurtbox either damages it directly (a mark) or hands off to a clone strike (a
 * strike kunai), and the projectile is then destroyed; a world impact ends a strike kunai after
 * its strike but leaves a mark stuck in place. The static list all, filled in Awake and emptied in
 * OnDestroy, lets Limit trim an owner's oldest marks when a new one starts. A mark that travels
 * past kunaiReach from its start begins to fall, and a stuck one expires after kunaiLifetime.
 */
using RoR2;
using RoR2.Networking;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.Components
{
    // Minato's kunai: a mark to be called to, or its strike.
    [RequireComponent(typeof(RoR2.Projectile.ProjectileController))]
    public class HiraishinKunai : MonoBehaviour, RoR2.Projectile.IProjectileImpactBehavior
    {
        public bool chakra;
        /// <summary>
        /// Selects the strike path on impact and exempts the kunai from dropping, from Flying and
        /// from the mark cap.
        /// </summary>
        public bool strike;
        RoR2.Projectile.ProjectileController controller;
        RoR2.Projectile.ProjectileDamage projectileDamage;
        RoR2.Projectile.ProjectileSimple simple;
        Rigidbody rigidBody;
        /// <summary>
        /// Set once by Stick: it blocks any further impact handling and switches FixedUpdate to the
        /// lifetime countdown.
        /// </summary>
        bool stuck;
        float stuckAt;
        public float bornAt;
        /// <summary>
        /// Recorded in Start, and used as the origin of the reach check that starts the drop.
        /// </summary>
        Vector3 start;
        /// <summary>
        /// Latches on: once dropping, the kunai stays under added gravity until it sticks or is
        /// destroyed.
        /// </summary>
        bool dropping;
        Vector3 lastPosition;
        float movedAt;

        public GameObject Owner
        {
            get { return controller ? controller.owner : null; }
        }

        // Still travelling, not a mark that has come to rest.
        public bool Flying
        {
            // Needs recent movement as well as youth: a young kunai that stopped moving 0.2 s ago
            // already counts as not flying.
            get { return !strike && Time.time - movedAt < 0.12f && Time.time - bornAt < MinatoStaticValues.kunaiFlightTime; }
        }

        // A mark to be called to; a strike kunai isn't one.
        public bool IsMark
        {
            get { return !strike; }
        }

        public static readonly List<HiraishinKunai> all = new List<HiraishinKunai>();

        void Awake()
        {
            controller = GetComponent<RoR2.Projectile.ProjectileController>();
            projectileDamage = GetComponent<RoR2.Projectile.ProjectileDamage>();
            simple = GetComponent<RoR2.Projectile.ProjectileSimple>();
            rigidBody = GetComponent<Rigidbody>();
            bornAt = Time.time;
            movedAt = Time.time;
            lastPosition = transform.position;
            all.Add(this);
        }

        void Update()
        {
            // Movement is measured per frame: the last time the kunai visibly moved, read by Flying.
            Vector3 position = transform.position;
            // Squared distance, so the threshold is 0.02 units of movement in one frame.
            if ((position - lastPosition).sqrMagnitude > 0.0004f)
            {
                movedAt = Time.time;
            }
            lastPosition = position;
        }

        void OnDestroy()
        {
            all.Remove(this);
        }

        void Start()
        {
            start = transform.position;
            // An owner keeps at most eight marks: a ninth removes the oldest.
            if (NetworkServer.active)
            {
                Limit(Owner);
            }
        }

        public void OnProjectileImpact(RoR2.Projectile.ProjectileImpactInfo impactInfo)
        {
            // Only the server resolves impacts, so damage and sticking happen once.
            if (!NetworkServer.active || stuck)
            {
                return;
            }

            HurtBox box = impactInfo.collider ? impactInfo.collider.GetComponent<HurtBox>() : null;
            if (box)
            {
                HealthComponent hit = box.healthComponent;
                // Never the body that threw it, nor anything friendly fire spares: it passes through to whatever's behind.
                if (!hit || hit.gameObject == Owner || !FriendlyFireManager.ShouldDirectHitProceed(hit, controller.teamFilter.teamIndex))
                {
                    return;
                }

                if (strike)
                {
                    // Aims the strike at the victim's feet when it has a body, else at the impact
                    // point.
                    Strike(hit.body ? hit.body.footPosition : impactInfo.estimatedPointOfImpact, hit.body);
                }
                else
                {
                    Hit(hit, impactInfo.estimatedPointOfImpact);
                }

                // A mark that hits an enemy is destroyed too, so it leaves no mark behind.
                Destroy(gameObject);
                return;
            }

            if (strike)
            {
                Strike(impactInfo.estimatedPointOfImpact, null);
                Destroy(gameObject);
                return;
            }

            Stick(impactInfo.estimatedPointOfImpact);
        }

        // The strike itself is dealt by the clone, with the kunai's damage and crit.
        void Strike(Vector3 point, CharacterBody victim)
        {
            if (MinatoAssets.kunaiHitEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.kunaiHitEffect, new EffectData { origin = point, scale = 1f }, true);
            }
            // Without a ProjectileDamage the strike carries zero damage and no crit.
            KyuubiMode.CloneStrike.Begin(Owner, point, victim, projectileDamage ? projectileDamage.damage : 0f, projectileDamage && projectileDamage.crit);
        }

        void Hit(HealthComponent victim, Vector3 point)
        {
            DamageInfo damageInfo = new DamageInfo
            {
                attacker = Owner,
                inflictor = gameObject,
                damage = projectileDamage ? projectileDamage.damage : 0f,
                crit = projectileDamage && projectileDamage.crit,
                force = transform.forward * 200f,
                procCoefficient = controller.procCoefficient,
                position = point,
                damageColorIndex = DamageColorIndex.Default,
                damageType = projectileDamage ? projectileDamage.damageType : DamageTypeCombo.GenericUtility,
                inflictedHurtbox = victim.body ? victim.body.mainHurtBox : null
            };
            victim.TakeDamage(damageInfo);
            // Item procs and on-hit effects run through these events after the damage is dealt.
            GlobalEventManager.instance.OnHitEnemy(damageInfo, victim.gameObject);
            GlobalEventManager.instance.OnHitAll(damageInfo, victim.gameObject);
            if (MinatoAssets.kunaiHitEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.kunaiHitEffect, new EffectData { origin = point, scale = 1f }, true);
            }
        }

        // Kept, not destroyed: the kunai stays where it landed as a mark.
        void Stick(Vector3 point)
        {
            stuck = true;
            stuckAt = Time.time;
            if (simple)
            {
                simple.enabled = false;
            }
            if (rigidBody)
            {
                rigidBody.velocity = Vector3.zero;
                rigidBody.isKinematic = true;
            }
            // With its colliders off, the stuck kunai no longer collides with anything.
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                collider.enabled = false;
            }
            // Pulls the kunai back 0.06 units along its facing so it sits just out of the surface
            // it hit.
            transform.position = point - transform.forward * 0.06f;
            if (MinatoAssets.kunaiStickSound)
            {
                EffectManager.SimpleSoundEffect(MinatoAssets.kunaiStickSound.index, point, true);
            }
        }

        void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            if (stuck)
            {
                // A stuck mark lasts thirty seconds.
                if (Time.time - stuckAt > MinatoStaticValues.kunaiLifetime)
                {
                    Destroy(gameObject);
                }
                return;
            }

            // A strike kunai never drops.
            if (strike)
            {
                return;
            }

            // Compares squared lengths, avoiding a square root; no rigidbody means the kunai never
            // drops.
            if (!dropping && (transform.position - start).sqrMagnitude >= MinatoStaticValues.kunaiReach * MinatoStaticValues.kunaiReach && rigidBody)
            {
                dropping = true;
            }

            if (dropping && rigidBody)
            {
                // Gravity is added by hand each physics step; the kunai turns to face its velocity
                // only above 1 unit per second, so a nearly still kunai keeps its facing.
                rigidBody.velocity += Physics.gravity * Time.fixedDeltaTime;
                if (rigidBody.velocity.sqrMagnitude > 1f)
                {
                    transform.rotation = Quaternion.LookRotation(rigidBody.velocity);
                }
            }
        }

        // Only a mark holds a slot: the strike kunai isn't counted.
        static void Limit(GameObject owner)
        {
            if (!owner)
            {
                return;
            }

            // Oldest first by bornAt; the new kunai is already in all from its Awake, so it is
            // counted too.
            List<HiraishinKunai> mine = all.Where(kunai => kunai && kunai.Owner == owner && kunai.IsMark).OrderBy(kunai => kunai.bornAt).ToList();
            // With two more marks than maxKunai, i runs over 0 and 1 and the two oldest are
            // destroyed; a count at or under the cap destroys none.
            for (int i = 0; i < mine.Count - MinatoStaticValues.maxKunai; i++)
            {
                Destroy(mine[i].gameObject);
            }
        }

        public static void PickUp(GameObject kunai)
        {
            // Server only, and only objects carrying this component are removed.
            if (NetworkServer.active && kunai && kunai.GetComponent<HiraishinKunai>())
            {
                Destroy(kunai);
            }
        }
    }

    /// <summary>
    /// One destination for a Hiraishin jump: a kunai, an enemy, an ally, or a bare point flagged by
    /// atPoint.
    /// </summary>
    public struct HiraishinTarget
    {
        public HiraishinKunai kunai;
        public HurtBox enemy;
        public HurtBox ally;
        public bool atPoint;
        public Vector3 point;
        public bool catching;

        public bool Valid
        {
            // A kunai counts while its object exists, an enemy or ally only while its health
            // component is alive, and atPoint alone is enough.
            get { return kunai || Alive(enemy) || Alive(ally) || atPoint; }
        }

        static bool Alive(HurtBox hurtBox)
        {
            return hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive;
        }

        public Vector3 Point
        {
            get
            {
                if (kunai)
                {
                    return kunai.transform.position;
                }

                // A kunai wins over an enemy, and an enemy over an ally.
                HurtBox target = enemy ? enemy : ally;
                if (target && target.healthComponent && target.healthComponent.body)
                {
                    return target.healthComponent.body.corePosition;
                }

                // Falls back to the hurtbox's own position, and to point when there is no target
                // at all, even if atPoint is false.
                return target ? target.transform.position : point;
            }
        }
    }
}
