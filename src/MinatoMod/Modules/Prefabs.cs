using System;
using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Prefabs
    {
        internal static void SetupHitBoxGroup(GameObject modelPrefab, string hitBoxGroupName, params Transform[] hitBoxTransforms) { throw null; }
        internal static void ClearEntityStateMachines(GameObject bodyPrefab) { throw null; }
        internal static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initalStateType) { throw null; }
        internal static void AddEntityStateMachine(GameObject prefab, string machineName, Type mainStateType, Type initalStateType, bool addToHandler, bool addToNetworkStateMachine) { throw null; }
        internal static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName) { throw null; }
    }
}
