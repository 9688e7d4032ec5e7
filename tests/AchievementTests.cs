/*
 * Checks that a finished game and a boss kill unlock the Minato skins only under the right
 * conditions. Each test starts a hosted game with Game.Start, spawns bodies, and advances time
 * with Step or Wait. It then looks for "unlocked:" lines in the game log.
 */
using MinatoHost;
using RoR2;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class AchievementTests
    {
        [Fact]
        public void AWinOnMonsoonAsMinatoUnlocksTheMasterySkinButRainstormDoesNot()
        {
            Host h = Game.Start();
            h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            h.Step();
            // The first game over is on DifficultyIndex.Normal and must leave the achievement
            // locked; the second, on DifficultyIndex.Hard, must log the unlock.
            h.run.selectedDifficulty = DifficultyIndex.Normal;
            h.run.BeginGameOver(RoR2Content.GameEndings.MainEnding);
            Assert.False(UserProfile.local.HasAchievement("QuaneniaMinatoClearGameMonsoon"));
            h.run.selectedDifficulty = DifficultyIndex.Hard;
            h.run.BeginGameOver(RoR2Content.GameEndings.MainEnding);
            Assert.True(Game.Logged("unlocked: Skins.Quanenia.Minato.Mastery (QuaneniaMinatoClearGameMonsoon)"));
        }

        [Fact]
        public void KillingTheFalseSonUnlocksTheSuitOnlyWhileThePlayerIsMinato()
        {
            Host h = Game.Start();
            // The first Minato is destroyed after 0.1 s, so he is already gone when the 0.2 s wait
            // ends and the False Son is hit for 1000; that kill must log no unlock at all.
            Object.Destroy(h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player).gameObject, 0.1f);
            CharacterBody falseSon = h.Spawn("FalseSonBossBody", new Vector3(0f, 0f, 10f), TeamIndex.Monster);
            h.Wait(0.2f);
            falseSon.healthComponent.TakeDamage(new DamageInfo { damage = 1000f });
            h.Wait(0.5f);
            Assert.False(Game.Logged("unlocked:"));
            // A fresh Minato is alive for the second kill, so this time the suit's unlock line is
            // expected.
            h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            falseSon = h.Spawn("FalseSonBossBody", new Vector3(0f, 0f, 10f), TeamIndex.Monster);
            h.Step();
            falseSon.healthComponent.TakeDamage(new DamageInfo { damage = 1000f });
            h.Wait(0.5f);
            Assert.True(Game.Logged("unlocked: Skins.Quanenia.Minato.FalseSon (QuaneniaMinatoClearMeridianEvent)"));
        }
    }
}
