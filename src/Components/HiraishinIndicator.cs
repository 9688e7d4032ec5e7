/*
 * Each frame, for the locally controlled living player body, works out what a Hiraishin press
 * would take and shows it: one large ring on the chosen target and smaller rings on the player's
 * other marks in range. Update picks the target in priority order: a flying kunai to catch, then a
 * marked thing in the aim cone, then, in Kyuubi mode, the aimed enemy itself. Failing all of
 * these, a wider search only labels the aim OutOfReach, or Blink in Kyuubi mode. The public aim,
 * distance, atEnemy and seals fields are what HiraishinHud reads. Side rings live in a dictionary
 * keyed by the marked object and are destroyed on any frame that object is not marked again.
 */
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2;
using System.Linq;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
	// The ring sits on the thing that will be taken (a marked foe, a catchable kunai) and says so before the press commits.
	public class HiraishinIndicator : MonoBehaviour
	{
		/// <summary>
		/// This is the minimum ring scale as a fraction of the distance from the eye, so far rings
		/// keep a similar screen size. For example, at 100 m the scale is at least 3.
		/// </summary>
		private const float screenSize = 0.03f;

		public enum Aim { None, Ready, OutOfReach, Catch, Blink }
		public Aim aim;
		public float distance;
		public bool atEnemy;
		public int seals;

		private CharacterBody body;
		private InputBankTest inputs;
		private GameObject ring;
		private readonly System.Collections.Generic.Dictionary<Object, Marker> markers = new System.Collections.Generic.Dictionary<Object, Marker>();
		/// <summary>
		/// This scratch list collects the stale keys, because the dictionary cannot be changed
		/// while it is enumerated.
		/// </summary>
		private readonly System.Collections.Generic.List<Object> gone = new System.Collections.Generic.List<Object>();

		private void Awake()
		{
			body = GetComponent<CharacterBody>();
			inputs = GetComponent<InputBankTest>();
		}

		/// <summary>
		/// On copies without authority, AI bodies, dead bodies, or before the ring prefab loads,
		/// nothing is drawn and aim stays None.
		/// </summary>
		private bool Mine() => body && inputs && body.hasEffectiveAuthority && body.master && body.master.playerCharacterMasterController && body.healthComponent && body.healthComponent.alive && MinatoAssets.targetRingPrefab;

		private void Update()
		{
			// Every marker is flagged unseen here, and any that Mark does not touch again this
			// frame is destroyed at the end of Update.
			aim = Aim.None;
			foreach (var m in markers.Values)
			{
				m.seen = false;
			}
			var shown = false;
			if (Mine())
			{
				var ray = new Ray(inputs.aimOrigin, inputs.aimDirection);
				var camera = Camera.main;
				var eye = camera ? camera.transform.position : ray.origin;
				var kyuubi = Survivors.Minato.KyuubiMode.KyuubiContent.IsTransformed(body);
				// A kunai in flight within jump range outranks every mark, so a catch is always
				// offered first.
				var aimed = HiraishinMarks.FindFlying(body, MinatoStaticValues.jumpRange);
				var reach = kyuubi ? KyuubiMode.KyuubiStaticValues.blinkRange : MinatoStaticValues.jumpRange;
				if (!aimed.Valid)
				{
					aimed = HiraishinMarks.Find(body, ray, reach, MinatoStaticValues.jumpAngle, kyuubi);
				}
				// In Kyuubi mode, with nothing marked in reach, the aimed enemy itself is the target.
				if (!aimed.Valid && kyuubi && !Survivors.Minato.KyuubiMode.KyuubiContent.IsExhausted(body))
				{
					aimed = HiraishinMarks.AimedEnemy(body, ray, reach, KyuubiMode.KyuubiStaticValues.blinkEnemyAngle);
				}
				if (aimed.Valid)
				{
					aim = aimed.catching ? Aim.Catch : Aim.Ready;
					shown = true;
					if (!ring)
					{
						ring = Instantiate(MinatoAssets.targetRingPrefab);
					}
					// For an enemy of radius 2, EnemySize gives clamp(2.8, 1, 6) = 2.8, and times
					// 1.25 that is 3.5. A hurtbox with no body gives 0.8 × 1.25 = 1.
					Place(ring, aimed.Point, eye, EnemySize(aimed.enemy ? aimed.enemy : aimed.ally, 1.4f, 1f) * 1.25f);
				}
				else
				{
					// This search only sets the label: no main ring is shown, so shown stays
					// false.
					var beam = kyuubi ? HiraishinMarks.AimedPoint(body, ray, KyuubiMode.KyuubiStaticValues.blinkRange) : HiraishinMarks.Find(body, ray, MinatoStaticValues.markShownRange, MinatoStaticValues.jumpAngle, false);
					if (beam.Valid)
					{
						aim = kyuubi ? Aim.Blink : Aim.OutOfReach;
					}
					// aimed is replaced so that the distance, seal count and side-ring exclusions
					// below all describe the beam's target.
					aimed = beam;
				}
				if (aim != Aim.None)
				{
					// A catch is measured from the body core, and any other target from the aim
					// origin.
					distance = Vector3.Distance(aimed.catching ? body.corePosition : ray.origin, aimed.Point);
					atEnemy = aimed.enemy;
					var target = aimed.enemy && aimed.enemy.healthComponent ? aimed.enemy.healthComponent.body : null;
					seals = target && MinatoBuffs.markBuff ? target.GetBuffCount(MinatoBuffs.markBuff) : 0;
				}
				// kyuubi is passed as allies, so allied bodies get side rings only in Kyuubi mode.
				MarkAll(aimed, ray.origin, eye, kyuubi);
			}
			// SetActive is called only when the state flips, not on every frame.
			if (ring && ring.activeSelf != shown)
			{
				ring.SetActive(shown);
			}
			gone.Clear();
			foreach (var mark in markers)
			{
				if (!mark.Value.seen)
				{
					gone.Add(mark.Key);
				}
			}
			foreach (var mark in gone)
			{
				if (markers[mark].ring)
				{
					Destroy(markers[mark].ring);
				}
				markers.Remove(mark);
			}
		}

		/// <summary>
		/// Gives a side ring to each of the owner's lying kunai marks, to allies in Kyuubi mode, to
		/// partner clones, and to each living marked body not on the owner's team. The current
		/// aimed target is skipped so that it carries only the main ring.
		/// </summary>
		private void MarkAll(HiraishinTarget aimed, Vector3 origin, Vector3 eye, bool allies)
		{
			foreach (var kunai in HiraishinKunai.all)
			{
				if (kunai && kunai.Owner == gameObject && kunai.IsMark && kunai != aimed.kunai)
				{
					Mark(kunai, kunai.transform.position, 0.6f, origin, eye);
				}
			}
			if (allies)
			{
				foreach (var ally in HiraishinMarks.Allies(body))
				{
					if (!aimed.ally || aimed.ally.healthComponent != ally.healthComponent)
					{
						Mark(ally, ally.corePosition, Mathf.Clamp(ally.radius * 1.2f, 0.8f, 3f), origin, eye);
					}
				}
			}
			foreach (var clone in Survivors.Minato.Bonds.MinatoKizuna.PartnerClones(body))
			{
				if (!aimed.ally || aimed.ally.healthComponent != clone.healthComponent)
				{
					Mark(clone, clone.corePosition, 0.9f, origin, eye);
				}
			}
			// A body with no team component counts as an enemy. The owner itself defaults to the
			// Player team.
			var side = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;
			foreach (var enemy in CharacterBody.readOnlyInstancesList)
			{
				if (enemy && enemy != body && HiraishinMarks.IsMarked(enemy) && enemy.healthComponent && enemy.healthComponent.alive)
				{
					if (!enemy.teamComponent || enemy.teamComponent.teamIndex != side)
					{
						if (!aimed.enemy || aimed.enemy.healthComponent != enemy.healthComponent)
						{
							Mark(enemy, enemy.corePosition, Mathf.Clamp(enemy.radius * 1.2f, 0.8f, 5f), origin, eye);
						}
					}
				}
			}
		}

		private void Mark(Object key, Vector3 point, float size, Vector3 origin, Vector3 eye)
		{
			// Marks beyond markShownRange are not flagged seen, so any ring they already had is
			// destroyed this frame.
			if (Vector3.Distance(origin, point) > MinatoStaticValues.markShownRange)
			{
				return;
			}
			if (!markers.TryGetValue(key, out var marker))
			{
				var ring = Instantiate(MinatoAssets.targetRingPrefab);
				var particles = ring.GetComponentsInChildren<ParticleSystem>(true);
				// Each particle system's original start colour is stored once, so the tint
				// multiplies the prefab colour instead of compounding frame after frame.
				marker = new Marker { ring = ring, particles = particles, colors = particles.Select(part => part.main.startColor.color).ToArray() };
				markers[key] = marker;
			}
			marker.seen = true;
			// A mark is live when it is within jump range and in line of sight. Live rings are
			// tinted gold at 0.7 of their size, and the others grey at 0.5.
			var live = Vector3.Distance(origin, point) <= MinatoStaticValues.jumpRange && HiraishinMarks.InSight(origin, point);
			for (var i = 0; i < marker.particles.Length; i++)
			{
				var main = marker.particles[i].main;
				main.startColor = marker.colors[i] * (live ? inReach : outOfReach);
			}
			Place(marker.ring, point, eye, size * (live ? 0.7f : 0.5f));
		}

		private static void Place(GameObject ring, Vector3 point, Vector3 eye, float size)
		{
			ring.transform.position = point;
			var toTarget = point - eye;
			// When the target is almost at the eye its direction is undefined, so the previous
			// rotation is kept.
			if (toTarget.sqrMagnitude > 0.01f)
			{
				ring.transform.rotation = Quaternion.LookRotation(toTarget);
			}
			ring.transform.localScale = Vector3.one * Mathf.Max(size, toTarget.magnitude * screenSize);
		}

		private static float EnemySize(HurtBox enemy, float share, float fallback)
		{
			var body = enemy && enemy.healthComponent ? enemy.healthComponent.body : null;
			// The body radius is scaled by share and clamped to 1..6. A hurtbox without a body
			// falls back to 0.8 of fallback.
			return body ? Mathf.Clamp(body.radius * share, 1f, 6f) : fallback * 0.8f;
		}

		private void OnDisable() { aim = Aim.None; }
		/// <summary>
		/// Rings are separate scene objects, not children of this body, so they must be destroyed
		/// by hand.
		/// </summary>
		private void OnDestroy() { if (ring) Destroy(ring); foreach (var mark in markers.Values) if (mark.ring) Destroy(mark.ring); markers.Clear(); }

		private static readonly Color inReach = new Color(1f, 0.9f, 0.55f, 0.85f);
		private static readonly Color outOfReach = new Color(0.55f, 0.58f, 0.66f, 0.5f);

		private class Marker
		{
			public GameObject ring;
			public ParticleSystem[] particles;
			public Color[] colors;
			public bool seen;
		}
	}
}
