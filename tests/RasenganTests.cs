/*
 * Covers the secondary's three outcomes. Charging in RasenganForm leads to a dash, aiming at a
 * marked enemy leads to a strike, and aiming at a flying kunai makes the strike fetch it. Each
 * test waits past the short charge, then checks position, hits, buffs, seals, cooldown and logged
 * state changes. Expected hits are percentages of the 12 base damage.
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
    public class RasenganTests
    {
        [Fact]
        public void ChargeRootsHimCapsHisFallAndCancelsTheCombo()
        {
            var (h, minato, _) = Game.Duel(30f);
            h.Press("jump");
            h.Wait(0.5f);
            h.move = Vector3.right;
            h.Press("primary");
            h.Wait(0.2f);
            h.Press("secondary");
            // The secondary cancels the air primary, sending the Weapon machine to Idle.
            Assert.True(Game.Logged("state MinatoBody.Weapon: AirKunai -> Idle"));
            float drift = minato.characterMotor.velocity.x;
            h.Wait(0.2f);
            Assert.False(Game.Logged("RasenganForm -> RasenganDash"));
            // Within 0.2 s of charging, his sideways drift has lost at least 2 u/s.
            Assert.InRange(minato.characterMotor.velocity.x, 0f, drift - 2f);
            // The state caps the fall at 3 u/s; the motor adds one frame of gravity after it.
            Assert.InRange(minato.characterMotor.velocity.y, -3.5f, -3f);
            h.Wait(0.05f);
            // The dash starts between 0.2 and 0.25 s after the press, so that span bounds the
            // charge time.
            Assert.True(Game.Logged("state MinatoBody.Body: RasenganForm -> RasenganDash"));
        }

        [Fact]
        public void DashBurstsOnTheFirstEnemyItReaches()
        {
            var (h, minato, enemy) = Game.Duel(8f);
            h.Press("secondary");
            h.Wait(0.8f);
            DamageReport hit = Assert.Single(Game.Hits);
            // 60 is 500% of 12, dealt once, as a secondary-sourced one-second stun.
            Assert.Equal(60f, hit.damageDealt);
            Assert.Equal(DamageType.Stun1s, hit.damageInfo.damageType.damageType);
            Assert.Equal(DamageSource.Secondary, hit.damageInfo.damageType.damageSource);
            Assert.InRange(minato.footPosition.z, 4.5f, 5.5f);
            // He stops about 5 m out, short of the enemy at 8 m, and the blast throws the enemy
            // above 3 m.
            Assert.True(enemy.footPosition.y > 3f);
            Assert.True(Game.Logged("sound: Play_Minato_Rasengan_"));
            Assert.True(Game.Logged("state MinatoBody.Body: RasenganDash -> MinatoMain"));
        }

        [Fact]
        public void DashWithNothingToHitRunsLevelTwelveMetresStopsAtAWallOrTakesOffUpward()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            h.aimPoint = new Vector3(0f, 0f, 4f);
            h.Press("secondary");
            h.Wait(0.8f);
            // Even when aimed down at the ground, the dash stays level at y 0 and ends about 12 m
            // out.
            Assert.InRange(minato.footPosition.z, 11f, 12.5f);
            Assert.Equal(0f, minato.footPosition.y, 2);
            Assert.True(Game.Logged("effect: MinatoRasenganBlast at (0.00, 0.91, 12."));

            (h, minato, _) = Game.Duel(enemyName: null);
            Host.Box(new Vector3(0f, 2f, 6f), new Vector3(4f, 4f, 1f));
            h.Press("secondary");
            h.Wait(0.8f);
            // The wall's face is at z 5.5, so the blast fires there and he stops at or just before
            // it.
            Assert.True(Game.Logged("effect: MinatoRasenganBlast at (0.00, 0.92, 5.50)"));
            Assert.InRange(minato.footPosition.z, 4f, 5.5f);

            (h, minato, _) = Game.Duel(enemyName: null);
            h.aimPoint = new Vector3(0f, 10f, 10f);
            h.Press("secondary");
            h.Wait(0.5f);
            Assert.True(minato.footPosition.y > 5f);
            // Aimed up at 45°, the dash leaves the ground and sets the fall-damage flag.
            Assert.True((minato.bodyFlags & CharacterBody.BodyFlags.IgnoreFallDamage) != 0);
        }

        [Fact]
        public void StrikeBlinksToTheMarkedEnemyAndAbsorbsTheSealsAround()
        {
            var (h, minato, enemy) = Game.Duel(12f);
            CharacterBody near = h.Spawn("LemurianBody", new Vector3(3f, 0f, 12f), TeamIndex.Monster);
            CharacterBody far = h.Spawn("LemurianBody", new Vector3(-8f, 0f, 12f), TeamIndex.Monster);
            Game.Restat(enemy, 1000f, 12f);
            Game.Seal(enemy, 10);
            Game.Seal(near, 1);
            h.Press("secondary");
            h.Wait(1f);
            // Beside it: its radius (0.5) + 1.2 past its core.
            Assert.Equal(13.7f, minato.footPosition.z, 2);
            Assert.True(minato.HasBuff(MinatoBuffs.flashBuff));
            var onEnemy = Game.Hits.Where(r => r.victimBody == enemy).ToList();
            // 1000% of 12, then the 11 absorbed seals at 100% each.
            Assert.Equal(new[] { 120f, 132f }, onEnemy.Select(r => r.damageDealt));
            Assert.True(MinatoDamage.IsArrival(onEnemy[0].damageInfo));
            Assert.Equal(DamageType.Stun1s, onEnemy[0].damageInfo.damageType.damageType);
            Assert.True(MinatoDamage.IsSealCut(onEnemy[1].damageInfo));
            // The radius grew to 6 + 0.3 x 11, past the enemy 8 m away.
            Assert.Contains(Game.Hits, r => r.victimBody == far);
            Assert.Equal(0, near.GetBuffCount(MinatoBuffs.markBuff));
            // near's seal is used up, and the target ends with exactly one seal.
            Assert.Equal(1, enemy.GetBuffCount(MinatoBuffs.markBuff));
            Assert.True(Game.Logged("kizuna signal: Minato.Arrived from MinatoBody to LemurianBody (11)"));
            // A 5 s recharge, less 61 ticks of 1/60 s, less 1 s for the seals: about 2.983 s.
            Assert.Equal(5f - 61f / 60f - 1f, minato.skillLocator.secondary.cooldownRemaining, 3);
        }

        [Fact]
        public void StrikeAtAFlyingKunaiPicksItUp()
        {
            var (h, minato, _) = Game.Duel(80f, null);
            h.Press("utility");
            // Pressing secondary 0.1 s after the throw catches the kunai in flight.
            h.Wait(0.1f);
            h.Press("secondary");
            h.Wait(0.5f);
            Assert.True(Game.Logged("state MinatoBody.Body: RasenganForm -> RasenganStrike"));
            Assert.Empty(HiraishinKunai.all);
            // The kunai is taken, and he ends 25 to 35 m out, where it was flying.
            Assert.InRange(minato.footPosition.z, 25f, 35f);
        }
    }
}
