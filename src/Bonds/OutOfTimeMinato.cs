/*
 * Runs an OutOfTime combo part as an entity state. Minato flashes to a stand point and throws a
 * kunai at the target. He then flashes through a number of cut spots set by "rounds", saving where
 * he stood and a mark point for each. After that he flashes away, an echo hits at each saved mark
 * point, and a stunning blast ends the part. Each step fires when fixedAge passes a time from the
 * combo.
 */
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using KizunaMod;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    public class OutOfTimeMinato : MinatoKizunaPart
    {
        private const float throwRelease = 0.15f;

        private int rounds;
        private int struck;
        private int landed;
        private bool thrown;
        private Vector3[] stood;
        private Vector3[] marks;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // Rounds are at least 1, so the arrays and loops are never empty.
            rounds = Mathf.Max(1, Mathf.RoundToInt(combo["rounds"]));
            stood = new Vector3[rounds];
            marks = new Vector3[rounds];
            FlashTo(Frame(combo["standSide"], -combo["standDistance"]), forward, strike: false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();

            if (Passed("kunai")) PlayThrow(throwRelease);
            // The kunai leaves throwRelease seconds after the throw animation starts, so it
            // matches the release in PlayThrow.
            if (!thrown && fixedAge >= combo["kunai"] + throwRelease)
            {
                thrown = true;
                Plant(target, combo["kunaiFlight"]);
            }
            while (struck < rounds && fixedAge >= combo["flash"] + struck * combo["flashInterval"]) CutAt(struck++);
            if (Passed("away"))
                FlashTo(Frame(combo["standSide"], -combo["standDistance"]), -forward, strike: false);
            // Echoes fall on odd multiples of echoInterval. With echoes = 1 and an interval of
            // 0.1, they come at 1.1, 1.3 and 1.5.
            while (landed < rounds && fixedAge >= combo["echoes"] + (landed * 2 + 1) * combo["echoInterval"])
                Echo(landed++);
            if (Passed("burst")) Burst();
        }

        private void CutAt(int r)
        {
            var spot = KizunaCombos.OutOfTimeSpot(combo, target, forward, r, true);
            stood[r] = FlashTo(spot, target - spot, strike: true);
            // The mark point is 60% of the way from the stand spot to the target, raised 1.2
            // units.
            marks[r] = Vector3.Lerp(stood[r], target, 0.6f) + Vector3.up * 1.2f;
            Plant(stood[r], 0.06f);
            Seal(stood[r], 1.6f);
        }

        private void Echo(int r)
        {
            Slash(marks[r], target - stood[r], 2.8f);
            Flash(marks[r], 1.5f);
            Seal(stood[r], 2.2f);
            Cut(marks[r], combo["echoRadius"], combo["echoDamage"]);
        }

        private void Burst()
        {
            // Only the authority fires the damage blast. Every client plays the flash and seal
            // visuals.
            if (isAuthority)
            {
                var kind = DamageTypeCombo.GenericSpecial;
                kind.damageType |= DamageType.Stun1s;
                var blast = FinalBlast(kind);
                blast.baseForce = 1200f;
                blast.bonusForce = Vector3.up * 1500f;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }
            Flash(target + Vector3.up, combo.radius * 0.45f);
            Seal(target, combo.radius * 0.8f);
        }
    }
}
