/*
 * Registers the mastery skin unlock for the Minato body. The run check itself is left to the base
 * mastery achievement, using a difficulty coefficient threshold of 3.
 */
using MinatoMod.Modules.Achievements;
using R2API;
using RoR2;
using RoR2.Achievements;
using UnityEngine;

namespace MinatoMod.Survivors.Minato
{
    [RegisterAchievement(identifier, unlockableIdentifier, null, 10, null)]
    public class MinatoMastery : BaseMasteryAchievement
    {
        public const string identifier = "QuaneniaMinatoClearGameMonsoon";
        public const string unlockableIdentifier = "Skins.Quanenia.Minato.Mastery";
        /// <summary>
        /// Filled on the first Unlockable call; later calls return it unchanged and ignore their
        /// arguments.
        /// </summary>
        private static UnlockableDef unlockable;

        public override string RequiredCharacterBody => "MinatoBody";
        public override float RequiredDifficultyCoefficient => 3f;

        public static UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            if (unlockable) return unlockable;

            unlockable = Modules.Content.CreateAndAddUnlockableDef(unlockableIdentifier, skinNameToken, icon);

            string token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Modules.Language.Add(token + "_NAME", "Minato: Mastery");
            Modules.Language.Add(token + "_DESCRIPTION", "As Minato, beat the game or obliterate on Monsoon.");

            // Both Spanish locales reuse the same tokens with identical translated text.
            foreach (string lang in new[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(token + "_NAME", "Minato: Maestría", lang);
                Modules.Language.Add(token + "_DESCRIPTION", "Con Minato, completa el juego o destrúyete en Monzón.", lang);
            }
            return unlockable;
        }
    }
}
