/*
 * Server-side, turns a seal count into one damage hit per seal on a single victim. Begin adds this
 * component to Minato's body and lands the first cut at once. FixedUpdate lands the rest at even
 * intervals. Each cut is a DamageInfo tagged with the sealCut modded type and the given source. It
 * is applied and then passed to the global on-hit events. The component removes itself when all
 * cuts are done or either side is gone.
 */
using MinatoMod.Survivors.Minato.SkillStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.Components
{
	// Cashes what Hiraishin sealed on one body as direct hits, spread over a short span so the strike reads as a barrage.
	public class SealRelease : MonoBehaviour
	{
		private CharacterBody minato;
		private HealthComponent victim;
		private DamageSource source;
		private int total;
		private int done;
		private float interval;
		private float timer;

		public static void Begin(CharacterBody minato, CharacterBody enemy, int seals, DamageSource source)
		{
			// Nothing starts on clients, for a dead target, or with no seals.
			if (!NetworkServer.active || !minato || !enemy || !enemy.healthComponent || !enemy.healthComponent.alive || seals <= 0)
			{
				return;
			}
			var release = minato.gameObject.AddComponent<SealRelease>();
			release.minato = minato;
			release.victim = enemy.healthComponent;
			release.source = source;
			release.total = seals;
			// All cuts land within this span.
			// Example: 4 seals give an interval of 0.1, so cuts land at 0, 0.1, 0.2 and 0.3 s.
			release.interval = seals > 1 ? MinatoStaticValues.sealReleaseTime / (seals - 1) : 0f;
			release.Cut();
		}

		private void FixedUpdate()
		{
			timer += Time.fixedDeltaTime;
			// When the interval is shorter than a physics step, the loop lets several cuts land in
			// one step, and timer keeps the remainder for the next step.
			while (done < total && timer >= interval && Alive())
			{
				timer -= interval;
				Cut();
			}
			if (done >= total || !Alive())
			{
				Destroy(this);
			}
		}

		private bool Alive()
		{
			return minato && victim && victim.alive;
		}

		private void Cut()
		{
			// done is counted before the alive check, so a cut on a dead victim still advances the
			// count and FixedUpdate can finish.
			var index = done++;
			if (!Alive())
			{
				return;
			}
			var body = victim.body;
			var point = body ? body.corePosition : victim.transform.position;
			DamageTypeCombo damageType = DamageType.Generic;
			damageType.damageSource = source;
			var info = new DamageInfo
			{
				attacker = minato.gameObject,
				inflictor = minato.gameObject,
				damage = MinatoStaticValues.sealCutDamageCoefficient * minato.damage,
				crit = minato.RollCrit(),
				procCoefficient = MinatoStaticValues.sealCutProcCoefficient,
				position = point,
				force = Vector3.zero,
				damageColorIndex = DamageColorIndex.Default,
				damageType = damageType,
				inflictedHurtbox = body ? body.mainHurtBox : null,
			};
			DamageAPI.AddModdedDamageType(info, MinatoDamage.sealCut);
			victim.TakeDamage(info);
			GlobalEventManager.instance.OnHitEnemy(info, victim.gameObject);
			GlobalEventManager.instance.OnHitAll(info, victim.gameObject);
			// Show about eight of the cuts, however many seals there are.
			var every = Mathf.Max(1, Mathf.CeilToInt(total / (float)MinatoStaticValues.sealCutsShown));
			if (index % every != 0)
			{
				return;
			}
			var radius = body ? Mathf.Clamp(body.radius * 0.7f, 0.8f, 3f) : 1f;
			if (MinatoAssets.senkoSlashEffect)
			{
				EffectManager.SpawnEffect(MinatoAssets.senkoSlashEffect, new EffectData { origin = point + Random.insideUnitSphere * radius * 0.3f, rotation = Random.rotationUniform, scale = radius }, true);
			}
			// Of the shown cuts, only every other one also plays the hit sound.
			if (index / every % 2 == 0 && MinatoAssets.senkoHitSound)
			{
				EffectManager.SimpleSoundEffect(MinatoAssets.senkoHitSound.index, point, true);
			}
		}
	}

}
