/*
 * Pins the primary's damage and movement: the ground combo and its grace period, the finisher's
 * throw, flash-step reach, the air chain and the dive. Every expected hit is a percentage of the
 * 12 base damage, so changing that stat or any percentage shifts the arrays below. The tests read
 * the Game hit list, the log, and motor state after fixed waits.
 */
using System;
using System.Linq;
using MinatoHost;
using MinatoMod.Survivors.Minato;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class PrimaryTests
    {
        [Fact]
        public void GroundComboDealsItsFourStepsWhileSlowed()
        {
            var (h, minato, _) = Game.Duel(3f);
            h.SetButton("primary", true);
            h.Step();
            // Holding primary slows him to 7.5 / 1.18 ≈ 6.36 for as long as the combo runs. The
            // speed is back to 7.5 once the presses stop.
            Assert.Equal(7.5f / 1.18f, minato.moveSpeed, 0.001f);
            h.Wait(1.45f);
            h.SetButton("primary", false);
            h.Wait(0.6f);
            Assert.Equal(7.5f, minato.moveSpeed);
            // 150% / 108% / 192% / 360% of 12; two-window steps get x1.2, split evenly.
            Assert.Equal(new[] { 18, 6.48, 6.48, 11.52, 11.52, 21.6, 21.6 }, Game.Hits.Select(r => Math.Round(r.damageDealt, 2)));
            Assert.Equal(new[] { false, false, false, false, false, true, true }, Game.Hits.Select(r => MinatoDamage.IsMark(r.damageInfo)));
            // The finisher pushes straight along +z with a force of 700.
            Assert.Equal(new Vector3(0f, 0f, 700f), Game.Hits.Last().damageInfo.force);
            // Each swing kicks the camera.
            Assert.Equal(4, Game.Lines.Count(l => l.StartsWith("camera: recoil")));
        }

        [Fact]
        public void ComboStartsOverAfterAPauseLongerThanTheGrace()
        {
            var (h, _, _) = Game.Duel(3f);
            h.Press("primary");
            h.Wait(0.5f);
            h.Press("primary");
            h.Wait(1.2f);
            h.Press("primary");
            h.Wait(0.5f);
            // The third press comes 1.2 s after the second, longer than the grace period, so its
            // hit is the opening 18 again.
            Assert.Equal(new[] { 18, 6.48, 6.48, 18 }, Game.Hits.Select(r => Math.Round(r.damageDealt, 2)));
        }

        [Fact]
        public void OnlyAFinisherKillThrowsTheBody()
        {
            // Health 60 outlasts 18 + 12.96 + 23.04 = 54 from the first three steps, so the
            // finisher kills. Health 10 dies to the first 18.
            float SpeedAfterKill(float health)
            {
                var (h, _, enemy) = Game.Duel(3f);
                enemy.healthComponent.health = health;
                h.SetButton("primary", true);
                for (int i = 0; i < 120 && enemy.healthComponent.alive; i++) h.Step();
                return enemy.characterMotor.velocity.z;
            }
            // 700 finisher force and the 1800 throw on 100 mass; a first-step kill gets only its 300 push.
            Assert.InRange(SpeedAfterKill(60f), 23f, 25f);
            Assert.InRange(SpeedAfterKill(10f), 0f, 3f);
        }

        [Fact]
        public void FlashStepReachesOnlyAnEnemyInTheConeFourToSixteenMetersOff()
        {
            float FeetAfterPress(float distance, float aimX)
            {
                var (h, minato, _) = Game.Duel(distance);
                h.aimPoint = new Vector3(aimX, 1f, distance);
                h.Press("primary");
                return minato.footPosition.z;
            }
            // The gap is from his core to the enemy's surface (radius 0.5); he stands 1.4 m outside it.
            Assert.Equal(14.5f, FeetAfterPress(16.4f, 0f), 0.01f);
            Assert.True(Game.Logged("effect: MinatoFlash at (0.00, 1.00, 14.50)"));
            // At 16.6 m the surface is 16.1 away, past reach. At 4.4 m it is 3.9 away, under the 4
            // m minimum. Both leave him at z 0.
            Assert.Equal(0f, FeetAfterPress(16.6f, 0f), 0.01f);
            Assert.Equal(0f, FeetAfterPress(4.4f, 0f), 0.01f);
            // The aim 6.2 m to the side of an enemy 8 m out falls outside the cone.
            Assert.Equal(0f, FeetAfterPress(8f, 6.2f), 0.01f);
        }

        [Fact]
        public void AirChainLungesCyclesItsBlowsAndHoldsTheFall()
        {
            Host h = Game.Start();
            CharacterBody minato = h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            // The pillar's top is at y 3.5 with its face at z 3, and the enemy stands on it.
            Host.Box(new Vector3(0f, 1.75f, 5f), new Vector3(4f, 3.5f, 4f));
            CharacterBody enemy = h.Spawn("LemurianBody", new Vector3(0f, 3.5f, 4.2f), TeamIndex.Monster);
            h.aimPoint = new Vector3(0f, 4.4f, 40f);
            // The 4 s wait runs past the intro, which holds input until about 3.7 s.
            h.Wait(4f);
            h.Press("jump");
            h.Wait(0.35f);
            h.SetButton("primary", true);
            float lowest = 0f;
            for (int i = 0; i < 75; i++)
            {
                h.Step();
                lowest = Mathf.Min(lowest, minato.characterMotor.velocity.y);
            }
            h.SetButton("primary", false);
            // Blows 0, 1, 2 have 2, 2 and 1 windows of 110%.
            Assert.Equal("AddAddAd", string.Concat(Game.Lines.Where(l => l.StartsWith("damage:") || l.EndsWith("-> AirKunai")).Select(l => l[0] == 'd' ? 'd' : 'A')));
            // 13.2 is 110% of 12.
            Assert.All(Game.Hits, r => Assert.Equal(13.2, Math.Round(r.damageDealt, 2)));
            Assert.InRange(enemy.footPosition.z - minato.footPosition.z, 2f, 2.5f);
            // Falling capped at 2 u/s, plus the tick of gravity after the cap.
            Assert.Equal(-2.5f, lowest, 0.01f);
        }

        [Fact]
        public void DiveBlastsEnemiesWithinSixMeters()
        {
            // near is 7.5 m away and far is 9 m, on either side of the six-metre blast radius
            // around where the dive lands.
            var (h, minato, near) = Game.Duel(7.5f);
            CharacterBody far = h.Spawn("LemurianBody", new Vector3(0f, 0f, 9f), TeamIndex.Monster);
            h.Press("jump");
            h.Wait(0.3f);
            h.aimPoint = new Vector3(0f, 0f, 3f);
            h.Press("primary");
            h.Wait(0.5f);
            Assert.True(Game.Logged("state MinatoBody.Body: MinatoMain -> KunaiDive"));
            // 100 − 52 = 48 damage, which is 400% of 12, on the near enemy only.
            Assert.Equal(52f, near.healthComponent.health);
            Assert.Equal(100f, far.healthComponent.health);
            DamageInfo blast = Game.Hits.Single().damageInfo;
            Assert.True(MinatoDamage.IsMark(blast));
            // Removing an upward 500 leaves 800 of force.
            Assert.Equal(800f, (blast.force - Vector3.up * 500f).magnitude, 0.1f);
            Assert.True(Game.Logged("effect: MinatoHiraishinSeal"));
        }

        [Fact]
        public void DiveComesOncePerAirtime()
        {
            Host h = Game.Start();
            h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            // The pillar's top is at y 2 and its face at z 1. The enemy stands on top and the aim
            // points at it.
            Host.Box(new Vector3(0f, 1f, 2f), new Vector3(2f, 2f, 2f));
            h.Spawn("LemurianBody", new Vector3(0f, 2f, 2f), TeamIndex.Monster);
            h.aimPoint = new Vector3(0f, 2.5f, 2f);
            h.Wait(4f);
            h.Press("jump");
            h.Wait(0.45f);
            // The dive meets the enemy on the pillar and ends in mid-air; a held primary cuts the recovery.
            h.Press("primary");
            h.SetButton("primary", true);
            h.Wait(0.35f);
            h.SetButton("primary", false);
            Assert.Equal(48f, Game.Hits[0].damageDealt);
            // The hit of 48 came from the dive, and the held primary moved the Weapon machine into
            // AirKunai.
            Assert.True(Game.Logged("state MinatoBody.Weapon: MinatoPrimary -> AirKunai"));
            h.Wait(1.5f);
            h.Press("jump");
            h.Wait(0.45f);
            h.Press("primary");
            // After landing and jumping again the dive is available once more, giving two entries
            // in total.
            Assert.Equal(2, Game.Lines.Count(l => l.EndsWith("-> KunaiDive")));
        }
    }
}
