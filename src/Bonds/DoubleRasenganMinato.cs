using System;
using KizunaMod;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Minato's half of the Double Rasengan bond: he throws two kunai, forms the Rasengan, vanishes,
    // reappears at a kunai and charges into the target. Its steps:
    //   throw    he throws a kunai to each side of the target
    //   form     he forms the sphere
    //   vanish   he vanishes
    //   appear   he reappears at the near kunai and charges toward the clash point
    //   clash    the sphere grows at the target
    //   burst    it bursts in a stunning blast
    public class DoubleRasenganMinato : MinatoKizunaPart
    {
        private const float throwRelease = 0.15f;   // kunai land just behind the throw-animation release
        private const float launchForce = 3000f;    // upward push on what the blast hits
        private bool thrown;
        private bool charging;
        private Vector3 clashPoint;
        private float chargeSpeed;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null)
            {
                return;
            }
            // He starts further back than his partner by minatoBack.
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"] - combo["minatoBack"]), forward, false);

            // He charges from the kunai to the clash point, arriving as the clash begins.
            clashPoint = Frame(combo["clashSide"]);
            // A signed side distance divided by the appear-to-clash time. The divisor has a floor
            // of 0.1 s, so an equal or reversed pair of times does not divide by zero.
            chargeSpeed = (combo["kunaiSide"] - combo["clashSide"]) / Mathf.Max(0.1f, combo["clash"] - combo["appear"]);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null)
            {
                return;
            }

            if (Passed("throw"))
            {
                PlayThrow(throwRelease);
            }
            // The flag makes the plant happen once, throwRelease after the throw mark.
            if (!thrown && fixedAge >= combo["throw"] + throwRelease)
            {
                thrown = true;
                // The kunai land with the throw animation's release.
                Plant(Frame(combo["kunaiSide"]), combo["kunaiFlight"]);
                // The second kunai lands a little after the first, on the other side.
                Plant(Frame(-combo["kunaiSide"]), combo["kunaiFlight"] * 1.1f);
            }

            if (Passed("form"))
            {
                PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", combo["vanish"] - combo["form"], 0.05f);
                FormOrb(0.3f, 1.2f, 0.6f);
            }
            if (Passed("vanish"))
            {
                Vanish();
            }
            if (Passed("appear"))
            {
                AtKunai();
            }
            if (Passed("clash"))
            {
                Clash();
            }
            if (Passed("burst"))
            {
                Burst();
            }

            // Charging stops on reaching the clash time, even if Clash has not run yet in this
            // tick.
            if (charging && fixedAge < combo["clash"])
            {
                MoveToward(clashPoint, chargeSpeed);
            }
            else
            {
                Hold();
            }
        }

        private void AtKunai()
        {
            // Show must come before the flash that reveals him at the kunai.
            Show();
            // He reappears at the kunai and starts charging.
            FlashTo(Frame(combo["kunaiSide"] + 0.3f), -right, false, false);
            PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            RoR2.Util.PlaySound(MinatoSounds.rasenganDash, gameObject);
            charging = true;
        }

        private void Clash()
        {
            charging = false;
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate",
                (combo["burst"] - combo["clash"]) * 1.3f, 0.03f);
            // The orb grows to double size over the clash-to-burst window.
            GrowOrb(2f, combo["burst"] - combo["clash"], -1f);
            Seal(target, 4f);
            Flash(target + Vector3.up * 1.2f, 2.5f);
            RoR2.Util.PlaySound(MinatoSounds.rasenganForm, gameObject);
        }

        private void Burst()
        {
            // The orb is cleared before the blast, so it does not linger through the detonation.
            ClearOrb();
            PlayCrossfade("FullBody, Override", "RasenganMiss", "Roll.playbackRate", 0.8f, 0.06f);

            if (isAuthority)
            {
                // An ordinary special detonation that also stuns. The blast force and the launch both
                // come from this one blast, so the vertical push and the hit are together.
                DamageTypeCombo type = DamageTypeCombo.GenericSpecial;
                // The flag is ORed in, so the generic special flags stay set.
                type.damageType |= DamageType.Stun1s;
                BlastAttack blast = FinalBlast(type);
                blast.baseForce = 1800f;
                // bonusForce adds a fixed upward push on top of the 1800 radial force.
                blast.bonusForce = Vector3.up * launchForce;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }
            if (MinatoAssets.rasenganBlastEffect)
            {
                RoR2.EffectManager.SpawnEffect(MinatoAssets.rasenganBlastEffect,
                    new RoR2.EffectData { origin = target + Vector3.up, scale = combo.radius * 0.7f}, false);
            }
            Flash(target + Vector3.up, combo.radius * 0.45f);
            Seal(target, combo.radius * 0.8f);
            RoR2.ShakeEmitter.CreateSimpleShakeEmitter(target,
                new Wave { amplitude = 5, frequency = 25, cycleOffset = 0 }, 0.6f, combo.radius * 4, true);
        }
    }
}
