using System;
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Forms
{
    // The form's mastery: deal damage with it and it grows a little stronger
    // on every skill for the rest of the run. Forty levels is up to +160%
    // damage.
    //
    // The level lives as a stack count on a hidden buff, so every client
    // sees the server's value on the body. The experience counter itself is
    // plain state on the master.
    public class FormMastery : MonoBehaviour
    {
        /// <summary>
        /// At 0.04 per level, forty levels give the +160% damage; the fill bonus reaches its 0.5
        /// cap at level 40 too.
        /// </summary>
        public const int maxLevel = 40;
        // The share of the health actually removed that becomes experience.
        public const float damageShare = 0.05f;
        // Experience needed for the next level: levelBase + levelStep * level.
        public const float levelBase = 125f;
        public const float levelStep = 75f;
        public const float damagePerLevel = 0.04f;
        public const float fillPerLevel = 0.0125f;
        // The cap of the gauge fill bonus.
        public const float maxFillBonus = 0.5f;

        public static BuffDef levelBuff;

        // Level is derived from experience on every gain.
        public float experience;
        public int level;
        private CharacterMaster master;

        public static void Init()
        {
            levelBuff = Modules.Content.CreateAndAddBuff(typeof(FormMastery).Namespace.Replace(".", "") + "Mastery",
                null, Color.white, true, false);
            levelBuff.isHidden = true;
        }

        public static void AddHooks()
        {
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
        }

        public static int Level(CharacterBody body)
        {
            return body && levelBuff ? body.GetBuffCount(levelBuff) : 0;
        }

        public static float FillScale(CharacterBody body)
            => 1f + Mathf.Min(maxFillBonus, Level(body) * fillPerLevel);

        public static float DamageBonus(int level)
            => level * damagePerLevel;

        /// <summary>
        /// Level 0 needs 125 experience and level 1 needs 200; reaching level 40 takes 63,500 in
        /// total.
        /// </summary>
        public static float Needed(int level)
            => levelBase + levelStep * level;

        public static FormMastery Of(CharacterBody body)
        {
            CharacterMaster master = body ? body.master : null;
            // Experience is kept only on the server; clients get null and read the level from the
            // buff.
            if (!master || !NetworkServer.active) return null;
            FormMastery mastery = master.GetComponent<FormMastery>();
            if (!mastery)
            {
                mastery = master.gameObject.AddComponent<FormMastery>();
                mastery.master = master;
            }
            return mastery;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            // Server-authoritative like the rest of the damage pipeline.
            if (!NetworkServer.active || report == null || report.damageDealt <= 0f
                || !report.victim) return;
            CharacterBody attacker = FormOwner(report.attackerBody);
            // Hits on oneself, directly or through the owner, earn nothing.
            if (!attacker || attacker == report.victimBody || report.attackerBody == report.victimBody) return;
            FormMastery mastery = Of(attacker);
            // Only the health the strike could remove counts, never overkill.
            if (mastery) mastery.Gain(Mathf.Min(report.damageDealt,
                report.combinedHealthBeforeDamage) * damageShare);
        }

        // The damage of a form wearer's minions counts for the wearer.
        private static CharacterBody FormOwner(CharacterBody attacker)
        {
            if (!attacker) return null;
            if (FormController.DefinitionOf(attacker) != null) return attacker;
            CharacterMaster master = attacker.master;
            CharacterMaster owner = master && master.minionOwnership
                ? master.minionOwnership.ownerMaster : null;
            CharacterBody body = owner ? owner.GetBody() : null;
            return FormController.DefinitionOf(body) != null ? body : null;
        }

        private void Gain(float amount)
        {
            // At the level cap further experience is dropped, not stored.
            if (level >= maxLevel) return;
            experience += amount;
            // The loop lets one large gain skip several levels and carries the remainder into the
            // next level.
            while (level < maxLevel && experience >= Needed(level))
            {
                experience -= Needed(level);
                level++;
            }
        }

        // Derived state is reconciled every fixed frame instead of patched
        // at every call site: a cheap compare, and a desync (a buff purged
        // for any reason) heals within one frame.
        private void FixedUpdate()
        {
            if (!NetworkServer.active) return;
            if (!master)
            {
                master = GetComponent<CharacterMaster>();
            }
            CharacterBody body = master ? master.GetBody() : null;
            // The buff is written only while the body has a form, so the level applies only to
            // form wearers.
            if (FormController.DefinitionOf(body) == null) return;
            if (body.GetBuffCount(levelBuff) != level)
            {
                body.SetBuffCount(levelBuff.buffIndex, level);
            }
        }

        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (FormController.DefinitionOf(sender) == null) return;
            // The bonus adds to the damage multiplier together with other additive sources.
            args.damageMultAdd += DamageBonus(Level(sender));
        }

        // The suffix the HUD shows next to the binding ("  Lv12").
        public static string HudSuffix(CharacterBody body)
        {
            int grade = Level(body);
            return grade > 0 ? "  Lv" + grade : "";
        }

        // The mastery line appended to the skill description.
        public static string Tooltip(CharacterBody body, FormDefinition definition)
        {
            int grade = Level(body);
            // Any language name that starts with "es" gets the Spanish text; every other language
            // falls back to English.
            bool spanish = Language.currentLanguageName != null
                && Language.currentLanguageName.StartsWith("es");
            string skill = Language.GetString(definition.descriptionToken);
            int damage = Mathf.RoundToInt(100f * DamageBonus(grade));
            // With the 0.5 cap this never shows more than 50%.
            int fill = Mathf.RoundToInt(100f * (FillScale(body) - 1f));
            string mastery = spanish
                ? $"<style=cIsUtility>Maestría {grade}/{maxLevel}</style>: " +
                    $"<style=cIsDamage>+{damage}% de daño</style> en todo tu kit, transformado o no, " +
                    $"y la barra se llena un {fill}% más rápido. " +
                    "Sube con el daño que haces en la partida."
                : $"<style=cIsUtility>Mastery {grade}/{maxLevel}</style>: " +
                    $"<style=cIsDamage>+{damage}% damage</style> in your whole kit, transformed " +
                    $"or not, and the gauge fills {fill}% faster. " +
                    "It grows with the damage you deal this run.";
            return skill + "\n\n" + mastery;
        }
    }
}
