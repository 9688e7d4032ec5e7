using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class StormVoice
    {
        internal static void Init(string[] bankFiles) { throw null; }
        internal static void Say(GameObject source, string[] variants, float chance, bool important) { throw null; }
        internal static void Hush(GameObject source) { throw null; }
        internal static string Sfx(string customEvent, string fallbackEvent) { throw null; }
    }
}
