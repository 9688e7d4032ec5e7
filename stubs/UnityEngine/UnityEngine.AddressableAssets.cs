// Stand-in for Unity's Addressables: the game's assets by address, loaded at once from the game-asset stand-in.
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static partial class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => new AsyncOperationHandle<T>(RoR2.GameAssets.Load(key as string) is T asset ? asset : default);
    }

    public partial class AssetReferenceT<T>
    {
        public AssetReferenceT(string guid) { }
    }
}
