using KizunaMod;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Lightning Cage, Minato's part:
    //   ring     he throws the ring of kunai around the target
    //   fence    he flashes in at the first kunai
    //   cuts     he flashes from kunai to kunai, cutting across between them
    //   kirin    he flashes back out past the ring
    //   strike   the closing blast, a flash at every kunai and a seal over the ring
    public class LightningCageMinato : MinatoKizunaPart
    {
        const float throwRelease = 0.15f;   // the kunai land with the throw-animation release

        bool thrown;
        int count;                      // kunai in the ring — combo["kunaiCount"]
        int cutCount;                   // cuts between kunai — combo["cutCount"]
        int at;                         // kunai he last arrived at
        int nextCut;                    // next cut to make
        bool inCage;                    // true once he has flashed into the ring

        Vector3 Kunai(int i)
        {
            return KizunaCombos.CageKunai(combo, target, forward, i);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            // At least one kunai, so the ring and the first corner always exist.
            count = Mathf.Max(1, Mathf.RoundToInt(combo["kunaiCount"]));
            // This is not clamped, so a cutCount of zero or below makes no cuts.
            cutCount = Mathf.RoundToInt(combo["cutCount"]);
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"], 0f), forward,
                    wind: false, flash: true);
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
            // He enters the ring 0.1 s after fence, once, and cuts wait on this.
            if (!inCage && fixedAge >= combo["fence"] + 0.1f) IntoCage();
            // Once in the ring he cuts from kunai to kunai, one per interval.
            while (inCage && nextCut < cutCount &&
                   fixedAge >= combo["cuts"] + nextCut * combo["cutInterval"]) CutAcross(nextCut++);
            if (Passed("kirin"))
                FlashTo(Frame(combo["minatoSide"] * 3.5f, -combo["ringRadius"] - 2.5f, 0f), forward,
                        wind: false, flash: true);
            if (Passed("strike")) Strike();
        }

        void IntoCage()
        {
            // He flashes in just outside the first kunai, facing the target.
            inCage = true;
            at = 0;
            Vector3 corner = Kunai(at);
            Vector3 behind = Kizuna.Level(corner - target, forward);
            // He lands 0.8 units outside the first kunai, facing the target.
            FlashTo(corner + behind * 0.8f, -behind, wind: false, flash: true);
        }

        void CutAcross(int k)
        {
            // Each cut starts at the kunai he last reached, because at is advanced at the end.
            int end = KizunaCombos.CageCutEnd(combo, k);
            Vector3 from = Kunai(at);           // where the cut starts
            Vector3 to = Kunai(end);            // where it ends
            Vector3 behind = Kizuna.Level(to - target, forward);

            // He lands just outside the end kunai, facing along the cut.
            FlashTo(to + behind * 0.8f, to - from, wind: true, flash: true);
            // His slashes alternate between two animations.
            PlayCrossfade("FullBody, Override", k % 2 == 0 ? "SenkoCut" : "HiraishinStrike",
                          "Roll.playbackRate", Mathf.Max(combo["cutInterval"] * 1.6f, 0.3f), 0.02f);

            // The slash, the streak and the cut fall at the cut's midpoint.
            Vector3 midpoint = (from + to) * 0.5f + Vector3.up;
            Slash(midpoint, to - from, 2.5f);
            FlashStreak.Create(from + Vector3.up, to + Vector3.up, 0.35f, 0.4f, true);
            Cut(midpoint, combo["cutReach"], combo["cutDamage"]);
            at = end;
        }

        void Strike()
        {
            if (isAuthority)
            {
                BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
                blast.baseForce = 800f;
                MinatoDamage.Mark(blast);
                blast.Fire();
            }
            // A flash at every kunai, then the seal over the whole ring.
            for (int i = 0; i < count; i++)
                Flash(Kunai(i) + Vector3.up * 0.5f, 1.4f);
            Seal(target, combo["ringRadius"]);
        }
    }
}
