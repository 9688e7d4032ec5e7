/*
 * Binds typed settings on the shared MyConfig file and formats key names for the HUD. MyConfig has
 * to be assigned before the first BindAndOptions call, since Bind is called on it directly and a
 * null file would throw.
 */
using BepInEx.Configuration;

namespace MinatoMod.Modules
{
    internal static class Config
    {
        internal static ConfigFile MyConfig;

        internal static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description = "", bool restartRequired = false)
        {
            // Only the saved description changes, so the note shows in the config file next to the
            // entry.
            if (restartRequired) description += " (restart required)";
            return MyConfig.Bind(section, name, defaultValue, description);
        }

        // How a key is shown on the HUD, e.g. "[X]".
        internal static string KeyLabel(string keyName, bool bracketed)
        {
            return bracketed ? "[" + keyName + "]" : keyName;
        }
    }
}
