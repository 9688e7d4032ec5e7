using BepInEx.Configuration;

namespace MinatoMod.Modules
{
    internal static class Config
    {
        internal static ConfigFile MyConfig;

        internal static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description = "", bool restartRequired = false) { throw null; }
        internal static string KeyLabel(string keyName, bool bracketed) { throw null; }
    }
}
