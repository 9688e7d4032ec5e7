/*
 * Adds a text readout to each HUD that mirrors the aim state published by the HiraishinIndicator
 * on the body the HUD is watching. Init hooks HUD.Awake so every HUD gets this component with its
 * hud field set. Update looks up the indicator again only when the watched body changes, hides the
 * label whenever there is no aim, and builds the label the first time it is needed. The text is a
 * language token for the aim kind plus the distance and, on enemies, the seal count, and its
 * colour pulses while the target can be taken.
 */
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
	// The Hiraishin aim state, in words: what the press will do, from where aim stands.
	public class HiraishinHud : MonoBehaviour
	{
		private static readonly Color ready = new Color(1f, 0.85f, 0.35f);
		private static readonly Color away = new Color(0.62f, 0.64f, 0.7f);
		private HUD hud;
		private TextMeshProUGUI label;
		private GameObject lastTarget;
		private HiraishinIndicator indicator;

		public static void Init()
		{
			On.RoR2.UI.HUD.Awake += HUD_Awake;
		}

		private static void HUD_Awake(On.RoR2.UI.HUD.orig_Awake orig, HUD self)
		{
			orig.Invoke(self);
			self.gameObject.AddComponent<HiraishinHud>().hud = self;
		}

		private void Update()
		{
			var target = hud ? hud.targetBodyObject : null;
			if (target != lastTarget)
			{
				lastTarget = target;
				// The indicator is cached per target, so GetComponent runs only when the HUD
				// switches to another body.
				indicator = target ? target.GetComponent<HiraishinIndicator>() : null;
			}

			var show = indicator && indicator.isActiveAndEnabled && indicator.aim != HiraishinIndicator.Aim.None;
			if (!show)
			{
				if (label)
				{
					label.gameObject.SetActive(false);
				}
				return;
			}
			// Build fails while the HUD has no main container, so the label stays unbuilt and the
			// build is retried on the next frame.
			if (!label && !Build())
			{
				return;
			}
			label.gameObject.SetActive(true);
			// Ready, Catch and Blink all count as takeable, and only OutOfReach is drawn in grey.
			var ok = indicator.aim != HiraishinIndicator.Aim.OutOfReach;
			var key = indicator.aim switch
			{
				HiraishinIndicator.Aim.Catch => "HUD_CATCH",
				HiraishinIndicator.Aim.Blink => "HUD_BLINK",
				HiraishinIndicator.Aim.OutOfReach => "HUD_OUT_OF_REACH",
				_ => "HUD_HIRAISHIN",
			};
			// The distance is rounded to whole metres, so a target at 23.6 m shows "24 m" after
			// the aim text.
			label.text = $"{Language.GetString(MinatoSurvivor.MINATO_PREFIX + key)}  ·  {indicator.distance:0} m";
			if (indicator.atEnemy && indicator.seals > 0)
			{
				label.text += $"  ·  ×{indicator.seals}";
			}
			var colour = ok ? ready : away;
			if (ok)
			{
				// Brightness swings between 0.7 and 1.0 of the gold colour about 1.6 times a
				// second. It runs on unscaled time, so the pulse continues while game time is
				// slowed.
				colour *= 0.85f + 0.15f * Mathf.Sin(Time.unscaledTime * 10f);
			}
			// Alpha is set after the pulse because multiplying a Color also scales its alpha.
			colour.a = ok ? 1f : 0.8f;
			label.color = colour;
		}

		private bool Build()
		{
			if (!hud || !hud.mainContainer)
			{
				return false;
			}
			// The first text under the HUD, inactive ones included, lends its font so the label
			// matches the game UI. Without one, TextMeshPro's default font stays.
			var donor = hud.GetComponentInChildren<TextMeshProUGUI>(true);
			var go = new GameObject("HiraishinLabel", typeof(RectTransform));
			var rect = go.GetComponent<RectTransform>();
			rect.SetParent(hud.mainContainer.transform, false);
			var centre = new Vector2(0.5f, 0.5f);
			rect.anchorMax = centre;
			rect.anchorMin = centre;
			// A top-centre pivot at -48 hangs the 600 by 40 box just below the screen centre.
			rect.pivot = new Vector2(0.5f, 1f);
			rect.anchoredPosition = new Vector2(0f, -48f);
			rect.sizeDelta = new Vector2(600f, 40f);
			label = go.AddComponent<TextMeshProUGUI>();
			if (donor)
			{
				label.font = donor.font;
			}
			label.fontSize = 22f;
			label.fontStyle = FontStyles.Bold;
			label.alignment = TextAlignmentOptions.Top;
			label.raycastTarget = false;
			label.enableWordWrapping = false;
			return true;
		}
	}
}
