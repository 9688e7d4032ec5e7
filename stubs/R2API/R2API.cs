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

namespace R2API
{
    public static partial class DamageAPI
    {
        public static DamageAPI.ModdedDamageType ReserveDamageType() => throw null;
        public static bool HasModdedDamageType(this DamageInfo damageInfo, DamageAPI.ModdedDamageType moddedDamageType) => throw null;
        public static void AddModdedDamageType(ref DamageTypeCombo damageType, DamageAPI.ModdedDamageType moddedDamageType) => throw null;
        public static void AddModdedDamageType(this BlastAttack blastAttack, DamageAPI.ModdedDamageType moddedDamageType) => throw null;
        public static void AddModdedDamageType(this DamageInfo damageInfo, DamageAPI.ModdedDamageType moddedDamageType) => throw null;
        public static void AddModdedDamageType(this OverlapAttack overlapAttack, DamageAPI.ModdedDamageType moddedDamageType) => throw null;
        public enum ModdedDamageType : int
        {
        }
    }
    public static partial class PrefabAPI
    {
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork = true) => throw null;
    }
    public static partial class RecalculateStatsAPI
    {
        public static event RecalculateStatsAPI.StatHookEventHandler GetStatCoefficients;
        public partial class StatHookEventArgs
        {
            public float attackSpeedMultAdd;
            public float damageMultAdd;
            public float moveSpeedMultAdd;
            public float moveSpeedReductionMultAdd;
        }
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);
    }
    public static partial class TempVisualEffectAPI
    {
        public static bool AddTemporaryVisualEffect(GameObject effectPrefab, TempVisualEffectAPI.EffectCondition condition, bool useBestFitRadius = false, string childLocatorOverride = "") => throw null;
        public delegate bool EffectCondition(CharacterBody body);
    }
}
