using RoR2;
using RoR2.Achievements;

namespace MinatoMod.Modules.Achievements
{
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        public abstract string RequiredCharacterBody { get; }
        public abstract float RequiredDifficultyCoefficient { get; }
    }
}
