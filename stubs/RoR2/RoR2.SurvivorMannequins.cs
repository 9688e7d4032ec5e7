// Stand-in for RoR2's lobby mannequin slot: which user a displayed survivor belongs to.
namespace RoR2.SurvivorMannequins
{
    public partial class SurvivorMannequinSlotController : UnityEngine.MonoBehaviour
    {
        public NetworkUser networkUser { get; set; }
    }
}
