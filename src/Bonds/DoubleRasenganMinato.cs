using System;
using KizunaMod;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Double Rasengan, Minato's part:
    //   throw    he throws a kunai to each side of the target
    //   form     he forms the sphere
    //   vanish   he vanishes
    //   appear   he reappears at the near kunai and charges toward the clash point
    //   clash    the sphere grows at the target
    //   burst    it bursts in a stunning blast
    public class DoubleRasenganMinato : MinatoKizunaPart
    {
        const float throwRelease = 0.15f;   // kunai land just behind the throw-animation release
        const float launchForce = 3000f;    // upward push on what the blast hits

        bool thrown;
        bool charging;
        Vector3 clashPoint;
        float chargeSpeed;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // He stands minatoBack further back than the usual standing distance.
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"] - combo["minatoBack"], 0f), forward,
                    wind: false, flash: true);
            // The clash point is fixed in the frame at entry, on the clashSide offset.
            clashPoint = Frame(combo["clashSide"], 0f, 0f);
            // The speed covers the kunai-to-clash distance in the appear-to-clash window. For
            // example, kunaiSide 6, clashSide 1 and a window of 0.5 give 10 units/s. The 0.1 floor
            // guards against a zero or reversed window.
            chargeSpeed = (combo["kunaiSide"] - combo["clashSide"]) /
                          Mathf.Max(0.1f, combo["clash"] - combo["appear"]);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("throw")) PlayThrow(throwRelease);
            // The thrown flag makes the kunai plant once, throwRelease after the throw starts.
            if (!thrown && fixedAge >= combo["throw"] + throwRelease)
            {
                thrown = true;
                // The kunai land with the throw animation's release.
                Plant(Frame(combo["kunaiSide"], 0f, 0f), combo["kunaiFlight"]);
                // The far kunai flies 10% longer, so the two land one after the other.
                Plant(Frame(-combo["kunaiSide"], 0f, 0f), combo["kunaiFlight"] * 1.1f);
            }
            if (Passed("form"))
            {
                PlayCrossfade("FullBody, Override", "RasenganForm",
                              "Roll.playbackRate", combo["vanish"] - combo["form"], 0.05f);
                FormOrb(0.30f, 1.2f, dur: 0.6f);
            }
            if (Passed("vanish")) Vanish();
            if (Passed("appear")) AtKunai();
            if (Passed("clash")) Clash();
            if (Passed("burst")) Burst();

            // He only moves while charging at the clash point.
            if (charging && fixedAge < combo["clash"]) MoveToward(clashPoint, chargeSpeed);
            else Hold();
        }

        void AtKunai()
        {
            Show();
            FlashTo(Frame(combo["kunaiSide"] + 0.3f, 0f, 0f), -right,
                    wind: false, flash: false);
            PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            Util.PlaySound(MinatoSounds.rasenganDash, gameObject);
            charging = true;
        }

        void Clash()
        {
            charging = false;
            PlayCrossfade("FullBody, Override", "RasenganHit",
                          "Roll.playbackRate", (combo["burst"] - combo["clash"]) * 1.3f, 0.03f);
            // The growth runs over the clash-to-burst window.
            GrowOrb(2f, combo["burst"] - combo["clash"], dur: -1f);
            Seal(target, 4f);
            Flash(target + Vector3.up * 1.2f, 2.5f);
            Util.PlaySound(MinatoSounds.rasenganForm, gameObject);
        }

        void Burst()
        {
            // The orb is cleared before the blast, on every instance.
            ClearOrb();
            PlayCrossfade("FullBody, Override", "RasenganMiss",
                          "Roll.playbackRate", 0.8f, 0.06f);
            // Only the authority fires the blast. Stun1s is added to the GenericSpecial flags.
            if (isAuthority)
            {
                var dtc = DamageTypeCombo.GenericSpecial;
                dtc.damageType |= DamageType.Stun1s;
                var blast = FinalBlast(dtc);
                blast.baseForce = 1800f;
                blast.bonusForce = Vector3.up * launchForce;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }
            if (MinatoAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(MinatoAssets.rasenganBlastEffect, new EffectData
                {
                    origin = target + Vector3.up,
                    scale = combo.radius * 0.7f
                }, false);
            Flash(target + Vector3.up, combo.radius * 0.45f);
            Seal(target, combo.radius * 0.8f);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave
            {
                amplitude = 5f,
                frequency = 25f,
                cycleOffset = 0f
            }, 0.6f, combo.radius * 4f, true);
        }
    }
}
