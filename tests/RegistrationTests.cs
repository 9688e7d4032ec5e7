/*
 * Confirms that start-up registers exactly one survivor: its body stats, its four skills in slot
 * order with their default variants, a monster master, and its name tokens in English and two
 * Spanish locales.
 */
using System.Linq;
using RoR2;
using Xunit;

namespace MinatoMod.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void PluginRegistersMinatoWithHisStatsSkillsAndMonsterMaster()
        {
            Game.Start();
            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.Single();
            CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            Assert.Equal("MinatoBody", body.name);
            Assert.Equal(BodyCatalog.FindBodyIndex("MinatoBody"), body.bodyIndex);
            // Health 110, regen 1.5, armor 12, damage 12, move speed 7.5 and 2 jumps are compared
            // as one tuple.
            Assert.Equal((110f, 1.5f, 12f, 12f, 7.5f, 2), (body.baseMaxHealth, body.baseRegen, body.baseArmor, body.baseDamage, body.baseMoveSpeed, body.baseJumpCount));
            // A null unlockable means the survivor is open from the start.
            Assert.Null(survivor.unlockableDef);
            Assert.Equal(new[] { "MinatoKunai", "MinatoRasengan", "MinatoHiraishin", "MinatoSenko" },
                survivor.bodyPrefab.GetComponents<GenericSkill>().Select(s => s.skillFamily.variants[0].skillDef.skillName));
            Assert.Equal("MinatoMonsterMaster", MasterCatalog.FindMasterPrefab("MinatoMonsterMaster").name);
        }

        [Fact]
        public void TokensAreGivenInEnglishAndSpanish()
        {
            Game.Start();
            Assert.Equal("Minato", Language.GetString("QUANENIA_MINATO_NAME"));
            Assert.Equal("El Destello Amarillo", Language.GetString("QUANENIA_MINATO_SUBTITLE", "es-419"));
            // Both Spanish locales must return the same subtitle.
            Assert.Equal("El Destello Amarillo", Language.GetString("QUANENIA_MINATO_SUBTITLE", "es-ES"));
            Assert.Equal("Jonin", Language.GetString("QUANENIA_MINATO_SKIN_JONIN_NAME"));
        }
    }
}
