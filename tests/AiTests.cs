/*
 * Checks how an AI-driven Minato picks its skills and that the form key acts only on the human
 * player. Each test starts a hosted game, spawns Minato bodies on opposing teams, and runs
 * simulated time. It then reads the game log or the "Body" state machine to see what happened.
 */
using System.Collections.Generic;
using System.Linq;
using MinatoHost;
using MinatoMod.Forms;
using MinatoMod.Survivors.Minato.KyuubiMode;
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class AiTests
    {
        [Fact]
        public void AiMasterUsesHiraishinSenkoRasenganThenKunaiOnThePlayer()
        {
            Host h = Game.Start();
            h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            // The Monster-team Minato, 40 m away, has no input, so any skill states it enters come
            // from its AI.
            h.Spawn("MinatoBody", new Vector3(0f, 0f, 40f), TeamIndex.Monster);
            h.Wait(7f);
            List<string> lines = Game.Lines.ToList();
            // Gives the index of the first log line where a MinatoBody state machine enters the
            // given state, or -1 if there is none.
            int At(string state) => lines.FindIndex(l => l.StartsWith("state MinatoBody.") && l.EndsWith("-> " + state));
            // Because the comparisons are chained and the first index must be at least 0, a
            // missing later state (-1) also fails the check, so all four states must appear in
            // this order.
            Assert.True(0 <= At("HiraishinCast") && At("HiraishinCast") < At("SenkoChain") && At("SenkoChain") < At("RasenganForm") && At("RasenganForm") < At("KunaiBlow"));
            Assert.True(Game.Logged("damage: MinatoBody -> MinatoBody 16.1"));
        }

        [Fact]
        public void FormKeyFromTheConfigTransformsThePlayerButNeverTheAi()
        {
            var (h, player, _) = Game.Duel(6f, null);
            // The AI stands 500 m away, so it has no target to fight while the keys are tested.
            CharacterBody ai = h.Spawn("MinatoBody", new Vector3(0f, 0f, 500f), TeamIndex.Monster);
            h.Wait(4f);
            FormGauge.Add(player, 30f);
            FormGauge.Add(ai, 30f);
            // X is not the form key, so the player must still be in MinatoMain afterwards.
            Input.Press(KeyCode.X);
            h.Wait(0.1f);
            Assert.IsType<MinatoMain>(EntityStateMachine.FindByCustomName(player.gameObject, "Body").state);
            Input.Press(Game.FormKey);
            h.Wait(0.1f);
            Assert.IsType<KyuubiEnter>(EntityStateMachine.FindByCustomName(player.gameObject, "Body").state);
            // The AI was also given 30 gauge, above the quarter needed, so only the lack of key
            // input keeps it out of the form.
            Assert.IsNotType<KyuubiEnter>(EntityStateMachine.FindByCustomName(ai.gameObject, "Body").state);
        }
    }
}
