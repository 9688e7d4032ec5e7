// Stand-in for the game's False Son death: his death state tells the world he has fallen.
using System;

namespace EntityStates.FalseSonBoss
{
    public partial class SkyJumpDeathState : GenericCharacterDeath
    {
        public static event Action falseSonDeathEvent;

        public override void OnEnter()
        {
            base.OnEnter();
            falseSonDeathEvent?.Invoke();
        }
    }
}
