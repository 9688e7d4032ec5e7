/*
 * Checks wall climbing, the ledge hop, climbing after a skill, sprint afterimages and launch
 * flight. Each test places boxes with Host.Box, holds inputs for fixed spans, and samples motor
 * and direction state. Every climb distance is ClimbSpeed times the measured span, so a change to
 * sprint speed or the climb factor must be mirrored in that constant.
 */
using System;
using System.Collections.Generic;
using MinatoHost;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class MovementTests
    {
        // 1.25 x sprint speed (7.5 x 1.45).
        const float ClimbSpeed = 13.59375f;

        [Fact]
        public void HeldJumpClimbsAWallAndRunsAlongItFacingIt()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            // The wall is 40 wide and 20 tall, with its face 1.5 m ahead, so holding forward
            // reaches it almost at once.
            Host.Box(new Vector3(0f, 10f, 2f), new Vector3(40f, 20f, 1f));
            h.move = Vector3.forward;
            h.SetButton("jump", true);
            // The first 0.3 s lets him reach the wall and begin climbing. The next 0.25 s should
            // rise 13.59 × 0.25 ≈ 3.40 m.
            h.Wait(0.3f);
            Vector3 from = minato.footPosition;
            h.Wait(0.25f);
            Assert.Equal(ClimbSpeed * 0.25f, minato.footPosition.y - from.y, 0.05f);

            // Moving sideways along the wall, he should cover the same 3.40 m in x while his
            // height changes by no more than 0.01.
            h.move = Vector3.right;
            h.Wait(0.5f);
            from = minato.footPosition;
            h.Wait(0.25f);
            // Less the air drag of the motor, which the climb overrides each tick.
            Assert.Equal(ClimbSpeed * 0.25f, minato.footPosition.x - from.x, 0.1f);
            Assert.Equal(from.y, minato.footPosition.y, 0.01f);
            // His facing stays +z, toward the wall, even though the move input now points along x.
            Assert.Equal(1f, minato.characterDirection.forward.z, 0.001f);

            // An air jump against the wall is swallowed.
            h.move = Vector3.zero;
            h.SetButton("jump", false);
            h.Step();
            h.Press("jump");
            // The count stays at 1 after the fresh jump press, which shows the press on the wall
            // added no air jump.
            Assert.Equal(1, minato.characterMotor.jumpCount);
        }

        [Fact]
        public void ClimbingOverTheTopGivesALedgeHop()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            // The box's top is at y 3 and its face at z 1.5. He climbs until his feet pass y 2,
            // with the loop capped at 60 steps so a stuck climb fails rather than hangs.
            Host.Box(new Vector3(0f, 1.5f, 11.5f), new Vector3(10f, 3f, 20f));
            h.move = Vector3.forward;
            h.SetButton("jump", true);
            for (int i = 0; i < 60 && minato.footPosition.y < 2f; i++) h.Step();
            // Climb speed up (less one tick of gravity), half the move speed on into the wall.
            Assert.Equal(ClimbSpeed - 0.5f, minato.characterMotor.velocity.y, 0.01f);
            Assert.InRange(minato.characterMotor.velocity.z, 3.75f, 4.5f);
            h.Wait(1f);
            // A second later he stands on the top at y 3, so the hop carried him over the ledge.
            Assert.Equal(3f, minato.footPosition.y, 0.01f);
        }

        [Fact]
        public void ClimbResumesAfterASkillWithoutFacingTheWall()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            Host.Box(new Vector3(0f, 10f, 2f), new Vector3(40f, 20f, 1f));
            h.move = Vector3.forward;
            h.SetButton("jump", true);
            h.Wait(0.3f);
            h.move = Vector3.zero;
            // A Rasengan dash into the wall takes the Body machine; then he looks away.
            h.Press("secondary");
            h.Wait(0.3f);
            // The aim is turned behind him, away from the wall, while the dash hands control back
            // to MinatoMain.
            h.aimPoint = new Vector3(0f, 3f, -10f);
            h.Wait(1f);
            Assert.True(Game.Logged("state MinatoBody.Body: RasenganDash -> MinatoMain"));
            Assert.InRange(minato.footPosition.y, 1.5f, 5f);
            // He stays on the wall between 1.5 and 5 m up, still facing +z, so climbing resumed
            // without the aim pointing at the wall.
            Assert.Equal(1f, minato.characterDirection.forward.z, 0.001f);
        }

        [Fact]
        public void SprintingLeavesShortLivedAfterimagesUnlessCloaked()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            h.SetButton("sprint", true);
            h.move = Vector3.forward;
            var seen = new HashSet<Afterimage>();
            int most = 0;
            for (int i = 0; i < 60; i++)
            {
                h.Step();
                Afterimage[] now = UnityEngine.Object.FindObjectsOfType<Afterimage>();
                seen.UnionWith(now);
                // The loop tracks every afterimage ever seen and the most that exist at once.
                most = Math.Max(most, now.Length);
            }
            // One every 0.16 s (each 10th frame), each lasting 0.28 s.
            Assert.Equal(6, seen.Count);
            // 60 frames at one afterimage per 10 gives 6. A 0.28 s life is about 17 frames, so a
            // second one appears before the first ends, but never a third.
            Assert.Equal(2, most);

            // Raising invisibilityCount cloaks the model. Half a second is longer than an
            // afterimage lives, so an empty scene shows none were spawned after that point.
            minato.modelLocator.modelTransform.GetComponent<CharacterModel>().invisibilityCount = 1;
            h.Wait(0.5f);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Afterimage>());
        }

        [Fact]
        public void LaunchFlightIgnoresFallDamageUntilTheLanding()
        {
            var (h, minato, _) = Game.Duel(enemyName: null);
            h.Press("jump");
            h.Wait(0.3f);
            // A primary while airborne, aimed at the ground 3 m ahead, starts the flight.
            h.aimPoint = new Vector3(0f, 0f, 3f);
            h.Press("primary");
            for (int i = 0; i < 60 && !minato.characterMotor.isGrounded; i++)
            {
                // Every airborne step must carry both the fall-damage flag and the 0.25 air
                // control.
                Assert.True(minato.bodyFlags.HasFlag(CharacterBody.BodyFlags.IgnoreFallDamage));
                Assert.Equal(0.25f, minato.characterMotor.airControl);
                h.Step();
            }
            // One extra step after touchdown gives the landing time to clear the flag.
            h.Step();
            Assert.True(minato.characterMotor.isGrounded);
            Assert.False(minato.bodyFlags.HasFlag(CharacterBody.BodyFlags.IgnoreFallDamage));
        }
    }
}
