using System;
using RoR2;
using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Content
    {
        internal static void AddEntityState(Type entityState) { throw null; }
        internal static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff) { throw null; }
        internal static UnlockableDef CreateAndAddUnlockbleDef(string identifier, string nameToken, Sprite icon) { throw null; }
        internal static NetworkSoundEventDef CreateAndAddNetworkSounds(string eventName) { throw null; }
        internal static void AddProjectilePrefab(GameObject prefab) { throw null; }
        internal static EffectDef CreateAndAddEffectDef(GameObject effectPrefab) { throw null; }
    }
}
