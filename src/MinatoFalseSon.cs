/*
 * Defines an achievement bound to the Minato body whose completion is decided on the server. The
 * server-side tracker is switched on only while the required body is in play, and it grants the
 * achievement when the boss death event it subscribes to fires. Unlockable builds the skin unlock
 * and its language strings the first time it is called.
 */
using MinatoMod.Modules.Achievements;
using R2API;
using RoR2;
using RoR2.Achievements;
using UnityEngine;

namespace MinatoMod.Survivors.Minato
{
    [RegisterAchievement(identifier, unlockableIdentifier, null, 5, typeof(MinatoFalseSonServerAchievement))]
    public class MinatoFalseSon : BaseAchievement
    {
        public const string identifier = "QuaneniaMinatoClearMeridianEvent";
        public const string unlockableIdentifier = "Skins.Quanenia.Minato.FalseSon";
        /// <summary>
        /// Cached by Unlockable, so later calls return the first def and ignore their arguments.
        /// </summary>
        private static UnlockableDef unlockable;

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex("MinatoBody");
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            // Server tracking is turned on after the base bookkeeping and off before it, so it is
            // active only while the body requirement holds.
            SetServerTracked(true);
        }

        public override void OnBodyRequirementBroken()
        {
            SetServerTracked(false);
            base.OnBodyRequirementBroken();
        }

        public static UnlockableDef Unlockable(string skinNameToken, Sprite icon)
        {
            if (unlockable) return unlockable;

            unlockable = Modules.Content.CreateAndAddUnlockableDef(unlockableIdentifier, skinNameToken, icon);

            // Token names are ACHIEVEMENT_ plus the upper-cased identifier, followed by _NAME or
            // _DESCRIPTION.
            string token = "ACHIEVEMENT_" + identifier.ToUpperInvariant();
            Modules.Language.Add(token + "_NAME", "Minato: Suit");
            Modules.Language.Add(token + "_DESCRIPTION", "As Minato, defeat the False Son.");

            // Both Spanish locales get the same text under the same tokens.
            foreach (string lang in new[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(token + "_NAME", "Minato: Traje", lang);
                Modules.Language.Add(token + "_DESCRIPTION", "Con Minato, derrota al Falso Hijo.", lang);
            }
            return unlockable;
        }

        private class MinatoFalseSonServerAchievement : BaseServerAchievement
        {
            public override void OnInstall()
            {
                base.OnInstall();
                // The handler is added on install and removed on uninstall, so the static event
                // does not keep calling a tracker that is gone.
                EntityStates.FalseSonBoss.SkyJumpDeathState.falseSonDeathEvent += OnFalseSonDefeated;
            }

            public override void OnUninstall()
            {
                base.OnUninstall();
                EntityStates.FalseSonBoss.SkyJumpDeathState.falseSonDeathEvent -= OnFalseSonDefeated;
            }

            private void OnFalseSonDefeated() { Grant(); }
        }
    }
}
