/*
 * Runs the YinYang combo part as an entity state. Kunai are planted in a ring around the target,
 * and Minato forms an orb, vanishes, reappears above a landing point and dives onto it. After the
 * landing hit he flashes between the kunai spots cutting the target, flashes behind it, and ends
 * with a stunning blast. Each step is keyed to a combo time checked against fixedAge.
 */
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    public class YinYangMinato : MinatoKizunaPart
    {
        const float throwRelease = 0.12f;

        const float backDistance = 7f;

        Vector3[] kunaiSpots;
        Vector3 land;
        bool diving;
        int cuts;
        int cutsDone;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            cuts = Mathf.Max(1, Mathf.RoundToInt(combo["cutCount"]));
            var count = Mathf.Max(1, Mathf.RoundToInt(combo["kunaiCount"]));

            kunaiSpots = new Vector3[count];
            for (var i = 0; i < count; i++)
            {
                // Spots are spaced evenly, starting 60° from forward. With three kunai they sit at
                // 60°, 180° and 300°.
                var off = Quaternion.AngleAxis(60f + 360f / count * i, Vector3.up) * forward;
                kunaiSpots[i] = KizunaMod.Kizuna.Ground(target + off * combo["kunaiRing"], 3f, 6f);
            }

            // The landing point is the grounded frame point at 60% of orbitRadius.
            land = KizunaMod.Kizuna.Ground(Frame(0f, combo["orbitRadius"] * 0.6f), 3f, 6f);

            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"]), forward);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("kunai")) ThrowKunai();

            if (Passed("yin"))
            {
                // The crossfade lasts from yin to vanish, so the form animation spans the orb
                // phase.
                PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate",
                    combo["vanish"] - combo["yin"], 0.05f);
                FormOrb(0.2f, 1.3f, 0.6f);
            }

            if (Passed("vanish")) Vanish();
            if (Passed("appear")) Reappear();

            // While diving, the position is driven by Dive instead of Hold, from reappear until
            // meet.
            if (diving) Dive();
            else Hold();

            if (Passed("meet")) Land();

            // Each cut waits one more cutInterval. The counter lets one tick catch up on any cuts
            // that are overdue.
            while (cutsDone < cuts && fixedAge >= combo["cuts"] + combo["cutInterval"] * cutsDone)
                CutFrom(cutsDone++);

            if (Passed("merge"))
            {
                var side = Frame(combo["minatoSide"] - 1f, -backDistance);
                FlashTo(side, target - side);
            }

            if (Passed("burst")) Burst();
        }

        void ThrowKunai()
        {
            PlayThrow(throwRelease);
            foreach (var spot in kunaiSpots)
            {
                Plant(spot, combo["kunaiFlight"]);
            }
        }

        void Reappear()
        {
            Show();
            var point = land + Vector3.up * combo["diveHeight"];
            // Only the authority teleports. Velocity is zeroed so the dive starts from rest.
            if (isAuthority)
            {
                TeleportHelper.TeleportBody(characterBody, point);
                if (characterMotor) characterMotor.velocity = Vector3.zero;
            }

            facing = KizunaMod.Kizuna.Level(target - land, forward);
            MinatoKizunaPart.Flash(point + Vector3.up, 1.8f);
            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
            PlayCrossfade("FullBody, Override", "DiveFall", "Roll.playbackRate", 0.4f, 0.03f);
            diving = true;
        }

        void Dive()
        {
            var progress = Mathf.Clamp01((fixedAge - combo["appear"])
                / Mathf.Max(0.05f, combo["meet"] - combo["appear"]));
            // Height falls as 1 - progress squared, easing in: at progress 0.5 the body is still at
            // 75% of diveHeight, reaching the ground at progress 1.
            Track(land + Vector3.up * (combo["diveHeight"] * (1f - progress * progress)), 200f);
        }

        void Land()
        {
            diving = false;
            Hold();
            PlayCrossfade("FullBody, Override", "DiveLand", "Roll.playbackRate", 0.35f, 0.03f);
            ClearOrb();
            Cut(target + Vector3.up, combo["cutRadius"], combo["diveDamage"], false);
            MinatoKizunaPart.Seal(target, combo["orbitRadius"]);
            MinatoKizunaPart.Flash(target + Vector3.up * combo["halfHeight"], 2f);
            Util.PlaySound(MinatoSounds.senkoCut, gameObject);
        }

        void CutFrom(int k)
        {
            // Cuts go around the kunai spots in turn. Five cuts over three spots use spots 0, 1,
            // 2, 0, 1.
            var spot = kunaiSpots[k % kunaiSpots.Length];
            var centre = target + Vector3.up * combo["halfHeight"];
            FlashTo(spot, target - spot, true);

            var into = target - spot;
            // The vertical part is dropped, so the slash runs level even when the spot sits on
            // different ground.
            into.y = 0f;
            MinatoKizunaPart.Slash(centre, into, 2.4f);
            Cut(centre, combo["cutRadius"], combo["cutDamage"], false);
        }

        void Burst()
        {
            // Only the authority fires the blast. The flash and seal visuals play everywhere.
            if (isAuthority)
            {
                var type = DamageTypeCombo.GenericSpecial;
                type.damageType |= DamageType.Stun1s;
                var hit = FinalBlast(type);
                hit.baseForce = 1500f;
                hit.bonusForce = Vector3.up * 2500f;
                MinatoDamage.Mark(hit);
                hit.Fire();
            }

            MinatoKizunaPart.Flash(target + Vector3.up * combo["halfHeight"], combo.radius * 0.45f);
            MinatoKizunaPart.Seal(target, combo.radius * 0.8f);
        }
    }
}
