/*
 * Checks Minato's voice lines through the sound lines the host logs: a skill line on cast, minor
 * lines dropped while another plays, and Hurt gated by hit size and cooldown. It also covers
 * AwakenReady after the form gauge is raised, Death played once, and the lobby line on each
 * mannequin show.
 */
using System.Linq;
using MinatoHost;
using MinatoMod.Forms;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class VoiceTests
    {
        /// <summary>
        /// Matches any variant suffix, so one count covers every take of a line.
        /// </summary>
        private static int Said(string line) => Game.Lines.Count(l => l.StartsWith("sound: Play_Minato_" + line + "_"));

        [Fact]
        public void SenkoSpeaksItsLine()
        {
            var (h, _, _) = Game.Duel();
            h.Press("special");
            h.Wait(0.2f);
            Assert.True(Game.Logged("sound: Play_Minato_Senko_0 (MinatoBody)"));
        }

        [Fact]
        public void ALinePlayingDropsAMinorLineButNotAnImportantOne()
        {
            var (h, minato, _) = Game.Duel(6f, null);
            h.Press("secondary");
            h.Wait(0.4f);
            Assert.Equal(1, Said("Rasengan"));
            // The Rasengan line is still playing, so this minor Hurt line is dropped, while Death
            // below still plays over it.
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 30f });
            h.Step();
            Assert.Equal(0, Said("Hurt"));
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 1000f });
            h.Step();
            Assert.Equal(1, Said("Death"));
        }

        [Fact]
        public void HurtOnABigHitWithACooldownAwakenReadyAndDeathOnce()
        {
            var (h, minato, _) = Game.Duel(6f, null);
            h.Wait(1.1f);
            FormGauge.Add(minato, 30f);
            h.Wait(1.5f);
            Assert.Equal(1, Said("AwakenReady"));
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 19f });
            h.Wait(2f);
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 19f });
            h.Wait(2.5f);
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 18f });
            h.Step();
            // Across the three hits only one Hurt line may play.
            Assert.Equal(1, Said("Hurt"));
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 1000f });
            h.Wait(1f);
            Assert.Equal(1, Said("Death"));
        }

        [Fact]
        public void MannequinSpeaksAQuarterSecondAfterEachShow()
        {
            Host h = Game.Start();
            h.Lobby(true);
            h.Wait(0.2f);
            // Nothing has played 0.2 s after the show, the line has by 0.3 s, and showing again
            // replays it.
            Assert.Equal(0, Said("Lobby"));
            h.Wait(0.1f);
            Assert.Equal(1, Said("Lobby"));
            h.Lobby(false);
            h.Wait(0.5f);
            h.Lobby(true);
            h.Wait(0.5f);
            Assert.Equal(2, Said("Lobby"));
        }
    }
}
