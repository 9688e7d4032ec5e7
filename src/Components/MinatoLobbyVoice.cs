using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
	// Speaks once from the character select mannequin shortly after it is shown, for the local player only, and hushes when it is hidden.
	public class MinatoLobbyVoice : MonoBehaviour
	{
		private const float delay = 0.25f;
		private float shownAt;
		private bool said;

		private void OnEnable()
		{
			// The timer is reset on every show, so the line can play again each time the mannequin
			// reappears.
			shownAt = Time.unscaledTime;
			said = false;
		}

		private void OnDisable()
		{
			Modules.StormVoice.Hush(gameObject);
		}

		private void Update()
		{
			if (said || Time.unscaledTime - shownAt < delay)
			{
				return;
			}
			// Marked as said before the owner check, so a mannequin belonging to another player
			// never retries.
			said = true;
			var owner = GetComponentInParent<RoR2.SurvivorMannequins.SurvivorMannequinSlotController>();
			// With no slot controller or network user found, the line plays.
			if (owner && owner.networkUser && !owner.networkUser.isLocalPlayer)
			{
				return;
			}
			Modules.StormVoice.Say(gameObject, MinatoVoiceLines.Lobby, 1f, true);
		}
	}
}
