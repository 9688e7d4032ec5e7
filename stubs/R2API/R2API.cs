// Stand-in for R2API: modded damage types carried on the combo, prefab clones, stat hooks, temporary visuals on bodies.
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static partial class DamageAPI
    {
        static int reserved;

        public static ModdedDamageType ReserveDamageType() => (ModdedDamageType)reserved++;

        public static void AddModdedDamageType(ref DamageTypeCombo damageType, ModdedDamageType moddedDamageType) => damageType.modded |= 1UL << (int)moddedDamageType;
        public static void AddModdedDamageType(this BlastAttack blastAttack, ModdedDamageType moddedDamageType) => AddModdedDamageType(ref blastAttack.damageType, moddedDamageType);
        public static void AddModdedDamageType(this OverlapAttack overlapAttack, ModdedDamageType moddedDamageType) => AddModdedDamageType(ref overlapAttack.damageType, moddedDamageType);
        public static void AddModdedDamageType(this DamageInfo damageInfo, ModdedDamageType moddedDamageType) => AddModdedDamageType(ref damageInfo.damageType, moddedDamageType);

        public static bool HasModdedDamageType(this DamageInfo damageInfo, ModdedDamageType moddedDamageType) => (damageInfo.damageType.modded & 1UL << (int)moddedDamageType) != 0;

        public enum ModdedDamageType : int
        {
        }
    }

    public static partial class PrefabAPI
    {
        /// <summary>
        /// registerNetwork is ignored in this stub, which only clones the prefab; in R2API a true
        /// value also registers the clone as a network prefab.
        /// </summary>
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork = true) => Engine.ClonePrefab(g, nameToSet);
    }

    public static partial class RecalculateStatsAPI
    {
        public static event StatHookEventHandler GetStatCoefficients;

        internal static void Collect(CharacterBody body, StatHookEventArgs args) => GetStatCoefficients?.Invoke(body, args);

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public partial class StatHookEventArgs
        {
            public float attackSpeedMultAdd, damageMultAdd, moveSpeedMultAdd, moveSpeedReductionMultAdd;
        }
    }

    public static partial class TempVisualEffectAPI
    {
        static readonly List<(GameObject prefab, EffectCondition condition)> effects = new List<(GameObject, EffectCondition)>();

        public delegate bool EffectCondition(CharacterBody body);

        /// <summary>
        /// This stub always returns true and leaves useBestFitRadius and childLocatorOverride
        /// unused, while in R2API a true useBestFitRadius sizes the effect to the body's best-fit
        /// radius.
        /// </summary>
        public static bool AddTemporaryVisualEffect(GameObject effectPrefab, EffectCondition condition, bool useBestFitRadius = false, string childLocatorOverride = "")
        {
            effects.Add((effectPrefab, condition));
            return true;
        }

        // While a condition holds the body has a copy of its prefab following it; when it ends the copy exits.
        internal static void UpdateBody(CharacterBody body)
        {
            List<TemporaryVisualEffect> shown = body.visuals;
            while (shown.Count < effects.Count) shown.Add(null);
            for (int i = 0; i < effects.Count; i++)
            {
                bool on = effects[i].condition(body);
                if (on && !shown[i])
                {
                    shown[i] = Object.Instantiate(effects[i].prefab, body.transform.position, Quaternion.identity).GetComponent<TemporaryVisualEffect>();
                    shown[i].parentTransform = body.transform;
                    Engine.Log($"visual: {effects[i].prefab.name} on {Util.Name(body)}");
                }
                else if (!on && shown[i])
                {
                    shown[i].visualState = TemporaryVisualEffect.VisualState.Exit;
                    shown[i] = null;
                }
            }
        }
    }
}
