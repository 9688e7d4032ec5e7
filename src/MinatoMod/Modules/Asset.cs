/*
 * Loading helpers that log a named error when an asset is missing and still return the result, so
 * callers must handle null. LoadEffect also adds effect components to a bundle prefab and
 * registers it.
 */
using System.IO;
using R2API;
using RoR2;
using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Asset
    {
        // The bundle file sits beside the mod's dll.
        internal static AssetBundle LoadAssetBundle(string bundleName)
        {
            // The folder is the one holding this assembly, so the bundle must be shipped next to
            // the dll.
            string folder = Path.GetDirectoryName(typeof(Asset).Assembly.Location);
            AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(folder, bundleName));
            if (!assetBundle) Log.Error("failed to load asset bundle " + bundleName);
            return assetBundle;
        }

        internal static GameObject LoadCrosshair(string crosshairName)
        {
            // The name gets the Crosshair suffix: Standard loads
            // Prefabs/Crosshair/StandardCrosshair.
            GameObject crosshair = LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
            if (!crosshair) Log.Error("could not load crosshair " + crosshairName);
            return crosshair;
        }

        // The bundle's prefab made into an effect the EffectManager can spawn, and registered.
        internal static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, string soundName, bool parentToTransform)
        {
            GameObject newEffect = assetBundle.LoadAsset<GameObject>(resourceName);
            if (!newEffect)
            {
                Log.ErrorAssetBundle(resourceName, assetBundle.name);
                return null;
            }

            // Each spawned copy removes itself after 12 seconds.
            newEffect.AddComponent<DestroyOnTimer>().duration = 12f;

            VFXAttributes attributes = newEffect.AddComponent<VFXAttributes>();
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            // No pooling, so every spawn is a new instance.
            attributes.DoNotPool = true;

            EffectComponent effect = newEffect.AddComponent<EffectComponent>();
            effect.applyScale = false;
            effect.parentToReferencedTransform = parentToTransform;
            // Always placed at the referenced transform, but parented to it only when asked.
            effect.positionAtReferencedTransform = true;
            effect.soundName = soundName;

            Content.CreateAndAddEffectDef(newEffect);
            return newEffect;
        }

        /// <summary>
        /// An extension method, called as bundle.LoadMaterial(name).
        /// </summary>
        internal static Material LoadMaterial(this AssetBundle assetBundle, string materialName)
        {
            Material material = assetBundle.LoadAsset<Material>(materialName);
            if (!material) Log.ErrorAssetBundle(materialName, assetBundle.name);
            return material;
        }
    }
}
