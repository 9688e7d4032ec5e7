// Stand-in for RoR2's Commando death state: the generic death.
namespace EntityStates.Commando
{
    public partial class DeathState : GenericCharacterDeath
    {
    }
}
