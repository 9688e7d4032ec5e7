using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using KizunaMod;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    /// <summary>
    /// Rings the target with planted kunai, flashes into the ring, cuts from kunai to kunai, then
    /// strikes from outside it.
    /// </summary>
    // Its steps:
    //   ring     he throws the ring of kunai around the target
    //   fence    he flashes in at the first kunai
    //   cuts     he flashes from kunai to kunai, cutting across between them
    //   kirin    he flashes back out past the ring
    //   strike   the closing blast, a flash at every kunai and a seal over the ring
    public class LightningCageMinato : MinatoKizunaPart
    {
        private const float throwRelease = 0.15f;   // the kunai land with the throw-animation release

        private bool thrown;
        private int count;                      // kunai in the ring — combo["kunaiCount"]
        private int cutCount;                   // cuts between kunai — combo["cutCount"]
        private int at;                         // kunai he last arrived at
        private int nextCut;                    // next cut to make
        private bool inCage;                    // true once he has flashed into the ring

        private Vector3 Kunai(int i) { return KizunaCombos.CageKunai(combo, target, forward, i); }

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // At least one kunai, so Kunai(0) always exists for IntoCage and for the cut ends.
            count = Mathf.Max(1, Mathf.RoundToInt(combo["kunaiCount"]));
            // cutCount is not clamped; at zero or below no cuts happen.
            cutCount = Mathf.RoundToInt(combo["cutCount"]);
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"]), forward, strike: false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            Hold();

            if (Passed("ring")) PlayThrow(throwRelease);
            if (!thrown && fixedAge >= combo["ring"] + throwRelease)
            {
                thrown = true;
                for (int i = 0; i < count; i++)
                    Plant(Kunai(i), combo["kunaiFlight"] + 0.03f * i);
            }
            // Entry waits until 0.1 after the "fence" mark, and cuts only start once in the cage
            // because each cut begins at the current kunai index.
            if (!inCage && fixedAge >= combo["fence"] + 0.1f) IntoCage();
            // Catches up on every cut that is due this frame, keeping the from/to chain in order.
            while (inCage && nextCut < cutCount && fixedAge >= combo["cuts"] + nextCut * combo["cutInterval"])
                CutAcross(nextCut++);
            if (Passed("kirin"))
                FlashTo(Frame(combo["minatoSide"] * 3.5f, -combo["ringRadius"] - 2.5f, 0f), forward, strike: false);
            if (Passed("strike")) Strike();
        }

        private void IntoCage()
        {
            inCage = true;
            at = 0;
            Vector3 enter = Kunai(at);
            // He lands 0.8 units outside the first kunai, facing the target.
            Vector3 side = Kizuna.Level(enter - target, forward);
            FlashTo(enter + side * 0.8f, -side);
        }

        private void CutAcross(int k)
        {
            // Each cut starts at the kunai he last reached, because at is advanced at the end.
            int to = KizunaCombos.CageCutEnd(combo, k);
            Vector3 from = Kunai(at), end = Kunai(to);
            Vector3 outward = Kizuna.Level(end - target, forward);
            // He lands just outside the end kunai, facing along the cut.
            FlashTo(end + outward * 0.8f, end - from, strike: true);
            // His slashes alternate between two animations.
            // The blend time follows the cut spacing but never drops below 0.3; for example an
            // interval of 0.25 gives 0.4.
            PlayCrossfade("FullBody, Override", k % 2 == 0 ? "SenkoCut" : "HiraishinStrike", "Roll.playbackRate", Mathf.Max(combo["cutInterval"] * 1.6f, 0.3f), 0.02f);

            // The slash, the streak and the cut fall at the cut's midpoint.
            Vector3 mid = (from + end) * 0.5f + Vector3.up;
            Slash(mid, end - from, 2.5f);
            FlashStreak.Create(from + Vector3.up, end + Vector3.up, 0.35f, 0.4f, true);
            Cut(mid, combo["cutReach"], combo["cutDamage"]);
            // The cut's end becomes the start of the next cut.
            at = to;
        }

        private void Strike()
        {
            if (isAuthority)
            {
                var blast = FinalBlast(DamageTypeCombo.GenericSpecial);
                blast.baseForce = 800f;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }
            // A flash at every kunai, then the seal over the whole ring.
            for (int i = 0; i < count; i++) Flash(Kunai(i) + Vector3.up * 0.5f, 1.4f);
            Seal(target, combo["ringRadius"]);
        }
    }
}
