using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Projectile;
using RoR2.Achievements;
using RoR2.CharacterAI;
using EntityStates;
using KinematicCharacterController;
using R2API;
using Object = UnityEngine.Object;

namespace RoR2.Projectile
{
    public partial struct FireProjectileInfo
    {
        public GameObject owner;
        public GameObject projectilePrefab;
        public Quaternion rotation;
        public Vector3 position;
        public bool crit;
        public float damage;
        public float force;
    }
    public partial interface IProjectileImpactBehavior
    {
        void OnProjectileImpact(ProjectileImpactInfo impactInfo);
    }
    public partial class ProjectileController : UnityEngine.MonoBehaviour
    {
        public GameObject ghostPrefab;
        public GameObject owner;
        public TeamFilter teamFilter;
        public float procCoefficient;
    }
    public partial class ProjectileDamage : UnityEngine.MonoBehaviour
    {
        public DamageTypeCombo damageType;
        public bool crit;
        public float damage;
    }
    public partial class ProjectileDotZone : UnityEngine.MonoBehaviour
    {
    }
    public partial class ProjectileGhostController : UnityEngine.MonoBehaviour
    {
        public bool inheritScaleFromProjectile;
    }
    public partial class ProjectileImpactExplosion : UnityEngine.MonoBehaviour
    {
    }
    public partial struct ProjectileImpactInfo
    {
        public Collider collider;
        public Vector3 estimatedPointOfImpact;
    }
    public partial class ProjectileManager : UnityEngine.MonoBehaviour
    {
        public static ProjectileManager instance;
        public void FireProjectile(FireProjectileInfo fireProjectileInfo) => throw null;
    }
    public partial class ProjectileSimple : UnityEngine.MonoBehaviour
    {
        public bool updateAfterFiring;
        public float desiredForwardSpeed;
        public float lifetime;
    }
    public partial class ProjectileSingleTargetImpact : UnityEngine.MonoBehaviour
    {
    }
    public partial class ProjectileStickOnImpact : UnityEngine.MonoBehaviour
    {
    }
}
