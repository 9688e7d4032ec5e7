/*
 * Drives the Senko special in a duel. It chains hops between nearby enemies under hidden
 * invincibility, cashing seals as it goes and shortening its own cooldown. When it cannot act, it
 * gives the stock back and returns to the main state, yet a sealed enemy can still be reached
 * behind a wall.
 */
using System.Linq;
using MinatoHost;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.KyuubiMode;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class SenkoTests
    {
        [Fact]
        public void SenkoHopsThroughTheEnemiesInvincibly()
        {
            var (h, minato, enemy) = Game.Duel(10f);
            // A second Lemurian gives the chain two targets to alternate between.
            CharacterBody other = h.Spawn("LemurianBody", new Vector3(10f, 0f, 10f), TeamIndex.Monster);
            h.Press("special");
            h.Wait(0.5f);
            Assert.True(minato.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            h.Wait(1.5f);
            // Two targets fill the chain in turn; each dies on its second hop.
            var blasts = Game.Hits.Where(r => MinatoDamage.IsSenko(r.damageInfo)).ToList();
            Assert.Equal(new[] { enemy, other, enemy, other }, blasts.Select(r => r.victimBody));
            Assert.All(blasts, r => Assert.Equal(42f, r.damageDealt));
            Assert.All(blasts, r => Assert.Equal(DamageSource.Special, r.damageInfo.damageType.damageSource));
            // Each hop cuts once more than the seals it cashes; the second cut never lands on the dead.
            Assert.Equal(4, Game.Hits.Count(r => MinatoDamage.IsSealCut(r.damageInfo) && System.Math.Abs(r.damageDealt - 9.6f) < 0.01f));
            Assert.True(Game.Logged("state MinatoBody.Body: SenkoChain -> MinatoMain"));
            // The chain ends beside the last target hit, 1.5 to 2 units from it.
            Assert.InRange(Vector3.Distance(minato.footPosition, other.footPosition), 1.5f, 2f);
            // The 10 s cooldown, two seconds shorter for the two hops that cashed a seal.
            Assert.Equal(10f - 121f / 60f - 2f, minato.skillLocator.special.cooldownRemaining, 2);
        }

        [Fact]
        public void SenkoRefundsItsStockWhenExhaustedOrWithNoTargetButReachesAMarkOutOfSight()
        {
            var (h, minato, enemy) = Game.Duel(10f);
            // Exhaustion blocks the cast, so after half a second the single stock must be back.
            minato.AddTimedBuff(KyuubiContent.exhaustedBuff, 1f);
            h.Press("special");
            h.Wait(0.5f);
            Assert.Equal(1, minato.skillLocator.special.stock);
            h.Wait(0.6f);
            // A wall now hides the unmarked enemy, so the second cast finds no target and also
            // refunds. Both failed casts go straight back to MinatoMain without invincibility or
            // hits.
            Host.Box(new Vector3(0f, 2f, 5f), new Vector3(6f, 4f, 1f));
            h.Press("special");
            h.Wait(0.5f);
            Assert.Equal(1, minato.skillLocator.special.stock);
            Assert.Equal(2, Game.Lines.Count(l => l == "state MinatoBody.Body: SenkoChain -> MinatoMain"));
            Assert.False(minato.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Empty(Game.Hits);
            // Once sealed, the same hidden enemy is reached through the wall, and the stock is
            // spent.
            Game.Seal(enemy, 1);
            h.Press("special");
            h.Wait(0.5f);
            Assert.Equal(0, minato.skillLocator.special.stock);
            Assert.Contains(Game.Hits, r => r.victimBody == enemy && MinatoDamage.IsSenko(r.damageInfo));
        }
    }
}
