// Stand-in for RoR2's catalogs: each is filled from the loaded content packs and gives the indices and lookups used.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Audio;
using RoR2.ContentManagement;
using UnityEngine;

namespace RoR2
{
    public enum BodyIndex : int { None = -1 }

    static partial class Catalogs
    {
        internal static void Fill(List<ContentPack> packs)
        {
            BodyCatalog.bodies = packs.SelectMany(p => p.bodyPrefabs).ToList();
            for (int i = 0; i < BodyCatalog.bodies.Count; i++) BodyCatalog.bodies[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
            MasterCatalog.masters = packs.SelectMany(p => p.masterPrefabs).ToList();
            SurvivorCatalog.allSurvivorDefs = packs.SelectMany(p => p.survivorDefs).ToArray();

            BuffCatalog.buffDefs = new[] { RoR2Content.Buffs.HiddenInvincibility }.Concat(packs.SelectMany(p => p.buffDefs)).ToArray();
            for (int i = 0; i < BuffCatalog.buffDefs.Length; i++) BuffCatalog.buffDefs[i].buffIndex = (BuffIndex)i;

            UnlockableCatalog.unlockables = packs.SelectMany(p => p.unlockableDefs).ToArray();

            NetworkSoundEventCatalog.defs = packs.SelectMany(p => p.networkSoundEventDefs).ToArray();
            for (int i = 0; i < NetworkSoundEventCatalog.defs.Length; i++) NetworkSoundEventCatalog.defs[i].index = (NetworkSoundEventIndex)i;
        }
    }

    public static partial class BodyCatalog
    {
        internal static List<GameObject> bodies = new List<GameObject>();
        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)bodies.FindIndex(b => b.name == bodyName);
        public static GameObject GetBodyPrefab(BodyIndex bodyIndex) => bodyIndex >= 0 && (int)bodyIndex < bodies.Count ? bodies[(int)bodyIndex] : null;

        // A name no content pack registers is a plain game body, made and registered on first ask.
        public static GameObject FindBodyPrefab(string bodyName)
        {
            var found = GetBodyPrefab(FindBodyIndex(bodyName));
            if (found) return found;
            var body = GameAssets.Body(bodyName);
            // An unregistered name makes and registers a new body here, unlike RoR2, where an
            // unknown name gives null.
            body.GetComponent<CharacterBody>().bodyIndex = (BodyIndex)bodies.Count;
            bodies.Add(body);
            return body;
        }
    }

    public static partial class MasterCatalog
    {
        internal static List<GameObject> masters = new List<GameObject>();
        public static GameObject FindMasterPrefab(string name) => masters.Find(m => m.name == name);
    }

    public static partial class SurvivorCatalog
    {
        public static SurvivorDef[] allSurvivorDefs { get; internal set; } = new SurvivorDef[0];
    }

    public static partial class BuffCatalog
    {
        internal static BuffDef[] buffDefs = new BuffDef[0];
        public static int buffCount => buffDefs.Length;
        public static BuffDef GetBuffDef(BuffIndex buffIndex) => (int)buffIndex >= 0 && (int)buffIndex < buffDefs.Length ? buffDefs[(int)buffIndex] : null;
    }

    public static partial class UnlockableCatalog
    {
        internal static UnlockableDef[] unlockables = new UnlockableDef[0];
        public static UnlockableDef GetUnlockableDef(string name) => Array.Find(unlockables, u => u.cachedName == name);
    }

    public static partial class NetworkSoundEventCatalog
    {
        internal static NetworkSoundEventDef[] defs = new NetworkSoundEventDef[0];
        public static string GetEventNameFromNetworkIndex(NetworkSoundEventIndex index) => (int)index >= 0 && (int)index < defs.Length ? defs[(int)index].eventName : null;
    }
}
