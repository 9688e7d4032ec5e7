// Stand-in for RoR2BepInExPack's table of the game's asset addresses.
namespace RoR2BepInExPack
{
    public static partial class GameAssetPathsBetter
    {
        public static partial class RoR2_Base_Bandit2
        {
            public const string Bandit2ShivProjectile_prefab = "RoR2/Base/Bandit2/Bandit2ShivProjectile.prefab";
        }
    }
}
