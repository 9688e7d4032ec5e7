// Stand-in for the game's own assets: what is loaded by path or address comes as a plain prefab with the parts the code reads.
using System.Collections.Generic;
using EntityStates;
using KinematicCharacterController;
using RoR2.Projectile;
using UnityEngine;

namespace RoR2
{
    public static partial class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : Object => GameAssets.Load(path) as T;
    }

    static partial class GameAssets
    {
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        internal static GameObject Load(string key)
        {
            if (key == null) return null;
            if (!loaded.TryGetValue(key, out var asset)) loaded[key] = asset = Make(key);
            return asset;
        }

        /// <summary>
        /// Only character bodies, crosshairs and the Bandit shiv are built here. Any other key
        /// gives null, and Load caches that null too, whereas the game loads whatever asset the
        /// path names.
        /// </summary>
        static GameObject Make(string key)
        {
            string name = key.Substring(key.LastIndexOf('/') + 1).Replace(".prefab", "");
            if (key.StartsWith("Prefabs/CharacterBodies/")) return Body(name);
            if (key.StartsWith("Prefabs/Crosshair/")) return Engine.MakePrefab(new GameObject(name));
            if (key == RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Bandit2.Bandit2ShivProjectile_prefab) return Shiv(name);
            return null;
        }

        // A game body: 100 health, a motor, a hurtbox on its model, a Body machine. The Commando is
        // a full survivor: its stats, four skill slots, a Weapon machine, an animator and a ragdoll.
        internal static GameObject Body(string name)
        {
            bool commando = name == "CommandoBody";
            var bodyObject = Engine.MakePrefab(new GameObject(name));
            var body = bodyObject.AddComponent<CharacterBody>();
            // Every body here except the Commando keeps its object name as its name token, where
            // the game gives each body its own name token.
            body.baseNameToken = name;
            if (commando)
            {
                body.baseNameToken = "COMMANDO_BODY_NAME";
                body.baseMaxHealth = 110f;
                body.baseRegen = 1f;
                body.levelMaxHealth = 33f;
                body.levelRegen = 0.2f;
                body.levelDamage = 2.4f;
            }
            var health = bodyObject.AddComponent<HealthComponent>();
            bodyObject.AddComponent<TeamComponent>();
            var capsule = bodyObject.AddComponent<CapsuleCollider>();
            capsule.radius = 0.5f;
            capsule.height = 1.82f;
            bodyObject.AddComponent<CharacterMotor>().capsuleCollider = capsule;
            bodyObject.AddComponent<KinematicCharacterMotor>();
            bodyObject.AddComponent<CharacterDirection>();
            bodyObject.AddComponent<InputBankTest>();
            var skills = bodyObject.AddComponent<SkillLocator>();

            var bodyMachine = Machine(bodyObject, "Body", typeof(GenericCharacterMain), commando ? typeof(SpawnTeleporterState) : typeof(GenericCharacterMain));
            var death = bodyObject.AddComponent<CharacterDeathBehavior>();
            death.deathStateMachine = bodyMachine;
            if (commando)
            {
                death.idleStateMachine = new[] { Machine(bodyObject, "Weapon", typeof(Idle), typeof(Idle)) };
                bodyObject.AddComponent<NetworkStateMachine>().stateMachines = new[] { bodyMachine, death.idleStateMachine[0] };
                // The four slots get bare GenericSkill components with no skill family assigned
                // here, unlike the game's Commando, whose slots hold its four skills.
                skills.primary = bodyObject.AddComponent<GenericSkill>();
                skills.secondary = bodyObject.AddComponent<GenericSkill>();
                skills.utility = bodyObject.AddComponent<GenericSkill>();
                skills.special = bodyObject.AddComponent<GenericSkill>();
            }
            if (name == "FalseSonBossBody") death.deathState = new SerializableEntityStateType(typeof(EntityStates.FalseSonBoss.SkyJumpDeathState));

            // The model stands at the feet; its hurtbox matches the body's capsule.
            var model = Child(bodyObject.transform, "mdl" + name.Replace("Body", ""), new Vector3(0f, -0.91f, 0f));
            bodyObject.AddComponent<ModelLocator>().modelTransform = model.transform;
            model.AddComponent<CharacterModel>().body = body;
            model.AddComponent<ChildLocator>();
            var hurtBoxObject = Child(model.transform, "MainHurtbox", new Vector3(0f, 0.91f, 0f));
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
            var hurtCapsule = hurtBoxObject.AddComponent<CapsuleCollider>();
            hurtCapsule.radius = 0.5f;
            hurtCapsule.height = 1.82f;
            var hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = health;
            var group = model.AddComponent<HurtBoxGroup>();
            group.hurtBoxes = new[] { hurtBox };
            group.mainHurtBox = hurtBox;
            hurtBox.hurtBoxGroup = group;
            if (commando)
            {
                model.AddComponent<Animator>();
                model.AddComponent<AimAnimator>();
                var ragdoll = model.AddComponent<RagdollController>();
                var material = new PhysicMaterial { name = "physmatRagdoll" };
                ragdoll.bones = new[] { Bone(model.transform, "pelvis", material), Bone(model.transform, "chest", material) };
            }
            return bodyObject;
        }

        static EntityStateMachine Machine(GameObject bodyObject, string name, System.Type main, System.Type initial)
        {
            var machine = bodyObject.AddComponent<EntityStateMachine>();
            machine.customName = name;
            machine.mainStateType = new SerializableEntityStateType(main);
            machine.initialStateType = new SerializableEntityStateType(initial);
            return machine;
        }

        static GameObject Child(Transform parent, string name, Vector3 localPosition)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        static Transform Bone(Transform model, string name, PhysicMaterial material)
        {
            var bone = Child(model, name, Vector3.up);
            bone.layer = LayerIndex.ragdoll.intVal;
            var collider = bone.AddComponent<SphereCollider>();
            collider.sharedMaterial = material;
            collider.enabled = false;
            return bone.transform;
        }

        // The Bandit's thrown knife: a ghost, damage, straight flight, and it sticks or hits one target.
        static GameObject Shiv(string name)
        {
            var ghost = Engine.MakePrefab(new GameObject("Bandit2ShivGhost"));
            ghost.AddComponent<ProjectileGhostController>();
            var shiv = Engine.MakePrefab(new GameObject(name));
            var controller = shiv.AddComponent<ProjectileController>();
            controller.ghostPrefab = ghost;
            controller.procCoefficient = 1f;
            shiv.AddComponent<ProjectileDamage>();
            var simple = shiv.AddComponent<ProjectileSimple>();
            simple.desiredForwardSpeed = 80f;
            simple.lifetime = 5f;
            shiv.AddComponent<ProjectileStickOnImpact>();
            shiv.AddComponent<ProjectileSingleTargetImpact>();
            shiv.AddComponent<SphereCollider>().radius = 0.3f;
            shiv.AddComponent<Rigidbody>();
            shiv.AddComponent<TeamFilter>();
            return shiv;
        }
    }
}
