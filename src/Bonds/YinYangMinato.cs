using System;
using KizunaMod;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.SkillDefs;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    /// <summary>
    /// Rings the target with kunai, forms an orb, vanishes, dives onto the target from above,
    /// flashes between the kunai for cuts, then blasts.
    /// </summary>
    public class YinYangMinato : MinatoKizunaPart
    {
        private const float throwRelease = 0.12f;
        private const float backDistance = 7f;

        private Vector3[] kunaiSpots;
        private Vector3 land;
        private bool diving;
        private int cuts;
        private int cutsDone;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null)
            {
                return;
            }
            // Cut and kunai counts are at least 1, so the ring and the cut loop are never empty.
            cuts = Mathf.Max(1, Mathf.RoundToInt(combo["cutCount"]));
            int count = Mathf.Max(1, Mathf.RoundToInt(combo["kunaiCount"]));
            kunaiSpots = new Vector3[count];
            for (int k = 0; k < count; k++)
            {
                // Evenly spaced from 60° off forward. With 3 kunai the spots sit at 60°, 180° and
                // 300°.
                Vector3 way = Quaternion.AngleAxis(60f + 360f / count * k, Vector3.up) * forward;
                kunaiSpots[k] = Kizuna.Ground(target + way * combo["kunaiRing"]);
            }
            land = Kizuna.Ground(Frame(0f, combo["orbitRadius"] * 0.6f, 0f));
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"], 0f), forward);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null)
            {
                return;
            }
            if (Passed("kunai"))
            {
                ThrowKunai();
            }
            if (Passed("yin"))
            {
                // Rate is set so the forming clip spans yin to vanish.
                PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", combo["vanish"] - combo["yin"], 0.05f);
                FormOrb(0.2f, 1.3f, 0.6f);
            }
            if (Passed("vanish"))
            {
                Vanish();
            }
            if (Passed("appear"))
            {
                Reappear();
            }
            if (diving)
            {
                Dive();
            }
            else
            {
                Hold();
            }
            if (Passed("meet"))
            {
                Land();
            }
            // Catches up on several cuts in one frame. Cuts cycle through the kunai spots when
            // there are more cuts than kunai.
            while (cutsDone < cuts && fixedAge >= combo["cuts"] + combo["cutInterval"] * cutsDone)
            {
                CutFrom(cutsDone++);
            }
            if (Passed("merge"))
            {
                // Ends one unit further aside and 7 units back, facing the target.
                Vector3 stand = Frame(combo["minatoSide"] - 1f, -backDistance, 0f);
                FlashTo(stand, target - stand);
            }
            if (Passed("burst"))
            {
                Burst();
            }
        }

        private void ThrowKunai()
        {
            PlayThrow(throwRelease);
            foreach (Vector3 spot in kunaiSpots)
            {
                Plant(spot, combo["kunaiFlight"]);
            }
        }

        private void Reappear()
        {
            Show();
            Vector3 high = land + Vector3.up * combo["diveHeight"];
            // Only the authority moves the body. Velocity is zeroed so the dive starts from rest.
            if (isAuthority)
            {
                TeleportHelper.TeleportBody(characterBody, high);
                if ((bool)(UnityEngine.Object)characterMotor)
                {
                    characterMotor.velocity = Vector3.zero;
                }
            }
            facing = Kizuna.Level(target - land, forward);
            Flash(high + Vector3.up, 1.8f);
            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
            PlayCrossfade("FullBody, Override", "DiveFall", "Roll.playbackRate", 0.4f, 0.03f);
            diving = true;
        }

        private void Dive()
        {
            // k runs from 0 at appear to 1 at meet. Height follows 1 − k², so the fall speeds up,
            // and at k = 0.5 three quarters of the height remains.
            float k = Mathf.Clamp01((fixedAge - combo["appear"]) / Mathf.Max(0.05f, combo["meet"] - combo["appear"]));
            Track(land + Vector3.up * (combo["diveHeight"] * (1f - k * k)), 200f);
        }

        private void Land()
        {
            // Diving must stop before Hold, or the next FixedUpdate would call Dive again.
            diving = false;
            Hold();
            PlayCrossfade("FullBody, Override", "DiveLand", "Roll.playbackRate", 0.35f, 0.03f);
            ClearOrb();
            Cut(target + Vector3.up, combo["cutRadius"], combo["diveDamage"]);
            Seal(target, combo["orbitRadius"]);
            Flash(target + Vector3.up * combo["halfHeight"], 2f);
            Util.PlaySound(MinatoSounds.senkoCut, gameObject);
        }

        private void CutFrom(int k)
        {
            Vector3 spot = kunaiSpots[k % kunaiSpots.Length];
            Vector3 axis = target + Vector3.up * combo["halfHeight"];
            FlashTo(spot, target - spot, true);
            // Flattened so the slash stays level whatever the height of the kunai spot.
            Vector3 face = target - spot;
            face.y = 0f;
            Slash(axis, face, 2.4f);
            Cut(axis, combo["cutRadius"], combo["cutDamage"]);
        }

        private void Burst()
        {
            if (isAuthority)
            {
                DamageTypeCombo damageType = DamageTypeCombo.GenericSpecial;
                damageType.damageType |= DamageType.Stun1s;
                BlastAttack attack = FinalBlast(damageType);
                attack.baseForce = 1500f;
                attack.bonusForce = Vector3.up * 2500f;
                MinatoDamage.Mark(attack);
                attack.Fire();
            }
            Flash(target + Vector3.up * combo["halfHeight"], combo.radius * 0.45f);
            Seal(target, combo.radius * 0.8f);
        }
    }
}
