/*
 * Helpers that rebuild a body prefab's entity state machines, hitbox groups and AI master.
 * ClearEntityStateMachines has to run first. It removes every machine and empties the machine
 * arrays on CharacterDeathBehavior and NetworkStateMachine, which the Add methods then extend one
 * machine at a time through With. The main machine becomes the death state machine; other machines
 * can join the idle list, the network list, or both. CreateBlankMasterPrefab registers its master
 * through Content, so it has to be called before content loading.
 */
using System;
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Prefabs
    {
        // Melee attacks find these groups on the model by name.
        internal static void SetupHitBoxGroup(GameObject modelPrefab, string hitBoxGroupName, params Transform[] hitBoxTransforms)
        {
            // One HitBox is added to each given transform's own object, and the group keeps them
            // in the order the transforms were passed.
            HitBox[] hitBoxes = new HitBox[hitBoxTransforms.Length];
            for (int i = 0; i < hitBoxTransforms.Length; i++)
            {
                hitBoxes[i] = hitBoxTransforms[i].gameObject.AddComponent<HitBox>();
            }

            // The group sits on the model root, not on the hitbox objects.
            HitBoxGroup hitBoxGroup = modelPrefab.AddComponent<HitBoxGroup>();
            hitBoxGroup.hitBoxes = hitBoxes;
            hitBoxGroup.groupName = hitBoxGroupName;
        }

        internal static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                // DestroyImmediate removes each machine at once, so the machines added right after
                // never sit beside the old ones on the prefab.
                UnityEngine.Object.DestroyImmediate(machine);
            }

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                deathBehavior.deathStateMachine = null;
                // An empty array rather than null, because With reads machines.Length before
                // resizing and would throw on null.
                deathBehavior.idleStateMachine = new EntityStateMachine[0];
            }

            NetworkStateMachine networkMachine = bodyPrefab.GetComponent<NetworkStateMachine>();
            if (networkMachine) networkMachine.stateMachines = new EntityStateMachine[0];
        }

        // The "Body" machine is the one that dies.
        internal static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            // Main state and initial state are taken as given here; unlike AddEntityStateMachine,
            // a null type is not replaced with Idle.
            EntityStateMachine machine = AddMachine(bodyPrefab, machineName, mainStateType, initialStateType);

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior) deathBehavior.deathStateMachine = machine;
            Synchronize(bodyPrefab, machine);
        }

        internal static void AddEntityStateMachine(GameObject prefab, string machineName, Type mainStateType, Type initialStateType, bool addToHandler, bool addToNetworkStateMachine)
        {
            // A null state type falls back to Idle, so a caller can pass null for a machine that
            // only waits for skills to push states.
            EntityStateMachine machine = AddMachine(prefab, machineName, mainStateType ?? typeof(Idle), initialStateType ?? typeof(Idle));

            CharacterDeathBehavior deathBehavior = prefab.GetComponent<CharacterDeathBehavior>();
            // Needs a CharacterDeathBehavior; without one the flag has no effect.
            if (addToHandler && deathBehavior) deathBehavior.idleStateMachine = With(deathBehavior.idleStateMachine, machine);
            if (addToNetworkStateMachine) Synchronize(prefab, machine);
        }

        // The body's NetworkStateMachine sends the machine's states to the other players.
        private static void Synchronize(GameObject prefab, EntityStateMachine machine)
        {
            NetworkStateMachine networkMachine = prefab.GetComponent<NetworkStateMachine>();
            if (networkMachine) networkMachine.stateMachines = With(networkMachine.stateMachines, machine);
        }

        /// <summary>
        /// Array.Resize allocates a longer copy, so the caller must store the result: for example
        /// [A, B] with M gives a new [A, B, M].
        /// </summary>
        private static EntityStateMachine[] With(EntityStateMachine[] machines, EntityStateMachine machine)
        {
            Array.Resize(ref machines, machines.Length + 1);
            machines[machines.Length - 1] = machine;
            return machines;
        }

        private static EntityStateMachine AddMachine(GameObject prefab, string machineName, Type mainStateType, Type initialStateType)
        {
            EntityStateMachine machine = prefab.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            machine.mainStateType = new SerializableEntityStateType(mainStateType);
            machine.initialStateType = new SerializableEntityStateType(initialStateType);
            return machine;
        }

        // A master with an AI and no skill drivers; the caller adds its own drivers.
        internal static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            // The temporary object is cloned into a network-registered prefab (the true argument)
            // and then destroyed, so only the clone remains.
            GameObject empty = new GameObject(masterName);
            GameObject masterObject = PrefabAPI.InstantiateClone(empty, masterName, true);
            UnityEngine.Object.Destroy(empty);

            CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
            master.bodyPrefab = bodyPrefab;
            // Monster team, so this master fights the players unless a caller changes teamIndex.
            master.teamIndex = TeamIndex.Monster;
            // BaseAI starts with no AISkillDriver, so the master does nothing until the caller
            // adds drivers.
            masterObject.AddComponent<BaseAI>();

            Content.AddMasterPrefab(masterObject);
            return masterObject;
        }
    }
}
