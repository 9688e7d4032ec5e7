// Stand-in for RoR2's language table: strings by token per language, English as fallback, then the token itself.
using System.Collections.Generic;

namespace RoR2
{
    public partial class Language
    {
        static readonly Dictionary<string, Language> languages = new Dictionary<string, Language>();
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>
        /// Nothing here changes the current language, so it stays English; in the game the language
        /// setting picks it.
        /// </summary>
        public static string currentLanguageName { get; private set; } = "en";

        public static Language GetOrCreateLanguage(string languageName)
        {
            if (!languages.TryGetValue(languageName, out var language)) languages[languageName] = language = new Language();
            return language;
        }

        public void SetStringByToken(string token, string value) => strings[token] = value;

        public static string GetString(string token) => GetString(token, currentLanguageName);

        public static string GetString(string token, string language) => Find(language, token) ?? Find("en", token) ?? token;

        static string Find(string language, string token) => languages.TryGetValue(language, out var l) && l.strings.TryGetValue(token, out var s) ? s : null;
    }
}
