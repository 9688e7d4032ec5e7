/*
 * Connects the Minato survivor to the KizunaMod partner system. Init registers Minato's combo
 * parts as entity states, the checks, kunai places and seal count that partners can query, the
 * shared flash and seal effects, and handlers for partner signals. Those handlers either lend
 * timed mark stacks to the victim a partner hit, or give nearby Minato partners a barrier and a
 * hidden cloak buff. A per-victim dictionary, emptied at every server stage start, records whether
 * a marked victim's claim has been used. The remaining public helpers list partner mirror points
 * and partner clone bodies, and raise Minato's arrival signals.
 */
using System.Collections.Generic;
using KizunaMod;
using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.Bonds
{
    internal static class MinatoKizuna
    {
        /// <summary>
        /// Lifetime in seconds of each mark stack that LendMarks puts on a victim for a partner.
        /// </summary>
        private const float lentMarkDuration = 8f;

        public static GameObject chargeEffect;
        /// <summary>
        /// Largest allowed distance between the barrage source and a Minato. It is compared
        /// squared, so 40 becomes 1600.
        /// </summary>
        private const float cloakRange = 40f;
        private const float cloakDuration = 8f;
        /// <summary>
        /// Share of full combined health given as barrier. A Minato with 500 combined health gets
        /// 100.
        /// </summary>
        private const float cloakBarrier = 0.2f;
        public static BuffDef cloakBuff;

        /// <summary>
        /// Stacks lent by a Sasuke finisher hit, and by an Amaterasu hit whose value is at least 1.
        /// </summary>
        private const int finisherSeals = 3;
        private const int stakesSeals = 4;

        public static void Init()
        {
            // Created before RegisterCharacter because that call takes it. It is null when the
            // seal effect asset is missing.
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

            Kizuna.RegisterPart<CrystalRasenganMinato>("CrystalRasengan", "MinatoBody");
            Content.AddEntityState(typeof(CrystalRasenganMinato));

            Kizuna.RegisterPart<FlashCleaverMinato>("FlashCleaver", "MinatoBody");
            Content.AddEntityState(typeof(FlashCleaverMinato));

            // Returns false when the mark buff was never loaded, so HasBuff is not called with a
            // missing buff.
            Kizuna.RegisterCheck("Minato.Marked", body => MinatoBuffs.markBuff && body.HasBuff(MinatoBuffs.markBuff));
            Kizuna.RegisterCheck("Minato.FormulaClaim", Claim);
            Kizuna.RegisterPlaces("Minato.Kunai", StuckKunai);

            Kizuna.Share("Minato.Flash", MinatoAssets.flashEffect);
            Kizuna.Share("Minato.Seal", MinatoAssets.hiraishinSealEffect);

            // Kumite hits and orb strikes lend one stack without a thread. The finisher and strong
            // Amaterasu hits lend more stacks and do call Thread.
            Kizuna.On("NarutoSage.KumiteHit", signal => LendMarks(signal, 1, false));
            Kizuna.On("NarutoSixPaths.OrbStruck", signal => LendMarks(signal, 1, false));
            Kizuna.On("SasukeShippuden.FinisherHit", signal => LendMarks(signal, finisherSeals, true));
            Kizuna.On("SasukeRinnegan.AmaterasuHit", signal =>
            {
                // An Amaterasu signal with a value below 1 lends nothing.
                if (signal.value >= 1f)
                {
                    LendMarks(signal, stakesSeals, true);
                }
            });
            Kizuna.On("NarutoSixPaths.Barrage", OnSixPathsBarrage);

            cloakBuff = Content.CreateAndAddBuff("MinatoKuramaCloak", null, new Color(1f, 0.6f, 0.15f), false, false);
            cloakBuff.isHidden = true;
            Kizuna.ShowWhile(cloakBuff, Kizuna.KuramaCloak);

            // Empties the claim records when each server stage begins, so bodies from the previous
            // stage are not kept.
            Stage.onServerStageBegin += stage => ownFormulas.Clear();
            // Reports zero seals when the mark buff was never loaded.
            Kizuna.RegisterCount("Minato.Seals", body => MinatoBuffs.markBuff ? body.GetBuffCount(MinatoBuffs.markBuff) : 0);
            MinatoGift.Init();
        }

        /// <summary>
        /// This is a lazy iterator, so no check runs until a caller enumerates it. It yields
        /// nothing for a null Minato or when no Minato–Haku pair exists. Otherwise it yields every
        /// "Haku.Mirrors" place of every Haku partner.
        /// </summary>
        public static IEnumerable<Vector3> PartnerMirrors(CharacterBody minato)
        {
            if (!minato)
            {
                yield break;
            }
            if (!Kizuna.AnyPair("MinatoBody", "HakuBody"))
            {
                yield break;
            }
            foreach (var haku in Kizuna.Partners(minato, "HakuBody"))
            {
                foreach (var point in Kizuna.Places("Haku.Mirrors", haku))
                {
                    yield return point;
                }
            }
        }

        /// <summary>
        /// For a barrage, each Minato partner within cloakRange of the source gets a barrier, a
        /// refreshed cloak buff and a thread back to the source.
        /// </summary>
        private static void OnSixPathsBarrage(Kizuna.Signal signal)
        {
            if (!signal.source)
            {
                return;
            }
            foreach (var minato in Kizuna.Partners(signal.source, "MinatoBody"))
            {
                if ((minato.corePosition - signal.source.corePosition).sqrMagnitude > cloakRange * cloakRange)
                {
                    continue;
                }
                // Partners without a health component get no barrier, buff or thread.
                if (!minato.healthComponent)
                {
                    continue;
                }
                minato.healthComponent.AddBarrier(minato.healthComponent.fullCombinedHealth * cloakBarrier);
                // Timed cloak stacks are cleared first, so the cloak restarts at 8 seconds rather
                // than adding a parallel stack.
                minato.ClearTimedBuffs(cloakBuff);
                minato.AddTimedBuff(cloakBuff, cloakDuration);
                Kizuna.Thread(signal.source, minato);
            }
        }

        /// <summary>
        /// Server only. Raises "Minato.Arrived" at the enemy's core, with the seal count passed as
        /// the signal's float value.
        /// </summary>
        public static void Arrived(CharacterBody minato, CharacterBody enemy, int seals)
        {
            if (!NetworkServer.active || !minato || !enemy)
            {
                return;
            }
            Kizuna.Raise("Minato.Arrived", new Kizuna.Signal { source = minato, other = enemy, point = enemy.corePosition, value = seals });
        }

        /// <summary>
        /// Builds the charge effect from the Hiraishin seal effect. The effect follows the
        /// referenced transform, keeps a fixed 1.4 scale because EffectData scale is ignored, and
        /// is registered as an effect def.
        /// </summary>
        private static GameObject CreateChargeEffect()
        {
            if (!MinatoAssets.hiraishinSealEffect)
            {
                return null;
            }

            // The false argument keeps PrefabAPI from registering the clone for networking.
            GameObject effect = PrefabAPI.InstantiateClone(MinatoAssets.hiraishinSealEffect, "KizunaChargeMinato", false);
            EffectComponent component = effect.GetComponent<EffectComponent>();
            component.parentToReferencedTransform = true;
            component.positionAtReferencedTransform = false;
            component.applyScale = false;
            effect.transform.localScale = Vector3.one * 1.4f;

            DestroyOnTimer timer = effect.GetComponent<DestroyOnTimer>();
            // The lifetime is shortened to 1.2 seconds only when the cloned prefab has a
            // DestroyOnTimer.
            if (timer)
            {
                timer.duration = 1.2f;
            }

            Content.CreateAndAddEffectDef(effect);
            return effect;
        }

        /// <summary>
        /// Maps a victim to whether its claim has already been used. OwnMark adds entries as false,
        /// and Claim sets them to true or removes them.
        /// </summary>
        private static readonly Dictionary<CharacterBody, bool> ownFormulas = new Dictionary<CharacterBody, bool>();

        /// <summary>
        /// Server only. Resets the entry to false when the victim has no mark or has no entry yet.
        /// A marked victim that already has an entry keeps its value, so a used claim stays used.
        /// </summary>
        public static void OwnMark(CharacterBody victim)
        {
            if (!NetworkServer.active || !victim)
            {
                return;
            }
            if (!(MinatoBuffs.markBuff && victim.HasBuff(MinatoBuffs.markBuff)) || !ownFormulas.ContainsKey(victim))
            {
                ownFormulas[victim] = false;
            }
        }

        /// <summary>
        /// Returns true only for a victim that has an entry, still carries the mark, and has not
        /// been claimed. Example: OwnMark on a marked victim, then Claim returns true, and a second
        /// Claim returns false. After the mark expires, the next Claim removes the entry.
        /// </summary>
        private static bool Claim(CharacterBody victim)
        {
            if (!NetworkServer.active || !victim || !ownFormulas.TryGetValue(victim, out var owned))
            {
                return false;
            }
            if (!MinatoBuffs.markBuff || !victim.HasBuff(MinatoBuffs.markBuff))
            {
                ownFormulas.Remove(victim);
                return false;
            }
            if (owned)
            {
                return false;
            }
            ownFormulas[victim] = true;
            return true;
        }

        /// <summary>
        /// Lends marks only when the source has at least one Minato partner and the victim is
        /// alive.
        /// </summary>
        private static void LendMarks(Kizuna.Signal signal, int seals, bool thread)
        {
            CharacterBody victim = signal.other;
            if (!signal.source || !victim || !victim.healthComponent ||
                !victim.healthComponent.alive || !MinatoBuffs.markBuff)
            {
                return;
            }
            List<CharacterBody> minatos = Kizuna.Partners(signal.source, "MinatoBody");
            if (minatos.Count == 0)
            {
                return;
            }
            // Each pass adds its own timed stack. With seals = 3 there are three stacks, each
            // lasting 8 seconds.
            for (int seal = 0; seal < seals; seal++)
            {
                victim.AddTimedBuff(MinatoBuffs.markBuff, lentMarkDuration);
            }
            if (thread)
            {
                // Only the first partner in the list gets the thread, even when there are several.
                Kizuna.Thread(signal.source, minatos[0]);
            }
        }

        /// <summary>
        /// Gathers the positions of this Minato's kunai that are marks and have stopped flying.
        /// Returns an empty list for a null body.
        /// </summary>
        private static List<Vector3> StuckKunai(CharacterBody minato)
        {
            List<Vector3> points = new List<Vector3>();
            if (!minato)
            {
                return points;
            }
            foreach (HiraishinKunai kunai in HiraishinKunai.all)
            {
                if (kunai && kunai.Owner == minato.gameObject && kunai.IsMark && !kunai.Flying)
                {
                    points.Add(kunai.transform.position);
                }
            }
            return points;
        }

        /// <summary>
        /// Lazy. Scans every live body that passes the "NarutoShippuden.Clone" check and yields
        /// those whose minion owner's body is a partner of this Minato.
        /// </summary>
        public static IEnumerable<CharacterBody> PartnerClones(CharacterBody minato)
        {
            if (!minato)
            {
                yield break;
            }
            if (!Kizuna.AnyPair("MinatoBody", "NarutoShippudenBody"))
            {
                yield break;
            }
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive)
                {
                    continue;
                }
                if (!Kizuna.Check("NarutoShippuden.Clone", body))
                {
                    continue;
                }
                // Bodies without a master or a minion ownership have no owner and are skipped.
                CharacterMaster owner = body.master && body.master.minionOwnership ? body.master.minionOwnership.ownerMaster : null;
                if (owner && Kizuna.ArePartners(minato, owner.GetBody()))
                {
                    yield return body;
                }
            }
        }

        /// <summary>
        /// Server only. Raises "Minato.AtClone" only when the target body passes the clone check.
        /// </summary>
        public static void ArrivedBy(CharacterBody minato, CharacterBody body)
        {
            if (!NetworkServer.active || !minato || !body)
            {
                return;
            }
            if (!Kizuna.Check("NarutoShippuden.Clone", body))
            {
                return;
            }
            Kizuna.Raise("Minato.AtClone", new Kizuna.Signal { source = minato, other = body, point = body.corePosition });
        }
    }
}
