using KizunaMod;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Hiraishin Crystal Rasengan, Minato's part:
    //   form     he forms the sphere
    //   climb    at each tower arm he flashes up just outside its tip, hanging
    //            in the air, plants a kunai by the target and cuts there
    //   top      he flashes to the top of the tower and the sphere grows
    //   dive     he drops from where he hangs onto the target
    //   impact   the sphere bursts in a stunning blast
    public class CrystalRasenganMinato : MinatoKizunaPart
    {
        const float outOfGlass = 1f;                // how far outside the arm's tip he hangs
        const float underMiddle = 1.4f;             // he hangs this far under the arm's tip
        const float launchForce = 3000f;            // upward push on what the blast hits

        Vector3 hangAt;
        bool hanging;
        bool diving;
        Vector3 diveFrom;
        int climbed;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // He starts by flashing to his standing spot beside the target, facing the look
            // direction.
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"], 0f), forward,
                    strike: false, ghost: true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("form"))
            {
                // The form animation is timed to span the window from form to climb.
                PlayCrossfade("FullBody, Override", "RasenganForm",
                              "Roll.playbackRate", combo["climb"] - combo["form"], 0.05f);
                FormOrb(0.30f, 1.4f, growTime: 0.5f);
                // The sphere is published under "Rasengan" only when the orb was actually made.
                if (orb) Kizuna.Publish(gameObject, "Rasengan", orb.transform);
            }

            int arms = KizunaCombos.TowerCount(combo);
            // A while loop so that one late tick still runs every arm whose time has passed, each
            // exactly once, in order.
            while (climbed < arms && fixedAge >= KizunaCombos.TowerClimb(combo, climbed))
                Climb(climbed++);

            if (Passed("top")) Top();
            if (Passed("dive")) Dive();
            if (Passed("impact")) Impact();

            // The dive drops him onto the target; otherwise he hangs where he
            // last flashed to, or stands still.
            if (diving && fixedAge < combo["impact"])
            {
                // g is the dive's progress from 0 to 1. The 0.05 floor keeps a zero or reversed
                // dive-to-impact window from dividing by zero. For example, with dive 2.0 and
                // impact 2.5, g is 0.5 at 2.25.
                float g = Mathf.Clamp01((fixedAge - combo["dive"]) /
                                        Mathf.Max(0.05f, combo["impact"] - combo["dive"]));
                // Height goes from diveFrom.y at g=0 to target.y at g=1. Using 1-g² makes the fall
                // start slow and speed up: at g=0.5 only a quarter of the drop is done.
                Track(new Vector3(target.x, Mathf.Lerp(target.y, diveFrom.y, 1f - g * g), target.z), 200f);
            }
            else if (hanging) Track(hangAt, 150f);
            else Hold();
        }

        void AirFlash(Vector3 feet, Vector3 face)
        {
            // Taken before the teleport, so the arrival flash sits at core height over the new
            // feet and not at the feet.
            Vector3 coreOffset = characterBody.corePosition - characterBody.footPosition;
            // The departure point for the flash and the streak, read before the body moves.
            Vector3 departure = characterBody.corePosition;
            Afterimage.Spawn(gameObject, goldRim, goldFill, 0.4f);
            Flash(departure, 1.2f);
            if (isAuthority)
            {
                // Only the authority moves the body, but hangAt and hanging below are set on every
                // instance.
                TeleportHelper.TeleportBody(characterBody, feet);
                if (characterMotor)
                {
                    // Clearing velocity and forcing the motor off the ground keeps him from
                    // carrying momentum or snapping to the floor while he hangs.
                    characterMotor.velocity = Vector3.zero;
                    characterMotor.Motor.ForceUnground(0.1f);
                }
            }
            hangAt = feet;
            hanging = true;
            facing = Kizuna.Level(face, forward);
            Face(facing);
            Flash(feet + coreOffset, 1.5f);
            FlashStreak.Create(departure, feet + coreOffset, 0.4f, 0.3f);
            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
        }

        void Climb(int i)
        {
            // He flashes up just outside the arm's tip, hanging in the air.
            Vector3 tip = KizunaCombos.TowerMirror(combo, target, forward, i);
            Vector3 outward = KizunaCombos.TowerOut(combo, forward, i);
            // Placed outOfGlass out from the tip and underMiddle below it, facing back in. A tip
            // at (0,10,5) with outward (0,0,1) gives (0,8.6,6).
            AirFlash(tip + outward * outOfGlass - Vector3.up * underMiddle, -outward);

            // A kunai lands beside the target and the cut falls there.
            PlayCrossfade("FullBody, Override", "HiraishinStrike", "Roll.playbackRate", 0.30f, 0.03f);
            // The kunai is grounded 1.2 units out from the target on this arm's side.
            Vector3 seat = Kizuna.Ground(target + outward * 1.2f, 3f, 6f);
            Plant(seat, 0.12f);
            Cut(target + Vector3.up, 5f, combo["climbDamage"]);
            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
        }

        void Top()
        {
            // At the top of the tower he faces the look again and the sphere grows.
            AirFlash(KizunaCombos.TowerTop(combo, target), forward);
            PlayCrossfade("FullBody, Override", "DiveStart",
                          "Roll.playbackRate", combo["dive"] - combo["top"], 0.05f);
            GrowOrb(2.4f, 0.22f, -1f);
            Seal(Kizuna.Ground(target, 3f, 6f), 3.5f);
            Util.PlaySound(MinatoSounds.rasenganForm, gameObject);
        }

        void Dive()
        {
            // Down from where he hangs onto the target.
            hanging = false;
            diving = true;
            // Only the height of this point is used: the dive lerps down from it while x and z
            // follow the target.
            diveFrom = characterBody.footPosition;
            PlayCrossfade("FullBody, Override", "DiveFall", "Roll.playbackRate", 0.4f, 0.03f);
            Util.PlaySound(MinatoSounds.rasenganDash, gameObject);
        }

        void Impact()
        {
            // With diving and hanging both false, FixedUpdate falls back to Hold after the impact.
            diving = false;
            PlayCrossfade("FullBody, Override", "DiveLand", "Roll.playbackRate", 0.4f, 0.03f);
            ClearOrb();

            // The blast is fired only by the authority, so it lands once. The effects below play
            // on every instance.
            if (isAuthority)
            {
                var dtc = DamageTypeCombo.GenericSpecial;
                // Stun1s is OR'd in, so the blast stuns and keeps the GenericSpecial flags.
                dtc.damageType |= DamageType.Stun1s;
                var blast = FinalBlast(dtc);
                blast.baseForce = 1800f;
                blast.bonusForce = Vector3.up * launchForce;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }

            // The effect is skipped when the asset failed to load.
            if (MinatoAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(MinatoAssets.rasenganBlastEffect, new EffectData
                {
                    origin = target + Vector3.up,
                    scale = combo.radius * 0.6f
                }, false);
            Flash(target + Vector3.up, combo.radius * 0.35f);
            Seal(target, combo.radius * 0.7f);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave
            {
                amplitude = 5f,
                frequency = 25f,
                cycleOffset = 0f
            }, 0.6f, combo.radius * 4f, true);
        }
    }
}
