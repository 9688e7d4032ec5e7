namespace MinatoMod.Modules
{
    // Puts the mod's strings into the game's language table; English when no language is named.
    internal static class Language
    {
        internal static void Add(string token, string text) => Add(token, text, "en");

        internal static void Add(string token, string text, string language)
        {
            RoR2.Language.GetOrCreateLanguage(language).SetStringByToken(token, text);
        }
    }
}
