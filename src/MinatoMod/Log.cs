/*
 * Passes messages to the BepInEx source stored by Init, which must run before any message is
 * logged.
 */
using BepInEx.Logging;

namespace MinatoMod
{
    // The mod's log, written through the plugin's BepInEx logger.
    internal static class Log
    {
        private static ManualLogSource logSource;

        internal static void Init(ManualLogSource source)
        {
            logSource = source;
        }

        internal static void Info(object data) => logSource.LogInfo(data);
        internal static void Warning(object data) => logSource.LogWarning(data);
        internal static void Error(object data) => logSource.LogError(data);

        /// <summary>
        /// One wording for every missing asset, naming the asset and its bundle.
        /// </summary>
        internal static void ErrorAssetBundle(string assetName, string bundleName)
        {
            Error($"failed to load asset {assetName} from bundle {bundleName}");
        }
    }
}
