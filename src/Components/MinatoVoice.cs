/*
 * Watches the body's health and the Kyuubi gauge every frame and speaks on edges. The death line
 * plays once. The hurt line plays when one frame's drop reaches 15% of full combined health, at
 * most every 4 s. The awaken-ready line plays when the gauge climbs across the entry threshold
 * outside Kyuubi mode.
 */
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
	// Says the three lines that need no context: his death, a heavy hit, and that awaken is ready.
	public class MinatoVoice : MonoBehaviour
	{
		private const float heavyHit = 0.15f;
		private const float hurtCooldown = 4f;
		private const float readyCooldown = 30f;
		private const float settleTime = 5f;

		private CharacterBody body;
		private HealthComponent health;
		private float born;
		/// <summary>
		/// Once this is false after death, Update returns early and no further lines play.
		/// </summary>
		private bool wasAlive = true;
		private float lastHurt = -99f;
		private float lastHealth;
		private float lastReady = -99f;
		private int lastGauge;

		private void Start()
		{
			body = GetComponent<CharacterBody>();
			health = GetComponent<HealthComponent>();
			born = Time.time;
			if (health)
			{
				lastHealth = health.combinedHealth;
			}
			if (body && Survivors.Minato.KyuubiMode.KyuubiContent.gaugeBuff)
			{
				lastGauge = body.GetBuffCount(Survivors.Minato.KyuubiMode.KyuubiContent.gaugeBuff);
			}
		}

		private void Update()
		{
			if (!body || !health || !wasAlive)
			{
				return;
			}
			if (!health.alive)
			{
				wasAlive = false;
				Modules.StormVoice.Say(gameObject, MinatoVoiceLines.Death, 1f, true);
				return;
			}
			var time = Time.time;
			var now = health.combinedHealth;
			// With 1000 full combined health, a single frame losing 150 or more counts as heavy.
			// lastHealth is refreshed every frame, so drops spread over several frames are never
			// summed.
			if (lastHealth - now >= heavyHit * health.fullCombinedHealth && time - lastHurt > hurtCooldown)
			{
				lastHurt = time;
				Modules.StormVoice.Say(gameObject, MinatoVoiceLines.Hurt, 1f, false);
			}
			lastHealth = now;
			var gauge = Survivors.Minato.KyuubiMode.KyuubiContent.gaugeBuff ? body.GetBuffCount(Survivors.Minato.KyuubiMode.KyuubiContent.gaugeBuff) : 0;
			// This fires only on the frame the gauge rises across the threshold, not while it
			// stays above it. It is skipped during the first 5 s after Start and for 30 s after
			// the last call.
			if (!Survivors.Minato.KyuubiMode.KyuubiContent.IsTransformed(body) && time - born > settleTime && lastGauge < KyuubiMode.KyuubiStaticValues.enterThreshold && gauge >= KyuubiMode.KyuubiStaticValues.enterThreshold && time - lastReady > readyCooldown)
			{
				lastReady = time;
				Modules.StormVoice.Say(gameObject, MinatoVoiceLines.AwakenReady, 1f, false);
			}
			lastGauge = gauge;
		}
	}
}
