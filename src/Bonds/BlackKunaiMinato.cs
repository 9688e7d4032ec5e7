/*
 * Drives Minato's side of a scripted two-character combo. On entry it reads the hop count from
 * `combo` and flashes him to a stand position. Each FixedUpdate then checks named timing marks
 * (throw, release, stick, the hop series, end, pillar, burst) against `fixedAge`. The kunai's
 * transform goes to `Kizuna.Publish` under the key "Kunai": first the tip held on the model, later
 * the planted blade. Everything is skipped while `combo` is null, and the closing burst deals
 * damage only on the authority instance.
 */
using KizunaMod;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Minato's half of the Black Kunai bond.
    public class BlackKunaiMinato : MinatoKizunaPart
    {
        private static readonly Color darkRim = new Color(1.8f, 0.25f, 0.2f, 1f);
        private static readonly Color darkFill = new Color(0.05f, 0f, 0f, 0.55f);
        private const float stickDamage = 3f;
        private const float stickRadius = 4f;
        private int hopCount;
        private int nextHop;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null)
            {
                return;
            }
            // The combo value is a float, so it is rounded: 2.6 gives three hops and 2.4 gives
            // two.
            hopCount = Mathf.RoundToInt(combo["hopCount"]);
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"]), forward, false);
            Transform kunaiTip = FindModelChild("KunaiTip");
            if (kunaiTip)
            {
                KizunaMod.Kizuna.Publish(gameObject, "Kunai", kunaiTip);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null)
            {
                return;
            }

            Hold();

            if (Passed("throw"))
            {
                // The throw gets the span between the throw and release marks as its length.
                PlayThrow(combo["release"] - combo["throw"]);
            }
            if (Passed("release"))
            {
                // The blade is planted one unit above the target, and Plant is also given the time
                // left until the stick mark.
                GameObject blade = Plant(target + Vector3.up, combo["stick"] - combo["release"]);
                if (blade)
                {
                    KizunaMod.Kizuna.Publish(gameObject, "Kunai", blade.transform);
                }
            }
            if (Passed("stick"))
            {
                Cut(target + Vector3.up, stickRadius, stickDamage);
                Flash(target + Vector3.up, 1.5f);
            }

            // Each hop flashes him to the next mark around the target and cuts there.
            while (nextHop < hopCount && fixedAge >= combo["senko"] + nextHop * combo["hopInterval"])
            {
                // Hop k is due at senko + k * hopInterval. The while loop lets one tick fire
                // several overdue hops, so with senko 1.0 and interval 0.1, a tick at fixedAge
                // 1.25 runs hops 0, 1 and 2 in order. nextHop stops any hop from firing twice.
                Hop(nextHop++);
            }

            if (Passed("end"))
            {
                FlashTo(Frame(combo["endSide"], -combo["endBefore"]), -forward, false, true, darkRim, darkFill);
            }
            if (Passed("pillar"))
            {
                Flash(target + Vector3.up * 2f, 5f);
                Seal(target, 5f);
            }
            if (Passed("burst"))
            {
                Burst();
            }
        }

        private void Hop(int k)
        {
            Vector3 mark = KizunaMod.KizunaCombos.BlackKunaiHop(combo, target, forward, k);
            // This is read before FlashTo moves him, so it holds where he started and gives Slash
            // the direction of travel.
            Vector3 from = characterBody.footPosition;

            // The strike crossfade after this flash lasts 1.6 hop intervals, with a floor of 0.3:
            // an interval of 0.15 gives 0.24, which is raised to 0.3.
            FlashTo(mark, target - mark, true, true, darkRim, darkFill);
            // Hops alternate between the two strike animations.
            PlayCrossfade("FullBody, Override", k % 2 == 0 ? "SenkoCut" : "HiraishinStrike",
                "Roll.playbackRate", Mathf.Max(combo["hopInterval"] * 1.6f, 0.3f), 0.02f);
            Slash(mark + Vector3.up, mark - from, 2f);
            Cut(mark + Vector3.up, combo["hopReach"], combo["hopDamage"]);
        }

        private void Burst()
        {
            // Only the authority instance builds and fires the blast, while the flash below plays
            // on every instance.
            if (isAuthority)
            {
                BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
                blast.baseForce = 900f;
                MinatoDamage.Mark(blast);
                KizunaMarks.Mark(blast, KizunaMarks.enton);
                blast.Fire();
            }
            // The flash size is 0.35 of the combo radius, so a radius of 10 gives 3.5.
            Flash(target + Vector3.up * 1.5f, combo.radius * 0.35f);
        }
    }
}
