/*
 * Checks the seal rules in a scripted duel: which hits leave a mark and for how long, and the
 * formula visual that comes with each fresh seal. It also covers the flash and slowed speed buffs,
 * and how cashing seals with the utility skill spreads the cuts over time and feeds the stage
 * report.
 */
using System.Linq;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Components;
using R2API;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class SealTests
    {
        [Fact]
        public void SkillHitsWriteEightSecondSealsButCutsHazardsAndFlaggedHitsDoNot()
        {
            var (h, minato, enemy) = Game.Duel();
            DamageInfo Hit(DamageTypeCombo type, float proc = 1f) =>
                new DamageInfo { attacker = minato.gameObject, damage = 1f, procCoefficient = proc, damageType = type };
            DamageInfo cut = Hit(DamageTypeCombo.GenericSecondary), marked = Hit(DamageType.Generic);
            DamageAPI.AddModdedDamageType(cut, MinatoDamage.sealCut);
            DamageAPI.AddModdedDamageType(marked, MinatoDamage.mark);
            var hazard = new DamageTypeCombo { damageSource = DamageSource.Secondary | DamageSource.Hazard };
            var flagged = new DamageTypeCombo { damageType = (DamageType)(1 << 26), damageSource = DamageSource.Primary };
            // None of these may mark: a zero proc coefficient, a hit with no skill source, a seal
            // cut, a hazard-flagged secondary, and a primary carrying the extra damage-type flag.
            foreach (DamageInfo info in new[] { Hit(DamageTypeCombo.GenericSecondary, 0f), Hit(DamageType.Generic), cut, Hit(hazard), Hit(flagged) })
                enemy.healthComponent.TakeDamage(info);
            Assert.Equal(0, enemy.GetBuffCount(MinatoBuffs.markBuff));
            // A special-sourced hit and a sourceless hit carrying the mark type each add one
            // stack, so the count is two.
            enemy.healthComponent.TakeDamage(Hit(DamageTypeCombo.GenericSpecial));
            enemy.healthComponent.TakeDamage(marked);
            Assert.Equal(2, enemy.GetBuffCount(MinatoBuffs.markBuff));
            // Both stacks were applied in the same step and last eight seconds, so they survive to
            // 7.9 s and are both gone by 8.1 s.
            h.Wait(7.9f);
            Assert.Equal(2, enemy.GetBuffCount(MinatoBuffs.markBuff));
            h.Wait(0.2f);
            Assert.Equal(0, enemy.GetBuffCount(MinatoBuffs.markBuff));
        }

        [Fact]
        public void TheFormulaVisualFollowsTheSeal()
        {
            var (h, _, enemy) = Game.Duel();
            // The first seal has expired by 8.1 s, so the second seal is fresh and must bring the
            // visual back, giving two visual lines.
            Game.Seal(enemy, 1);
            h.Wait(8.1f);
            Game.Seal(enemy, 1);
            h.Step();
            Assert.Equal(2, Game.Lines.Count(l => l == "visual: MinatoMarkFormulaVisual on LemurianBody"));
        }

        [Fact]
        public void YellowFlashSpeedsHimUpAndTheSlowHoldsHimBack()
        {
            var (_, minato, _) = Game.Duel(enemyName: null);
            minato.AddTimedBuff(MinatoBuffs.flashBuff, 1.5f);
            // Base move speed is 7.5, and the flash multiplies move and attack speed by 1.3,
            // giving 9.75 and 1.3.
            Assert.Equal(7.5f * 1.3f, minato.moveSpeed, 3);
            Assert.Equal(1.3f, minato.attackSpeed, 3);
            minato.AddTimedBuff(MinatoBuffs.slowedBuff, 1f);
            // The slow divides the boosted speed rather than removing the flash: 9.75 / 1.18 ≈
            // 8.263.
            Assert.Equal(7.5f * 1.3f / 1.18f, minato.moveSpeed, 3);
        }

        [Fact]
        public void CashedSealsAreCutOverAThirdOfASecondAndTalliedForTheStageReport()
        {
            var (h, minato, enemy) = Game.Duel(10f);
            // Reporting first drains tallies left by earlier tests; the last assertion shows a
            // report leaves nothing behind.
            SealStats.Report();
            Game.Seal(enemy, 4);
            h.Press("utility");
            h.Wait(0.1f);
            // Counts are cumulative: one cut by 0.1 s, two by 0.2 s and all four by 0.4 s, so the
            // four seals are not cut at once.
            int Cuts() => Game.Hits.Count(r => MinatoDamage.IsSealCut(r.damageInfo));
            Assert.Equal(1, Cuts());
            h.Wait(0.1f);
            Assert.Equal(2, Cuts());
            h.Wait(0.2f);
            Assert.Equal(4, Cuts());
            Assert.True(Game.Logged("kizuna signal: Minato.Arrived from MinatoBody to LemurianBody (4)"));
            Stage.Begin();
            // One utility cast cashed four seals, so the average is 4.0, and no cast went without
            // seals.
            Assert.Contains("    seals cashed: Hiraishin 1x, 4 seals (avg 4.0), none 0x;", Game.Lines);
            Assert.DoesNotContain("Hiraishin", SealStats.Report());
        }
    }
}
