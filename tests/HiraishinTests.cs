/*
 * Drives the Hiraishin utility end to end. Each test builds a scene through Game and Host, steers
 * the body with button presses and timed waits, then checks HiraishinKunai.all, utility stock,
 * positions, buffs, and the Game log and hit list. A first press throws a kunai and spends a
 * stock. A later press jumps to a stuck kunai or a sealed enemy, or catches a kunai still in
 * flight, and the last test shows the flying kunai outranks a sealed enemy. Damage figures are
 * percentages of the 12 base damage that RegistrationTests pins.
 */
using System.Linq;
using MinatoHost;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class HiraishinTests
    {
        [Fact]
        public void ThrowSpendsAStockAndTheKunaiSticksInTheWallForThirtySeconds()
        {
            var (h, minato, _) = Game.Duel(20f, null);
            // The box is centred at z 20.5 and is 1 deep, so its face is at z 20. The kunai is
            // expected at 19.94, just in front of that face, while the stick sound logs at 20.00.
            Host.Box(new Vector3(0f, 2f, 20.5f), new Vector3(4f, 4f, 1f));
            h.Press("utility");
            h.Wait(0.5f);
            Assert.Equal(2, minato.skillLocator.utility.stock);
            HiraishinKunai kunai = Assert.Single(HiraishinKunai.all);
            Assert.Equal(19.94f, kunai.transform.position.z, 2);
            Assert.False(kunai.Flying);
            Assert.True(Game.Logged("sound: Play_Minato_KunaiStick at (0.00, 1.00, 20.00)"));
            // After 0.5 s plus 29.6 s, the kunai still exists 30.1 s after the press, so the
            // thirty seconds do not start before the throw. Half a second later Unity's
            // destroyed-object check makes it false.
            h.Wait(29.6f);
            Assert.True(kunai);
            h.Wait(0.5f);
            Assert.False(kunai);
        }

        [Fact]
        public void AnOwnerKeepsEightMarksAndTheOldestGoes()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            // Nine throws at the ground, 40 degrees apart, so no press finds an earlier kunai.
            for (int i = 0; i < 9; i++)
            {
                // Shot i lands 15 m out, turned 40·i degrees about the vertical. Only i = 0 lands
                // past z 14; i = 1 and i = 8 land at 15·cos 40° ≈ 11.5.
                h.aimPoint = Quaternion.Euler(0f, 40f * i, 0f) * new Vector3(0f, 0f, 15f);
                // Stock is refilled before every press, so only the mark cap can limit how many
                // kunai remain.
                minato.skillLocator.utility.stock = 3;
                h.Press("utility");
                h.Wait(0.5f);
            }
            // All nine throws spawn a projectile, but eight survive. The one missing past z 14 is
            // the first throw, so the oldest mark is the one dropped.
            Assert.Equal(9, Game.Lines.Count(l => l == "projectile: MinatoKunaiProjectile from MinatoBody"));
            Assert.Equal(8, HiraishinKunai.all.Count);
            Assert.DoesNotContain(HiraishinKunai.all, k => k.transform.position.z > 14f);
        }

        [Fact]
        public void JumpToAStuckKunaiPicksItUpAndBurstsOnArrival()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            // The enemy stands 3 m to the side of the landing point, close enough for the arrival
            // burst to reach it.
            CharacterBody enemy = h.Spawn("LemurianBody", new Vector3(3f, 0f, 14f), TeamIndex.Monster);
            h.aimPoint = new Vector3(0f, 0f, 20f);
            h.Press("utility");
            h.Wait(0.5f);
            Vector3 kunai = HiraishinKunai.all.Single().transform.position;
            h.Press("utility");
            h.Wait(0.5f);
            Assert.Empty(HiraishinKunai.all);
            // He lands 0.6 m short of the kunai along z, and the kunai is gone, so the jump picked
            // it up.
            Assert.Equal(kunai.z - 0.6f, minato.footPosition.z, 2);
            // Stock still reads 2 after both presses, so the jump to a kunai takes no charge
            // beyond the throw.
            Assert.Equal(2, minato.skillLocator.utility.stock);
            Assert.True(minato.HasBuff(MinatoBuffs.flashBuff));
            DamageReport burst = Assert.Single(Game.Hits);
            Assert.Equal(enemy, burst.victimBody);
            // 18 is 150% of the 12 base damage, and it is the only hit because the throw hit
            // nothing.
            Assert.Equal(18f, burst.damageDealt);
            Assert.True(MinatoDamage.IsArrival(burst.damageInfo));
        }

        [Fact]
        public void JumpToASealedEnemyCutsItAndCashesItsSeals()
        {
            var (h, minato, enemy) = Game.Duel(15f);
            h.Press("utility");
            h.Wait(0.5f);
            // The thrown kunai struck the enemy and left one seal, which makes the enemy the jump
            // target for the second press.
            Assert.Equal(1, enemy.GetBuffCount(MinatoBuffs.markBuff));
            h.Press("utility");
            h.Wait(0.5f);
            // The enemy is 15 m out and he lands 1.7 m past it (radius 0.5 plus 1.2 past its
            // core), which puts him at 16.7.
            Assert.Equal(16.7f, minato.footPosition.z, 1);
            // The kunai (200%), the seal cashed (80%), the arrival cut (250%), the arrival burst (150%).
            Assert.Equal(new[] { 24.0, 9.6, 30.0, 18.0 }, Game.Hits.Select(r => System.Math.Round(r.damageDealt, 2)));
            Assert.True(MinatoDamage.IsSealCut(Game.Hits[1].damageInfo));
            Assert.True(MinatoDamage.IsArrival(Game.Hits[2].damageInfo));
            // The trailing (1) matches the single seal cashed by the cut.
            Assert.True(Game.Logged("kizuna signal: Minato.Arrived from MinatoBody to LemurianBody (1)"));
            // The throw's recharge, one second shorter for the seal.
            Assert.InRange(minato.skillLocator.utility.cooldownRemaining, 0.9f, 1f);
        }

        [Fact]
        public void ASecondPressCatchesTheFlyingKunaiAndRidesIt()
        {
            var (h, minato, _) = Game.Duel(80f, null);
            CharacterBody enemy = h.Spawn("LemurianBody", new Vector3(5f, 0f, 10f), TeamIndex.Monster);
            // The throw is aimed high and far so the kunai is still flying 0.4 s later.
            h.aimPoint = new Vector3(0f, 8f, 80f);
            h.Press("utility");
            h.Wait(0.4f);
            // Aimed at a sealed enemy: the flying kunai still comes first.
            Game.Seal(enemy, 1);
            h.aimPoint = enemy.corePosition;
            Vector3 kunai = HiraishinKunai.all.Single().transform.position;
            h.Press("utility");
            h.Wait(0.15f);
            Assert.Empty(HiraishinKunai.all);
            Assert.Equal(2, minato.skillLocator.utility.stock);
            // His core ends 2 to 6 m past where the kunai was, and his z velocity of 22.5 to 24
            // shows he kept the kunai's flight rather than stopping on it.
            Assert.InRange(minato.corePosition.z, kunai.z + 2f, kunai.z + 6f);
            Assert.InRange(minato.characterMotor.velocity.z, 22.5f, 24f);
            Assert.False(minato.characterMotor.isGrounded);
            // The enemy keeps its seal, so the catch took priority and nothing was cashed.
            Assert.Equal(1, enemy.GetBuffCount(MinatoBuffs.markBuff));
        }
    }
}
