/*
 * Covers presentation rather than combat: skin order and locks, the spawn intro's hiding,
 * shielding and camera hand-off, the death state and ragdoll rig, boot warnings for absent assets,
 * form sound fallbacks, and the Hiraishin HUD rings and label. Some tests read the private markers
 * field by reflection, and one finds the label by the object name HiraishinLabel, so renaming
 * either breaks them. Intro timings are bracketed with one check just before each boundary and one
 * just after.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using MinatoHost;
using MinatoMod.Forms;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace MinatoMod.Tests
{
    public class PresentationTests
    {
        [Fact]
        public void SkinsAreJoninThenMasteryAndSuitLockedByTheirAchievements()
        {
            Host h = Game.Start();
            CharacterBody minato = h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            h.Step();
            ModelSkinController skins = minato.modelLocator.modelTransform.GetComponent<ModelSkinController>();
            Assert.Equal(0, skins.currentSkinIndex);
            // The first skin has no unlockable and is open from the start. The other two are
            // locked behind the named achievements.
            Assert.Equal(new[] { null, "Skins.Quanenia.Minato.Mastery", "Skins.Quanenia.Minato.FalseSon" }, skins.skins.Select(s => s.unlockableDef?.cachedName));
            // Assert.Same requires the skin to hold the catalog's own def, not an equal copy.
            Assert.Same(UnlockableCatalog.GetUnlockableDef("Skins.Quanenia.Minato.FalseSon"), skins.skins[2].unlockableDef);
            // The display prefab must carry the same skin list, so the character select screen
            // matches the body.
            Assert.Equal(skins.skins, SurvivorCatalog.allSurvivorDefs.Single().displayPrefab.GetComponentInChildren<ModelSkinController>(true).skins);
            skins.ApplySkin(2);
            // Worn names the renderers in use after skin 2 is applied.
            Assert.Equal(new[] { "MinatoSkinBody", "MinatoEyes", "MinatoKunai" }, MinatoSkins.Worn(minato));
        }

        [Fact]
        public void IntroHidesAndShieldsHimUnderItsCameraUntil3_7Seconds()
        {
            Host h = Game.Start();
            CharacterBody minato = h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            EntityStateMachine bodyMachine = EntityStateMachine.FindByCustomName(minato.gameObject, "Body");
            CharacterModel model = minato.modelLocator.modelTransform.GetComponent<CharacterModel>();
            // At 0.9 s he is hidden, invincible and under the intro camera. By 1.1 s the model is
            // shown again.
            h.Wait(0.9f);
            Assert.Equal(1, model.invisibilityCount);
            Assert.True(minato.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.True(CameraRigController.readOnlyInstancesList[0].hasOverride);
            h.Wait(0.2f);
            Assert.Equal(0, model.invisibilityCount);
            // 1.1 + 2.55 = 3.65 s is still the intro, and 3.75 s is MinatoMain, so the switch
            // falls between them along with the buff's removal.
            h.Wait(2.55f);
            Assert.IsType<MinatoIntro>(bodyMachine.state);
            h.Wait(0.1f);
            Assert.IsType<MinatoMain>(bodyMachine.state);
            Assert.False(minato.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.True(Game.Logged("sound: Play_Minato_Intro_0 (MinatoBody)"));
            Assert.True(Game.Logged("camera: back behind the body over 0.6 s"));
        }

        [Fact]
        public void IntroWaitsForTheFadeAndInputCutsItOnlyAfter1_3Seconds()
        {
            Host h = Game.Start();
            // A nonzero fade count stands for a screen still fading. It is static, so the finally
            // block resets it for the tests that follow.
            FadeToBlackManager.fadeCount = 1;
            try
            {
                CharacterBody minato = h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
                EntityStateMachine bodyMachine = EntityStateMachine.FindByCustomName(minato.gameObject, "Body");
                h.move = Vector3.forward;
                h.Wait(2f);
                // After 2 s with the fade still on, he stays hidden, so the intro has not begun
                // its reveal.
                Assert.Equal(1, minato.modelLocator.modelTransform.GetComponent<CharacterModel>().invisibilityCount);
                FadeToBlackManager.fadeCount = 0;
                h.Wait(1.25f);
                // Move is held throughout. Once the fade clears, the intro lasts past 1.25 s and
                // ends by 1.35 s, cut short by that input rather than running to 3.7 s.
                Assert.IsType<MinatoIntro>(bodyMachine.state);
                h.Wait(0.1f);
                Assert.IsType<MinatoMain>(bodyMachine.state);
            }
            finally { FadeToBlackManager.fadeCount = 0; }
        }

        [Fact]
        public void DeathIsTheCommandoDeathWithARagdollOnTheModel()
        {
            var (h, minato, _) = Game.Duel(6f, null);
            // 1000 damage is far beyond the 110 base health, so a single step is enough to reach
            // the death state.
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 1000f });
            h.Step();
            Assert.IsType<EntityStates.Commando.DeathState>(EntityStateMachine.FindByCustomName(minato.gameObject, "Body").state);
            Assert.NotNull(minato.modelLocator.modelTransform.GetComponent<RagdollController>());
            // The spawned model has no ragdoll bones, which the log reports instead of failing.
            Assert.Contains(Game.Lines, l => l.StartsWith("ragdoll begins: mdlMinato") && l.EndsWith("has no bones to go limp"));
        }

        [Fact]
        public void RagdollGivesElevenBonesKinematicBodiesJoinedToTheirParents()
        {
            Game.Start();
            var model = new GameObject("mdl");
            // Seventeen children are given bone names. Setup keeps eleven of them, with pelvis
            // first as the root.
            foreach (string bone in new[] { "pelvis", "spine", "spine1", "neck", "head", "l upperarm", "l forearm", "l hand", "r upperarm", "r forearm", "r hand", "l thigh", "l calf", "l foot", "r thigh", "r calf", "r foot" })
                new GameObject("2fou00t0 " + bone).transform.SetParent(model.transform, false);
            MinatoMod.Modules.Ragdoll.Setup(model);
            Transform[] bones = model.GetComponent<RagdollController>().bones;
            Assert.Equal(11, bones.Length);
            Assert.Equal("2fou00t0 pelvis", bones[0].name);
            // Every bone starts kinematic with its collider off, so the rig stays inert until it
            // is used.
            Assert.All(bones, b => Assert.True(b.GetComponent<Rigidbody>().isKinematic && !b.GetComponent<Collider>().enabled));
            Assert.Equal(10, bones.Count(b => b.GetComponent<CharacterJoint>()));
            // Every bone except the root gets a joint. The third bone is joined to the second's
            // Rigidbody, each to its parent in the chain.
            Assert.Same(bones[1].GetComponent<Rigidbody>(), bones[2].GetComponent<CharacterJoint>().connectedBody);
        }

        [Fact]
        public void StartupWarnsThatTheBanksAndDynamicBoneAreMissing()
        {
            Game.Start();
            Assert.Contains("sound bank Minato_Voices.bnk is not in the mod", Game.BootLog);
            Assert.Contains("sound bank Minato_Sfx.bnk is not in the mod", Game.BootLog);
            Assert.Contains("the game's DynamicBone wasn't found: Minato's cloak won't sway", Game.BootLog);
        }

        [Fact]
        public void FormSoundsFallBackToTheGamesWithoutTheSfxBank()
        {
            var (h, minato, _) = Game.Duel(6f, null);
            // Both banks are still requested by name even though neither is shipped, per the boot
            // warnings tested above.
            Assert.Equal(new[] { "Minato_Voices", "Minato_Sfx" }, minato.GetComponent<RoR2.WwiseUtils.SoundbankLoader>().soundbankStrings);
            // The gauge gets 30 so the first press has enough to enter the form. The second press,
            // a second later, leaves it.
            FormGauge.Add(minato, 30f);
            Input.Press(Game.FormKey);
            h.Wait(1f);
            Input.Press(Game.FormKey);
            h.Wait(0.5f);
            Assert.True(Game.Logged("sound: Play_voidman_transform (MinatoBody)"));
            Assert.True(Game.Logged("sound: Play_voidman_transform_return (MinatoBody)"));
            // Both transitions fall back to the game's voidman sounds, and no Kcm sound is played.
            Assert.False(Game.Logged("Play_Minato_Kcm"));
        }

        [Fact]
        public void RingsFollowWhatTheUtilityWouldTakeForTheLivingPlayerOnly()
        {
            var (h, minato, near) = Game.Duel(20f);
            // far is about 153 m away and beyond is 300 m behind, so only the 20 m enemy lies
            // within reach.
            CharacterBody far = h.Spawn("LemurianBody", new Vector3(30f, 0f, 150f), TeamIndex.Monster);
            CharacterBody beyond = h.Spawn("LemurianBody", new Vector3(0f, 0f, -300f), TeamIndex.Monster);
            foreach (CharacterBody enemy in new[] { near, far, beyond }) enemy.AddTimedBuff(MinatoBuffs.markBuff, 8f);
            var indicator = minato.GetComponent<HiraishinIndicator>();
            var markers = (IDictionary)typeof(HiraishinIndicator).GetField("markers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(indicator);
            h.Step();
            // Only the near enemy counts: Ready with its one seal, and a single ring marker.
            Assert.Equal((HiraishinIndicator.Aim.Ready, 1), (indicator.aim, indicator.seals));
            Assert.Single(markers);
            h.aimPoint = new Vector3(-40f, 1f, 0f);
            h.Press("utility");
            h.Wait(0.1f);
            // Once a kunai is in flight, the aim reads Catch, matching what a second utility press
            // would do.
            Assert.Equal(HiraishinIndicator.Aim.Catch, indicator.aim);
            minato.healthComponent.TakeDamage(new DamageInfo { damage = 1000f });
            h.Step();
            // After his death the aim falls to None and every marker is removed.
            Assert.Equal((HiraishinIndicator.Aim.None, 0), (indicator.aim, markers.Count));
        }

        [Fact]
        public void AimLabelNamesTheJumpItsReachAndSealsOrSaysOutOfReach()
        {
            var (h, minato, enemy) = Game.Duel(20f);
            enemy.AddTimedBuff(MinatoBuffs.markBuff, 8f);
            enemy.AddTimedBuff(MinatoBuffs.markBuff, 8f);
            h.Step();
            TextMeshProUGUI label = HUD.readOnlyInstanceList[0].GetComponentsInChildren<TextMeshProUGUI>(true).Single(t => t.name == "HiraishinLabel");
            // The label shows the target's distance (20 m) and its two seals.
            Assert.Equal("HIRAISHIN  ·  20 m  ·  ×2", label.text);
            enemy.transform.position = new Vector3(0f, 0.9f, 120f);
            h.aimPoint = new Vector3(0f, 1f, 120f);
            h.Step();
            // At 120 m the label switches to OUT OF REACH in a dim grey but keeps the seal count.
            Assert.Equal("OUT OF REACH  ·  120 m  ·  ×2", label.text);
            Assert.Equal(new Color(0.62f, 0.64f, 0.7f, 0.8f), label.color);
            enemy.healthComponent.TakeDamage(new DamageInfo { damage = 1000f });
            h.Step();
            // With the target dead, the label object is turned off.
            Assert.False(label.gameObject.activeSelf);
        }
    }
}
