/*
 * Gathers every prefab, def and entity state type the mod builds into static lists, each filled by
 * an Add or CreateAndAdd call while the mod sets itself up. ContentPacks then copies those lists
 * into one ContentPack through the three coroutines the game drives in turn.
 * LoadStaticContentAsync takes the snapshot, GenerateContentPackAsync copies it into the game's
 * output, and FinalizeAsync has nothing left to do. The snapshot is taken once, so anything added
 * after content loading starts never reaches the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace MinatoMod.Modules
{
    // Collects everything the mod adds; ContentPacks hands it to the game when content loads.
    internal static class Content
    {
        /// <summary>
        /// These lists only grow: nothing removes entries or skips duplicates, so registering one
        /// object twice puts it in the pack twice.
        /// </summary>
        internal static List<GameObject> bodyPrefabs = new List<GameObject>();
        internal static List<GameObject> masterPrefabs = new List<GameObject>();
        internal static List<GameObject> projectilePrefabs = new List<GameObject>();
        internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        internal static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        internal static List<SkillFamily> skillFamilies = new List<SkillFamily>();
        internal static List<SkillDef> skillDefs = new List<SkillDef>();
        internal static List<Type> entityStates = new List<Type>();
        internal static List<BuffDef> buffDefs = new List<BuffDef>();
        internal static List<EffectDef> effectDefs = new List<EffectDef>();
        internal static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        internal static void AddCharacterBodyPrefab(GameObject bodyPrefab) => bodyPrefabs.Add(bodyPrefab);
        internal static void AddMasterPrefab(GameObject masterPrefab) => masterPrefabs.Add(masterPrefab);
        internal static void AddProjectilePrefab(GameObject prefab) => projectilePrefabs.Add(prefab);
        internal static void AddSurvivorDef(SurvivorDef survivorDef) => survivorDefs.Add(survivorDef);
        internal static void AddSkillFamily(SkillFamily skillFamily) => skillFamilies.Add(skillFamily);
        internal static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);
        internal static void AddEntityState(Type entityState) => entityStates.Add(entityState);

        /// <summary>
        /// Builds the BuffDef as a ScriptableObject, fills only these five fields, and registers it
        /// in one step; every other BuffDef field keeps its default.
        /// </summary>
        internal static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.iconSprite = buffIcon;

            buffDefs.Add(buffDef);
            return buffDef;
        }

        internal static UnlockableDef CreateAndAddUnlockableDef(string identifier, string nameToken, Sprite icon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            // cachedName is the identifier the game uses to tell this unlockable apart, so two
            // unlockables sharing an identifier would collide in the pack.
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = icon;

            unlockableDefs.Add(unlockableDef);
            return unlockableDef;
        }

        internal static NetworkSoundEventDef CreateAndAddNetworkSounds(string eventName)
        {
            NetworkSoundEventDef networkSoundEventDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            networkSoundEventDef.name = eventName;
            // The asset name and the sound event name are the same string, so one argument such as
            // "Play_Minato_KunaiHit" serves for both.
            networkSoundEventDef.eventName = eventName;

            networkSoundEventDefs.Add(networkSoundEventDef);
            return networkSoundEventDef;
        }

        internal static EffectDef CreateAndAddEffectDef(GameObject effectPrefab)
        {
            // The EffectDef wraps the prefab as given; the prefab itself still has to carry
            // whatever components an effect needs.
            EffectDef effectDef = new EffectDef(effectPrefab);

            effectDefs.Add(effectDef);
            return effectDef;
        }
    }

    // The provider the game asks for the mod's content pack.
    internal class ContentPacks : IContentPackProvider
    {
        /// <summary>
        /// Filled once in LoadStaticContentAsync and read again in GenerateContentPackAsync, so the
        /// order the game calls them in matters.
        /// </summary>
        private readonly ContentPack contentPack = new ContentPack();

        public string identifier => MinatoPlugin.MODUID;

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // Everything was built at plugin start, so the lists are final by now.
            contentPack.identifier = identifier;
            // ToArray takes a copy, so each list is frozen at this moment; an Add made later
            // changes only Content's list, not this pack.
            contentPack.bodyPrefabs.Add(Content.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(Content.masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(Content.projectilePrefabs.ToArray());
            contentPack.survivorDefs.Add(Content.survivorDefs.ToArray());
            contentPack.unlockableDefs.Add(Content.unlockableDefs.ToArray());
            contentPack.skillFamilies.Add(Content.skillFamilies.ToArray());
            contentPack.skillDefs.Add(Content.skillDefs.ToArray());
            contentPack.entityStateTypes.Add(Content.entityStates.ToArray());
            contentPack.buffDefs.Add(Content.buffDefs.ToArray());
            contentPack.effectDefs.Add(Content.effectDefs.ToArray());
            contentPack.networkSoundEventDefs.Add(Content.networkSoundEventDefs.ToArray());

            // All the work is synchronous, so progress goes straight to 1 and the coroutine ends
            // on its first step.
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // The game owns args.output; the private pack is copied into it rather than handed
            // over.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        /// <summary>
        /// Nothing is deferred to this stage, so it only reports completion.
        /// </summary>
        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
