using KizunaMod;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Hiraishin Rasen Shuriken, Minato's part:
    //   kunai     he throws a kunai to each stop
    //   catch     a streak to the partner's shuriken, then he vanishes
    //   hops      he flashes in at each stop in turn, sealing and cutting there
    //   final     he flashes back beside the target
    //   explode   the closing blast
    public class HiraishinRasenShurikenMinato : MinatoKizunaPart
    {
        const float throwRelease = 0.15f;   // kunai leave just behind the throw-animation release
        const float stopCutDamage = 1.5f;
        const float stopCutRadius = 5f;

        bool thrown;
        int stops;                      // kunai stops — combo["stopCount"]
        int nextHop;                    // next stop to flash in on

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // At least one stop, even if stopCount rounds to zero or below.
            stops = Mathf.Max(1, Mathf.RoundToInt(combo["stopCount"]));
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"], 0f), forward,
                    wind: false, flash: true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();

            if (Passed("kunai")) PlayThrow(throwRelease);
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
            while (nextHop < stops &&
                   fixedAge >= combo["hops"] + nextHop * combo["hopInterval"]) Hop(nextHop++);
            if (Passed("final")) Final();
            if (Passed("explode")) Explode();
        }

        void Catch()
        {
            // A streak to the partner's shuriken, then he vanishes.
            Transform hand = Kizuna.Anchor(partner ? partner.gameObject : null, "RasenShuriken");
            // The fallback point is used when there is no partner or no "RasenShuriken" anchor on
            // it.
            Vector3 at = hand ? hand.position : Frame(0f, -combo["standDistance"] * 0.5f, 2f);
            FlashStreak.Create(characterBody.corePosition, at, 0.5f, 0.35f);
            Flash(at, 2.2f);
            Vanish();
        }

        void Hop(int k)
        {
            Vector3 prior = KizunaCombos.ShurikenStop(combo, target, forward, k);
            // This is the level direction from the target out to this stop.
            Vector3 away = Kizuna.Level(prior - target, forward);
            // The first hop brings him back into view.
            if (k == 0) Show();
            // He lands 1.4 units outside the stop, facing in toward it.
            FlashTo(prior + away * 1.4f, -away, wind: true, flash: (k > 0));
            Seal(prior, 2.5f);
            // Each stop gets a slash and a cut as he arrives.
            Slash(prior + Vector3.up, Vector3.Cross(Vector3.up, away), 2f);
            Cut(prior + Vector3.up, stopCutRadius, stopCutDamage);
        }

        void Final()
        {
            FlashTo(Frame(0.4f, -2.8f, 0f), forward,
                    wind: false, flash: true);
            PlayCrossfade("FullBody, Override", "RasenganHit",
                          "Roll.playbackRate", 0.9f, 0.05f);
            Seal(target, combo.radius * combo["sphereShare"]);
        }

        void Explode()
        {
            if (isAuthority)
            {
                // Only the authority fires the blast, with no stun added.
                BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
                blast.baseForce = 1500f;
                blast.bonusForce = Vector3.up * 900f;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }
            Flash(target + Vector3.up * stopCutDamage, 4f);
            PlayCrossfade("FullBody, Override", "HiraishinLand", "Roll.playbackRate", 0.4f, 0.08f);
        }
    }
}
