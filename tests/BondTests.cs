/*
 * Checks the bonds Minato forms with partner survivors through Kizuna. It covers joint attacks
 * started by StartBond and the facts partners can query with Check, Count and Places. It also
 * covers signals raised by partners, which lend marks, thread lines and a barrier. Each test
 * builds a Game.Duel between Minato and an enemy, spawns partner bodies beside him, and reads the
 * game log, buffs and health.
 */
using System.Linq;
using KizunaMod;
using MinatoMod.Forms;
using MinatoMod.Survivors.Minato;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class BondTests
    {
        [Fact]
        public void EveryBondPartRunsToItsFinalBlastBesideAPartner()
        {
            // Each pair is a bond part and the expected final blast as a multiple of Minato's
            // damage: the log must show that number times twelve, so 14 gives "168.0" and 15 gives
            // "180.0".
            var parts = new[] { ("DoubleRasengan", 14), ("HiraishinRasenShuriken", 15), ("LightningCage", 14), ("BlackKunai", 14),
                ("YinYang", 14), ("OutOfTime", 14), ("CrystalRasengan", 15), ("FlashCleaver", 14) };
            foreach (var (part, damage) in parts)
            {
                var (h, minato, enemy) = Game.Duel(8f);
                // Some parts' cuts alone would kill a 100-health enemy before the blast.
                enemy.healthComponent.AddBarrier(100f);
                h.Spawn("NarutoBody", new Vector3(3f, 0f, 0f), TeamIndex.Player);
                // The second argument to Assert.True is the part name, so a failure shows which
                // bond failed.
                Assert.True(Kizuna.StartBond(part, minato, "NarutoBody"), part);
                Assert.True(Game.Logged("effect: KizunaChargeMinato"), part);
                // The bond's charge, its cuts and its final blast must all finish within 3.3 s.
                h.Wait(3.3f);
                Assert.True(Game.Logged($"damage: MinatoBody -> LemurianBody {damage * 12f:0.0}"), part);
                // Each bond runs in a body state named after the part with "Minato" appended, such
                // as DoubleRasenganMinato, and must return to MinatoMain when it ends.
                Assert.True(Game.Logged($"state MinatoBody.Body: {part}Minato -> MinatoMain"), part);
            }
        }

        [Fact]
        public void TheBondSeesWhetherHisFormIsShown()
        {
            var (h, minato, enemy) = Game.Duel(8f);
            h.Spawn("NarutoBody", new Vector3(3f, 0f, 0f), TeamIndex.Player);
            // A full gauge and the form key put him in the form before the bond starts, so the
            // bond line must read "(form shown)".
            FormGauge.Add(minato, 100f);
            Input.Press(Game.FormKey);
            h.Wait(1f);
            Kizuna.StartBond("DoubleRasengan", minato, "NarutoBody");
            Assert.True(Game.Logged("kizuna bond: DoubleRasengan by MinatoBody (form shown) with NarutoBody"));
        }

        [Fact]
        public void PartnersCanAskForHisMarksSealsFormulaAndStuckKunai()
        {
            var (h, minato, enemy) = Game.Duel();
            Assert.False(Kizuna.Check("Minato.Marked", enemy));
            Assert.False(Kizuna.Check("Minato.FormulaClaim", enemy));
            h.Press("primary");
            h.Wait(0.5f);
            Assert.True(Kizuna.Check("Minato.Marked", enemy));
            // A single primary hit must leave exactly one seal.
            Assert.Equal(1, Kizuna.Count("Minato.Seals", enemy));
            Assert.True(Kizuna.Check("Minato.FormulaClaim", enemy));
            // The formula claim is answered true only once; the second query on the same hit gives
            // false.
            Assert.False(Kizuna.Check("Minato.FormulaClaim", enemy));
            h.aimPoint = new Vector3(-20f, 0f, 4f);
            h.Press("utility");
            // Steps until the kunai projectile is logged, for at most 30 frames, so the next check
            // sees it still in flight.
            for (int i = 0; i < 30 && !Game.Logged("projectile:"); i++) h.Step();
            // A kunai in flight is not yet listed as stuck.
            Assert.Empty(Kizuna.Places("Minato.Kunai", minato));
            h.Wait(1f);
            // After a second the kunai has landed on the ground, so its place has height 0 to one
            // decimal.
            Assert.Equal(0f, Assert.Single(Kizuna.Places("Minato.Kunai", minato)).y, 1);
        }

        [Fact]
        public void PartnerSignalsLendSealsAndTheBarrageCloaksMinatoNearby()
        {
            var (h, minato, enemy) = Game.Duel(10f);
            h.Spawn("NarutoBody", new Vector3(3f, 0f, 0f), TeamIndex.Player);
            h.Spawn("NarutoSixPathsBody", new Vector3(60f, 0f, 0f), TeamIndex.Player);
            // The first three signals together must lend two marks and draw no thread line yet.
            Kizuna.RaiseBy("NarutoSage.KumiteHit", "NarutoBody", 1f);
            Kizuna.RaiseBy("NarutoSixPaths.OrbStruck", "NarutoBody", 1f);
            Kizuna.RaiseBy("SasukeRinnegan.AmaterasuHit", "NarutoBody", 0.5f);
            Assert.Equal(2, enemy.GetBuffCount(MinatoBuffs.markBuff));
            Assert.False(Game.Logged("kizuna thread"));
            Kizuna.RaiseBy("SasukeShippuden.FinisherHit", "NarutoBody", 1f);
            Kizuna.RaiseBy("SasukeRinnegan.AmaterasuHit", "NarutoBody", 1f);
            // The next two signals bring the marks to nine and draw two thread lines from the
            // partner to Minato.
            Assert.Equal(9, enemy.GetBuffCount(MinatoBuffs.markBuff));
            Assert.Equal(2, Game.Lines.Count(l => l == "kizuna thread: NarutoBody -> MinatoBody"));
            // The barrage from the body 60 m away leaves Minato without barrier; the same signal
            // from the partner 3 m away gives him 22.
            Kizuna.RaiseBy("NarutoSixPaths.Barrage", "NarutoSixPathsBody", 1f);
            Assert.Equal(0f, minato.healthComponent.barrier);
            Kizuna.RaiseBy("NarutoSixPaths.Barrage", "NarutoBody", 1f);
            Assert.Equal(22f, minato.healthComponent.barrier, 3);
            h.Wait(0.1f);
            Assert.True(Game.Logged("visual: KuramaCloak on MinatoBody"));
            // Eight seconds later every lent mark has expired and the cloak buff has been removed.
            h.Wait(8f);
            Assert.Equal(0, enemy.GetBuffCount(MinatoBuffs.markBuff));
            Assert.True(Game.Logged("buff -MinatoKuramaCloak on MinatoBody"));
        }

        [Fact]
        public void HiraishinTakesAnEnemySasukeMarkedAndAPartnersNarutoClone()
        {
            var (h, minato, enemy) = Game.Duel(10f);
            // Spawned with true as the last argument, which in these tests gives another player's
            // survivor; the enemy then carries that partner's mark.
            h.Spawn("SasukeMangekyouBody", new Vector3(3f, 0f, 0f), TeamIndex.Player, true);
            h.Mark("SasukeMangekyou.Marked", enemy);
            h.Press("utility");
            h.Wait(1f);
            // Hiraishin is used without throwing a kunai, so reaching the enemy 10 m ahead counts
            // only because of the Sasuke mark.
            Assert.True(Game.Logged("kizuna signal: Minato.Arrived from MinatoBody to LemurianBody (0)"));
            Assert.True(Vector3.Distance(minato.footPosition, new Vector3(0f, 0f, 10f)) < 3f);
            // A clone of another partner first: only the Naruto Shippuden clones are his targets.
            h.Spawn("NarutoBody", new Vector3(-3f, 0f, -3f), TeamIndex.Player, true);
            // Clones of NarutoBody are not his targets, so this one must be passed over in favor
            // of the Shippuden clone he is aimed at.
            h.SpawnClone("NarutoBody", new Vector3(-3f, 0f, -6f));
            h.Spawn("NarutoShippudenBody", new Vector3(-3f, 0f, 0f), TeamIndex.Player, true);
            CharacterBody clone = h.SpawnClone("NarutoShippudenBody", new Vector3(-10f, 0f, 20f));
            h.aimPoint = clone.corePosition;
            h.Press("utility");
            h.Wait(1f);
            Assert.True(Game.Logged("kizuna signal: Minato.AtClone from MinatoBody to NarutoShippudenBody"));
            Assert.True(Vector3.Distance(minato.footPosition, clone.footPosition) < 3f);
        }

        [Fact]
        public void MinatoGiftFlashesAnAllyHitForAQuarterOfItsHealthToHisKunai()
        {
            var (h, minato, enemy) = Game.Duel(10f);
            CharacterBody ally = h.Spawn("NarutoBody", new Vector3(-3f, 0f, 0f), TeamIndex.Player);
            h.aimPoint = new Vector3(5f, 0f, 5f);
            // Throws the kunai that the ally will later be moved to.
            h.Press("utility");
            h.Wait(1f);
            // A 24 hit, under a quarter of the ally's 100 health, lands normally and leaves 76.
            ally.healthComponent.TakeDamage(new DamageInfo { damage = 24f, attacker = enemy.gameObject });
            Assert.Equal(76f, ally.healthComponent.health);
            // A 25 hit reaches a quarter, so instead of landing it moves the ally to the kunai and
            // makes them invincible; health stays at 76.
            ally.healthComponent.TakeDamage(new DamageInfo { damage = 25f, attacker = enemy.gameObject });
            Assert.Equal(76f, ally.healthComponent.health);
            Assert.True(Vector3.Distance(Kizuna.Places("Minato.Kunai", minato).Single(), ally.footPosition) < 0.5f);
            Assert.True(ally.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            // Untouchable for the half second it takes to move, no longer.
            h.Wait(0.6f);
            ally.healthComponent.TakeDamage(new DamageInfo { damage = 25f, attacker = enemy.gameObject });
            // After 0.6 s the invincibility is over, so the same 25 hit lands: 76 − 25 = 51.
            Assert.Equal(51f, ally.healthComponent.health);
        }
    }
}
