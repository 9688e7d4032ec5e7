using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Components;
using R2API;
using RoR2;
using KizunaMod;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.Bonds
{
    /// <summary>
    /// Registers Minato's combo parts, checks, shared effects and partner signals, and keeps the
    /// once-per-mark claim table.
    /// </summary>
    internal static class MinatoKizuna
    {
        /// <summary>
        /// Server-side map from marked enemy to whether its own mark was already claimed; emptied
        /// at each stage start so dead bodies don't pile up.
        /// </summary>
        private static readonly Dictionary<CharacterBody, bool> ownFormulas = new Dictionary<CharacterBody, bool>();
        private const float lentMarkDuration = 8f;
        private const int finisherSeals = 3;
        private const int stakesSeals = 4;

        public static GameObject chargeEffect;

        public static void Init()
        {
            chargeEffect = CreateChargeEffect();
            Kizuna.RegisterCharacter("MinatoBody", FormController.Shown, chargeEffect);

            Kizuna.RegisterPart<DoubleRasenganMinato>("DoubleRasengan", "MinatoBody");
            Kizuna.RegisterPart<HiraishinRasenShurikenMinato>("HiraishinRasenShuriken", "MinatoBody");
            Kizuna.RegisterPart<LightningCageMinato>("LightningCage", "MinatoBody");
            Kizuna.RegisterPart<BlackKunaiMinato>("BlackKunai", "MinatoBody");
            Content.AddEntityState(typeof(DoubleRasenganMinato));
            Content.AddEntityState(typeof(HiraishinRasenShurikenMinato));
            Content.AddEntityState(typeof(LightningCageMinato));
            Content.AddEntityState(typeof(BlackKunaiMinato));

            Kizuna.RegisterPart<YinYangMinato>("YinYang", "MinatoBody");
            Kizuna.RegisterPart<OutOfTimeMinato>("OutOfTime", "MinatoBody");
            Content.AddEntityState(typeof(YinYangMinato));
            Content.AddEntityState(typeof(OutOfTimeMinato));

            // Also tests that the buff exists, since a missing buff def makes the check false
            // instead of throwing.
            Kizuna.RegisterCheck("Minato.Marked", body => MinatoBuffs.markBuff && body.HasBuff(MinatoBuffs.markBuff));
            Kizuna.RegisterCheck("Minato.FormulaClaim", Claim);
            Kizuna.RegisterPlaces("Minato.Kunai", StuckKunai);

            Kizuna.Share("Minato.Flash", MinatoAssets.flashEffect);
            Kizuna.Share("Minato.Seal", MinatoAssets.hiraishinSealEffect);

            // Partners' hits lend Time-Space marks to the enemy they struck.
            Kizuna.On("NarutoSage.KumiteHit", signal => LendMarks(signal, 1));
            Kizuna.On("SasukeShippuden.FinisherHit", signal => LendMarks(signal, finisherSeals));
            Kizuna.On("NarutoSixPaths.OrbStruck", signal => LendMarks(signal, 1));
            // Only an Amaterasu hit with a value of 1 or more lends the larger stake count.
            Kizuna.On("SasukeRinnegan.AmaterasuHit", signal => {
                if (signal.value >= 1f) LendMarks(signal, stakesSeals);
            });

            RoR2.Stage.onServerStageBegin += _ => ownFormulas.Clear();
        }

        /// <summary>Minato appeared at an enemy.</summary>
        public static void Arrived(CharacterBody minato, CharacterBody enemy, int seals)
        {
            if (NetworkServer.active && minato && enemy)
                Kizuna.Raise("Minato.Arrived", new Kizuna.Signal { source = minato, other = enemy, point = enemy.corePosition, value = seals });
        }

        private static GameObject CreateChargeEffect()
        {
            // Without the seal effect there is no charge effect; null is passed on to
            // RegisterCharacter.
            if (!MinatoAssets.hiraishinSealEffect) return null;

            var gobj = PrefabAPI.InstantiateClone(MinatoAssets.hiraishinSealEffect, "KizunaChargeMinato", false);
            var effect = gobj.GetComponent<EffectComponent>();
            effect.parentToReferencedTransform = true;
            effect.positionAtReferencedTransform = false;
            effect.applyScale = false;
            // Fixed scale, since applyScale is off and EffectData scale is ignored.
            gobj.transform.localScale = Vector3.one * 1.4f;

            var timer = gobj.GetComponent<DestroyOnTimer>();
            if (timer) timer.duration = 1.2f;

            Content.CreateAndAddEffectDef(gobj);
            return gobj;
        }

        /// <summary>
        /// Makes a victim claimable again when it has no mark now or has never been tracked; a
        /// still-marked tracked victim keeps its used flag.
        /// </summary>
        public static void OwnMark(CharacterBody victim)
        {
            if (!NetworkServer.active || !victim) return;
            if (!(MinatoBuffs.markBuff && victim.HasBuff(MinatoBuffs.markBuff)) || !ownFormulas.ContainsKey(victim))
                ownFormulas[victim] = false;
        }

        /// <summary>
        /// Succeeds once per tracked mark; losing the buff drops the entry, so the next OwnMark
        /// starts it fresh.
        /// </summary>
        private static bool Claim(CharacterBody victim)
        {
            if (!NetworkServer.active || !victim || !ownFormulas.TryGetValue(victim, out var used)) return false;
            if (!MinatoBuffs.markBuff || !victim.HasBuff(MinatoBuffs.markBuff)) { ownFormulas.Remove(victim); return false; }
            if (used) return false;
            ownFormulas[victim] = true;
            return true;
        }

        private static void LendMarks(Kizuna.Signal signal, int seals)
        {
            var victim = signal.other;
            if (!signal.source || !victim || !victim.healthComponent || !victim.healthComponent.alive || !MinatoBuffs.markBuff) return;
            // Marks are lent only if the hitting partner is paired with at least one Minato.
            if (Kizuna.Partners(signal.source, "MinatoBody").Count == 0) return;
            // Each seal is a separate timed stack of the mark buff, all lasting lentMarkDuration.
            for (int i = 0; i < seals; i++) victim.AddTimedBuff(MinatoBuffs.markBuff, lentMarkDuration);
        }

        private static List<Vector3> StuckKunai(CharacterBody minato)
        {
            var kunai = new List<Vector3>();
            if (!minato) return kunai;
            foreach (var k in HiraishinKunai.all)
                if (k && k.Owner == minato.gameObject && k.IsMark && !k.Flying) kunai.Add(k.transform.position);
            return kunai;
        }

        /// <summary>
        /// Living Naruto clones whose owner is one of Minato's partners.
        /// </summary>
        public static IEnumerable<CharacterBody> PartnerClones(CharacterBody minato)
        {
            // Skips the scan of all bodies unless some Minato–Naruto pair exists.
            if (!minato || !Kizuna.AnyPair("MinatoBody", "NarutoShippudenBody")) yield break;
            foreach (var body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive) continue;
                if (!Kizuna.Check("NarutoShippuden.Clone", body)) continue;
                var owner = body.master && body.master.minionOwnership ? body.master.minionOwnership.ownerMaster : null;
                if (owner && Kizuna.ArePartners(minato, owner.GetBody())) yield return body;
            }
        }

        public static void ArrivedBy(CharacterBody minato, CharacterBody body)
        {
            if (NetworkServer.active && minato && body && Kizuna.Check("NarutoShippuden.Clone", body))
                Kizuna.Raise("Minato.AtClone", new Kizuna.Signal { source = minato, other = body, point = body.corePosition });
        }
    }
}
