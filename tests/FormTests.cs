/*
 * Checks Minato's form gauge, how he enters and leaves the form, the form's four skills, and the
 * mastery and HUD behavior tied to them. Transformed gives a duel in which Minato is already in
 * the form. Dealt looks up his damage lines against the Lemurian. Tests give the gauge with
 * FormGauge.Add, press Game.FormKey or skill slots, then read the log, the gauge value, buffs and
 * stats. Damage amounts follow Minato's 12 base damage times a skill's percentage, written with
 * one decimal.
 */
using System.Linq;
using MinatoHost;
using MinatoMod.Forms;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.KyuubiMode;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Fills the gauge to 100, presses the form key, and waits a second, so the form has been
        /// entered and its kit is in place before the test starts.
        /// </summary>
        private static (Host h, CharacterBody minato, CharacterBody enemy) Transformed(float distance)
        {
            var (h, minato, enemy) = Game.Duel(distance);
            FormGauge.Add(minato, 100f);
            Input.Press(Game.FormKey);
            h.Wait(1f);
            return (h, minato, enemy);
        }

        /// <summary>
        /// The amount must be written exactly as the log prints it, such as "36.0".
        /// </summary>
        private static bool Dealt(string amount) => Game.Logged("damage: MinatoBody -> LemurianBody " + amount);

        [Fact]
        public void GaugeFillsHalfAUnitAHitAndMoreForKillsByRank()
        {
            var (h, minato, enemy) = Game.Duel();
            CharacterBody elite = h.Spawn("LemurianBody", new Vector3(-1f, 0f, 6f), TeamIndex.Monster);
            CharacterBody boss = h.Spawn("LemurianBody", new Vector3(1f, 0f, 6f), TeamIndex.Monster);
            elite.isElite = boss.isBoss = true;
            // At 1 health each target dies to its single Rasengan hit, so every hit also scores a
            // kill.
            foreach (CharacterBody body in new[] { enemy, elite, boss }) body.healthComponent.health = 1f;
            h.Press("secondary");
            h.Wait(1.5f);
            // Three Rasengan hits at 0.5, kills at 3, 10 and 25.
            Assert.Equal(39.5f, FormGauge.Of(minato).value, 3);
        }

        [Fact]
        public void ArrivalAndSenkoHitsGiveFlatGauge()
        {
            var (h, minato, enemy) = Game.Duel();
            // The first utility press throws a kunai to this point and the second flashes to it;
            // the arrival deals 18.0 (150%) and gives a flat 3 gauge.
            h.aimPoint = new Vector3(3f, 0f, 5f);
            h.Press("utility");
            h.Wait(1f);
            h.Press("utility");
            h.Wait(1f);
            Assert.True(Dealt("18.0"));
            Assert.Equal(3f, FormGauge.Of(minato).value);
            h.Press("special");
            // Steps until the 42.0 (350% of 12) hit appears, for at most 60 frames, so the gauge
            // is read right after Senko's first stop.
            for (int i = 0; i < 60 && !Dealt("42.0"); i++) h.Step();
            // Senko's first stop: a seal cut at 0.5, then its 350% hit at 2.
            Assert.Equal(5.5f, FormGauge.Of(minato).value);
        }

        [Fact]
        public void FormKeyEntersAtAQuarterGaugeWithABurstAndTheFormKit()
        {
            var (h, minato, enemy) = Game.Duel();
            // 24 is short of the quarter of the gauge, so the key press must not start
            // KyuubiEnter.
            FormGauge.Add(minato, 24f);
            Input.Press(Game.FormKey);
            h.Wait(1f);
            Assert.False(Game.Logged("KyuubiEnter"));
            // One more unit reaches the quarter (25), and the same key now transforms him.
            FormGauge.Add(minato, 1f);
            Input.Press(Game.FormKey);
            for (int i = 0; i < 60 && !KyuubiContent.IsTransformed(minato); i++) h.Step();
            // The entry burst deals 300% of 12.
            Assert.True(Dealt("36.0"));
            // The burst's hit in the form gives 0.3, less up to a tick of drain.
            Assert.InRange(FormGauge.Of(minato).value, 25.2f, 25.3f);
            h.Wait(1f);
            Assert.True(Game.Logged("state MinatoBody.Body: MinatoMain -> KyuubiEnter"));
            Assert.True(Game.Logged("sound: Play_Minato_Awaken_"));
            Assert.Equal(new[] { "MinatoKyuubiBlows", "MinatoKyuubiRasengan", "MinatoKyuubiHiraishin", "MinatoKyuubiClone" },
                minato.GetComponents<GenericSkill>().Select(s => s.skillDef.skillName));
            // The form raises move speed by 15% over 7.5, to 8.625.
            Assert.Equal(7.5f * 1.15f, minato.moveSpeed, 3);
        }

        [Fact]
        public void FormPrimaryLandsItsFourSteps()
        {
            var (h, minato, enemy) = Transformed(12f);
            // The barrier keeps the Lemurian alive through all four steps.
            enemy.healthComponent.AddBarrier(100f);
            foreach (float wait in new[] { 0.5f, 0.6f, 0.6f, 1f })
            {
                h.Press("primary");
                h.Wait(wait);
            }
            // 185% in one window; 252% and 276% in two; the finisher's first window of 564%.
            foreach (string amount in new[] { "22.2", "15.1", "16.6", "33.8" }) Assert.True(Dealt(amount), amount);
            Assert.True(Game.Logged("effect: MinatoChakraArms"));
        }

        [Fact]
        public void FormRasenganDashesAndThenStrikesTheMarkWithAnArrivalBurst()
        {
            var (h, minato, enemy) = Transformed(13f);
            // Sets the enemy to 1000 health so it survives both the dash and the strike.
            Game.Restat(enemy, 1000f, 12f);
            h.Press("secondary");
            h.Wait(4f);
            Assert.True(Game.Logged("KcmRasenganForm -> KcmRasenganDash"));
            // The dash hit: 700% of 12.
            Assert.True(Dealt("84.0"));
            h.Press("secondary");
            h.Wait(1f);
            Assert.True(Game.Logged("KcmRasenganForm -> KcmRasenganStrike"));
            // The strike on the mark deals 1300% of 12, and the arrival burst adds another 36.0
            // (300%).
            Assert.True(Dealt("156.0"));
            Assert.True(Dealt("36.0"));
            Assert.True(Game.Logged("effect: MinatoChakraArms"));
        }

        [Fact]
        public void GoldenHiraishinBlinksToTheAimedEnemyForAStockAndNeverThrows()
        {
            var (h, minato, enemy) = Transformed(20f);
            // Other players' survivors: one within 2 m is carried along, one farther stays.
            CharacterBody near = h.Spawn("NarutoBody", new Vector3(1.5f, 0f, 0f), TeamIndex.Player, true);
            CharacterBody far = h.Spawn("NarutoBody", new Vector3(-3f, 0f, 0f), TeamIndex.Player, true);
            h.Step();
            h.Press("utility");
            h.Wait(0.5f);
            // He must land within 3 m of the enemy 20 m ahead, with no kunai thrown first.
            Assert.True(Vector3.Distance(minato.footPosition, new Vector3(0f, 0f, 20f)) < 3f);
            Assert.True(Vector3.Distance(near.footPosition, minato.footPosition) < 2f);
            Assert.True(Vector3.Distance(far.footPosition, new Vector3(-3f, 0f, 0f)) < 0.01f);
            Assert.True(Dealt("36.0"));
            Assert.True(Game.Logged("effect: MinatoChakraArms"));
            // Aimed back at the start, where there is no enemy.
            h.aimPoint = new Vector3(0f, 1f, 0f);
            for (int i = 0; i < 3; i++)
            {
                h.Press("utility");
                h.Wait(0.4f);
            }
            // One stock a jump; with none left a press neither jumps nor throws.
            Assert.Equal(3, Game.Lines.Count(l => l.EndsWith("-> KcmHiraishinJump")));
            Assert.False(Game.Logged("projectile:"));
        }

        [Fact]
        public void CloneKunaiBringsADivingCopyThatBlastsForSixteenTimesDamage()
        {
            var (h, minato, enemy) = Transformed(20f);
            h.Press("special");
            h.Wait(1.5f);
            Assert.True(Game.Logged("projectile: MinatoCloneKunaiProjectile from MinatoBody"));
            Assert.True(Game.Logged("effect: MinatoCloneStrike"));
            // 16 × 12 = 192.
            Assert.True(Dealt("192.0"));
        }

        [Fact]
        public void LeavingByKeyMarksEnemiesWithin25mOncePerTwentyUnitsLeft()
        {
            // The near enemy at 15 m is within 25 m; the far one at 30 m is not and must get no
            // marks.
            var (h, minato, near) = Game.Duel(15f);
            CharacterBody far = h.Spawn("LemurianBody", new Vector3(0f, 0f, 30f), TeamIndex.Monster);
            FormGauge.Add(minato, 60f);
            Input.Press(Game.FormKey);
            h.Wait(1f);
            Input.Press(Game.FormKey);
            h.Wait(0.5f);
            Assert.True(Game.Logged("state MinatoBody.Body: MinatoMain -> KyuubiExit"));
            Assert.True(Game.Logged("sound: Play_Minato_AwakenEnd_"));
            // Leaving restores the normal kit, so the primary is the kunai again.
            Assert.Equal("MinatoKunai", minato.skillLocator.primary.skillDef.skillName);
            // About 56.7 left.
            Assert.Equal(3, near.GetBuffCount(MinatoBuffs.markBuff));
            Assert.Equal(0, far.GetBuffCount(MinatoBuffs.markBuff));
            // Leaving by key empties the gauge without exhausting him; exhaustion follows only
            // when the gauge runs out, as in the next test.
            Assert.Equal(0f, FormGauge.Of(minato).value);
            Assert.False(KyuubiContent.IsExhausted(minato));
        }

        [Fact]
        public void AnEmptiedGaugeEndsTheFormAndExhaustsHimForFiveSeconds()
        {
            var (h, minato, enemy) = Game.Duel();
            FormGauge.Add(minato, 25f);
            Input.Press(Game.FormKey);
            // In the form from 0.35 s, 25.3 units at 5 a second.
            h.Wait(5f);
            // At 5.35 s in the form he drains 25.3 units, so the gauge ends at about 5.4 s; he is
            // still in the form at 5 s and out by 6 s.
            Assert.True(KyuubiContent.IsTransformed(minato));
            h.Wait(1f);
            Assert.True(Game.Logged("state MinatoBody.Body: MinatoMain -> KyuubiExit"));
            Assert.True(KyuubiContent.IsExhausted(minato));
            // The enter burst sealed the enemy, yet he throws instead of jumping, and gains no gauge.
            h.Press("utility");
            h.Wait(1f);
            // Exhausted, the utility throws a kunai that deals 24.0 (200% of 12) instead of
            // jumping to the sealed enemy.
            Assert.True(Game.Logged("HiraishinCast -> KunaiThrow"));
            Assert.True(Dealt("24.0"));
            Assert.Equal(0f, FormGauge.Of(minato).value);
            h.Press("primary");
            h.Wait(0.5f);
            // The primary must not carry him forward toward the enemy while he is exhausted.
            Assert.True(minato.footPosition.z < 2f);
            h.Wait(3.5f);
            // 11 s have passed in all, past the end of the form at about 5.4 s plus five seconds
            // of exhaustion.
            Assert.False(KyuubiContent.IsExhausted(minato));
        }

        [Fact]
        public void MasteryTurnsFivePercentOfDamageIntoLevelsOfFourPercentDamage()
        {
            var (h, minato, enemy) = Game.Duel();
            // Restat sets health then damage: the enemy has 100000 health, so it soaks the whole
            // hit, and Minato's damage becomes 1000.
            Game.Restat(enemy, 1e5f, 12f);
            Game.Restat(minato, 110f, 1000f);
            h.Press("secondary");
            h.Wait(1.5f);
            // 5000 dealt: 250 experience, past level 1 (125) but short of level 2 (125 + 200).
            Assert.Equal(1, minato.GetBuffCount(FormMastery.levelBuff));
            // Level 1 adds 4%: 1000 × 1.04 = 1040.
            Assert.Equal(1040f, minato.damage, 3);
            // A hit past the health left earns only what it removes: 100 health, 5 experience.
            enemy.healthComponent.health = 100f;
            enemy.healthComponent.TakeDamage(new DamageInfo { attacker = minato.gameObject, damage = 5000f });
            // 250 − 125 spent on level 1 leaves 125, plus 5 from this hit, gives 130.
            Assert.Equal(130f, FormMastery.Of(minato).experience, 3);
        }

        [Fact]
        public void FormSlotShowsTheGaugeAndTheKeyAndFlashesAtAQuarter()
        {
            var (h, minato, enemy) = Game.Duel();
            FormGauge.Add(minato, 30f);
            h.Wait(0.1f);
            // Only the texts under the HUD's FormSlot are kept, keyed by their object names.
            var texts = RoR2.UI.HUD.readOnlyInstanceList[0].GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)
                .Where(t => t.transform.parent.name == "FormSlot").ToDictionary(t => t.name, t => t.text);
            Assert.Equal("30", texts["CooldownText"]);
            Assert.Equal("[F]", texts["KeyText"]);
            // 30 is past a quarter of the gauge, so the slot's flash plays the cooldown refresh
            // sound.
            Assert.True(Game.Logged("sound: Play_UI_cooldownRefresh"));
        }

        [Fact]
        public void HitsFreezeTheVictimBrieflyAndAreTalliedForTheStage()
        {
            var (h, minato, enemy) = Game.Duel(6f, "CommandoBody");
            // Starting a stage here clears the tally, so the second Begin reports only this test's
            // hits.
            Stage.Begin();
            Animator animator = enemy.modelLocator.modelTransform.GetComponent<Animator>();
            h.Press("primary");
            for (int i = 0; i < 60 && !Game.Logged("damage:"); i++) h.Step();
            // Steps until the first hit lands, for at most 60 frames; at that point the victim's
            // animator is frozen at speed 0.
            Assert.Equal(0f, animator.speed);
            h.Wait(0.1f);
            Assert.Equal(1f, animator.speed);
            Stage.Begin();
            // The single primary hit deals 18 (150% of 12), all of it from the primary slot.
            Assert.EndsWith("Minato damage last stage: 18", Game.Lines.Last(l => l.Contains("damage last stage")));
            Assert.True(Game.Logged("    Primary 18 (100%)"));
        }
    }
}
