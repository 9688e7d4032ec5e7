using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using KizunaMod;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    /// <summary>
    /// One scripted combo part: a flash beside the target, a throw planting one kunai per stop, a
    /// vanish into the partner's catch point, then a seal and cut at each stop and a final blast.
    /// </summary>
    // Its steps:
    //   kunai     he throws a kunai to each stop
    //   catch     a streak to the partner's shuriken, then he vanishes
    //   hops      he flashes in at each stop in turn, sealing and cutting there
    //   final     he flashes back beside the target
    //   explode   the closing blast
    public class HiraishinRasenShurikenMinato : MinatoKizunaPart
    {
        private const float throwRelease = 0.15f;   // kunai leave just behind the throw-animation release
        private const float stopCutDamage = 1.5f;
        private const float stopCutRadius = 5f;

        private bool thrown;
        private int stops;                      // kunai stops — combo["stopCount"]
        private int nextHop;                    // next stop to flash in on

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // At least one stop, so a zero or negative "stopCount" still plants one kunai and
            // makes one hop.
            stops = Mathf.Max(1, Mathf.RoundToInt(combo["stopCount"]));
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"]), forward, strike: false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();

            if (Passed("kunai")) PlayThrow(throwRelease);
            // The kunai leave throwRelease after the "kunai" mark, matching the release passed to
            // PlayThrow; the flag keeps this to one volley.
            if (!thrown && fixedAge >= combo["kunai"] + throwRelease)
            {
                thrown = true;
                for (int i = 0; i < stops; i++)
                    Plant(KizunaCombos.ShurikenStop(combo, target, forward, i),
                          combo["kunaiFlight"] + 0.04f * i);
            }
            if (Passed("catch")) Catch();
            // Hop k fires at hops + k·hopInterval. The while loop catches up on several hops in
            // one late tick.
            while (nextHop < stops && fixedAge >= combo["hops"] + nextHop * combo["hopInterval"]) Hop(nextHop++);
            if (Passed("final")) Final();
            if (Passed("explode")) Explode();
        }

        private void Catch()
        {
            // A streak to the partner's shuriken, then he vanishes.
            Transform catchPoint = Kizuna.Anchor(partner ? partner.gameObject : null, "RasenShuriken");
            // With no partner or no "RasenShuriken" anchor, he goes halfway toward the stand spot
            // and two units up instead.
            Vector3 at = catchPoint ? catchPoint.position : Frame(0f, -combo["standDistance"] * 0.5f, 2f);
            FlashStreak.Create(characterBody.corePosition, at, 0.5f, 0.35f, false);
            Flash(at, 2.2f);
            Vanish();
        }

        private void Hop(int k)
        {
            Vector3 stop = KizunaCombos.ShurikenStop(combo, target, forward, k);
            // This is the level direction from the target out to this stop.
            Vector3 face = Kizuna.Level(stop - target, forward);
            // He is hidden since Catch, so the first hop shows him again, and only later hops
            // leave an afterimage behind.
            if (k == 0) Show();
            // He lands 1.4 units outside the stop, facing in toward it.
            FlashTo(stop + face * 1.4f, -face, strike: true, ghost: k > 0);
            // Each stop gets a slash and a cut as he arrives.
            Seal(stop, 2.5f);
            Slash(stop + Vector3.up, Vector3.Cross(Vector3.up, face), 2f);
            Cut(stop + Vector3.up, stopCutRadius, stopCutDamage);
        }

        private void Final()
        {
            FlashTo(Frame(0.4f, -2.8f, 0f), forward, strike: false);
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate", 0.9f, 0.05f);
            Seal(target, combo.radius * combo["sphereShare"]);
        }

        private void Explode()
        {
            if (isAuthority)
            {
                // Only the authority fires the blast, with no stun added.
                var blast = FinalBlast(DamageTypeCombo.GenericSpecial);
                blast.baseForce = 1500f;
                blast.bonusForce = Vector3.up * 900f;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }

            Flash(target + Vector3.up * 1.5f, 4f);
            PlayCrossfade("FullBody, Override", "HiraishinLand", "Roll.playbackRate", 0.4f, 0.08f);
        }
    }
}
