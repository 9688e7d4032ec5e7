using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Asset
    {
        internal static GameObject LoadCrosshair(string crosshairName) { throw null; }
        internal static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, string soundName, bool parentToTransform) { throw null; }
        internal static Material LoadMaterial(this AssetBundle assetBundle, string materialName) { throw null; }
    }
}
