using System;
using KizunaMod;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Flash Cleaver, Minato's part:
    //   kunai    he throws a kunai to the mark point
    //   marked   the mark lights up with a seal
    //   hops     he flashes from hop to hop, cutting across the target on each
    //   toss     he flashes to where the last hop ends, facing the target, and throws
    //   slam     he flashes in close just before it, then a stunning blast and
    //            six slashes around the target
    public class FlashCleaverMinato : MinatoKizunaPart
    {
        const float throwLead = 0.08f;     // the kunai flies this long after the throw starts
        const float lastBefore = 0.15f;    // he flashes in close this long before the slam
        const float launchForce = 1800f;

        GameObject markKunai;       // the kunai planted at the mark point
        bool thrown;
        int hopped;                 // hops done
        int crossed;                // hops whose cut has landed
        bool closing;               // flashed in close to start the fall

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            FlashTo(Frame(combo["minatoSide"], -combo["standDistance"], 0f), forward,
                    strike: false, ghost: true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            // He holds every tick. All of his moves in this part are flashes, not motor movement.
            Hold();

            if (Passed("kunai")) PlayThrow(throwLead);
            if (!thrown && fixedAge >= combo["kunai"] + throwLead)
            {
                thrown = true;
                // The flight time ends exactly at "marked". For example, kunai 0.5 and marked 1.0
                // give 0.5 - 0.08 = 0.42 s.
                markKunai = Plant(KizunaCombos.FlashMarkPoint(combo, target, forward),
                                  combo["marked"] - combo["kunai"] - throwLead);
            }
            if (Passed("marked")) Marked();

            // The hops, each one's cut landing half a hop's travel after it.
            int n = KizunaCombos.FlashHopCount(combo);
            while (hopped < n && fixedAge >= KizunaCombos.FlashHopTime(combo, hopped)) Hop(hopped++);
            // Cuts lag their hop by half of hopTravel: a hop at 2.0 with hopTravel 0.3 cuts at
            // 2.15. Separate counters let one late tick fire every due hop and every due cut.
            while (crossed < n && fixedAge >= KizunaCombos.FlashHopTime(combo, crossed) +
                                              combo["hopTravel"] * 0.5f) Cross(crossed++);
            if (Passed("toss")) Toss();
            // The closing flag fires this once, lastBefore (0.15 s) ahead of the slam.
            if (!closing && fixedAge >= combo["slam"] - lastBefore) Close();
            if (Passed("slam")) Last();
        }

        void Marked()
        {
            Vector3 spot = KizunaCombos.FlashMarkPoint(combo, target, forward);
            Flash(spot, 1.2f);
            if (MinatoAssets.hiraishinSealEffect)
                EffectManager.SpawnEffect(MinatoAssets.hiraishinSealEffect, new EffectData
                {
                    origin = spot,
                    rotation = Quaternion.LookRotation(Vector3.up),
                    scale = 1.4f
                }, false);
            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
        }

        void Hop(int k)
        {
            // The mark kunai goes with the first hop.
            if (markKunai) UnityEngine.Object.Destroy(markKunai);
            markKunai = null;
            Vector3 enter, from;
            KizunaCombos.FlashHop(combo, target, forward, k, out enter, out from);
            // The flash marks where this hop starts: the mark point for the first, otherwise the
            // previous hop's end.
            Flash(k == 0 ? KizunaCombos.FlashMarkPoint(combo, target, forward) : Previous(k), 1.1f);
            // He lands just behind the hop's start, facing along it.
            FlashTo(Kizuna.Ground(enter - (from - enter).normalized * 0.8f, 3f, 6f),
                    from - enter, strike: true, ghost: true);
            Flash(enter, 1.4f);
        }

        Vector3 Previous(int k)
        {
            Vector3 enter, from;
            // The point hop k starts from is hop k-1's end.
            KizunaCombos.FlashHop(combo, target, forward, k - 1, out enter, out from);
            return from;
        }

        void Cross(int k)
        {
            Vector3 enter, from;
            KizunaCombos.FlashHop(combo, target, forward, k, out enter, out from);
            Slash(target + Vector3.up * 1.2f, from - enter, 2.2f);
            Cut(target + Vector3.up, combo["cutRadius"], combo["flashDamage"]);
        }

        void Toss()
        {
            // He flashes to where the last hop ends, facing the target.
            int last = KizunaCombos.FlashHopCount(combo) - 1;
            Vector3 enter, arrive;
            KizunaCombos.FlashHop(combo, target, forward, last, out enter, out arrive);
            // He is grounded at the last hop's end and turned toward the target.
            FlashTo(Kizuna.Ground(arrive, 3f, 6f), target - arrive,
                    strike: false, ghost: true);
            PlayThrow(0.1f);
            Flash(arrive, 1.2f);
        }

        void Close()
        {
            // Just before the slam he flashes in close.
            closing = true;
            FlashTo(Frame(-1.2f, -2.6f, 0f), forward,
                    strike: true, ghost: true);
        }

        void Last()
        {
            if (isAuthority)
            {
                var dtc = DamageTypeCombo.GenericSpecial;
                dtc.damageType |= DamageType.Stun1s;
                var blast = FinalBlast(dtc);
                blast.baseForce = 900f;
                blast.bonusForce = Vector3.up * launchForce;
                // The blast carries the long-stun mark as well as Stun1s.
                KizunaMarks.Mark(blast, KizunaMarks.longStun);
                MinatoDamage.Mark(blast);
                blast.Fire();
            }
            Seal(Kizuna.Ground(target, 3f, 6f), combo.radius * 0.7f);
            Flash(target + Vector3.up, combo.radius * 0.3f);
            // Six slashes 60° apart, starting at forward, cover the full circle.
            for (int i = 0; i < 6; i++)
                Slash(target + Vector3.up * 1.2f,
                      Quaternion.AngleAxis(60f * i, Vector3.up) * forward, 3f);
            Util.PlaySound(MinatoSounds.senkoCut, gameObject);
        }
    }
}
