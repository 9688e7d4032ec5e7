// Stand-in for RoR2's content loading: providers hand in content packs, then the catalogs are filled from them.
using System;
using System.Collections;
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.ContentManagement
{
    public partial class NamedAssetCollection<T> : IEnumerable<T>
    {
        readonly List<T> assets = new List<T>();
        public void Add(T[] newAssets) => assets.AddRange(newAssets);
        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => assets.GetEnumerator();
    }

    public partial class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
        public NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            foreach (var field in typeof(ContentPack).GetFields()) field.SetValue(dest, field.GetValue(src));
        }
    }

    public partial interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public partial class LoadStaticContentAsyncArgs { public void ReportProgress(float progress) { } }
    public partial class GetContentPackAsyncArgs
    {
        public ContentPack output = new ContentPack();
        /// <summary>
        /// This does nothing in this stub. In the game it passes the provider's progress on to the
        /// loading screen.
        /// </summary>
        public void ReportProgress(float progress) { }
    }
    public partial class FinalizeAsyncArgs { public void ReportProgress(float progress) { } }

    public static partial class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        // Host: what the game does once every plugin is awake. Runs each provider's three steps to
        // the end, fills the catalogs from all packs and installs the achievements.
        public static void Load()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            var packs = new List<ContentPack>();
            foreach (var provider in providers) Drain(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
            foreach (var provider in providers)
            {
                var args = new GetContentPackAsyncArgs();
                Drain(provider.GenerateContentPackAsync(args));
                packs.Add(args.output);
            }
            foreach (var provider in providers) Drain(provider.FinalizeAsync(new FinalizeAsyncArgs()));
            Catalogs.Fill(packs);
            AchievementManager.Load();
            Engine.Log($"content loaded: {string.Join(", ", providers.ConvertAll(p => p.identifier))}");
        }

        /// <summary>
        /// Runs the routine to its end at once, stepping into nested enumerators. The game instead
        /// runs loading as a coroutine spread over frames.
        /// </summary>
        static void Drain(IEnumerator routine)
        {
            while (routine.MoveNext()) if (routine.Current is IEnumerator inner) Drain(inner);
        }
    }
}
