namespace MinatoMod.Modules
{
    internal static class Language
    {
        internal static void Add(string token, string text) { throw null; }
        internal static void Add(string token, string text, string language) { throw null; }
    }
}
