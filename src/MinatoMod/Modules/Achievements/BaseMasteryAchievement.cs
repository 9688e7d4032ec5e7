/*
 * Subscribes to game over only while the required body condition holds, and unsubscribes when it
 * breaks, so the check only runs for that character.
 */
using RoR2;
using RoR2.Achievements;

namespace MinatoMod.Modules.Achievements
{
    // Granted when the required body wins the run, or obliterates, on a hard enough difficulty.
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        public abstract string RequiredCharacterBody { get; }
        public abstract float RequiredDifficultyCoefficient { get; }

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            // The name must match the body catalog's, or no valid index is found.
            return BodyCatalog.FindBodyIndex(RequiredCharacterBody);
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            Run.onClientGameOverGlobal += OnClientGameOverGlobal;
        }

        public override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnBodyRequirementBroken();
        }

        private void OnClientGameOverGlobal(Run run, RunReport runReport)
        {
            GameEndingDef ending = runReport.gameEnding;
            // A missing ending, or any ending that is neither a win nor obliteration, grants
            // nothing.
            if (!ending || !(ending.isWin || ending == RoR2Content.GameEndings.ObliterationEnding)) return;

            DifficultyDef difficulty = DifficultyCatalog.GetDifficultyDef(run.selectedDifficulty);
            // Inclusive: a required 3 accepts scaling 3 and above.
            if (difficulty != null && difficulty.scalingValue >= RequiredDifficultyCoefficient)
            {
                Grant();
            }
        }
    }
}
