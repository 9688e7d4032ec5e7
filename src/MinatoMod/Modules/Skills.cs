/*
 * Builds a body's skill slots in a fixed order. ClearGenericSkills removes the existing ones,
 * CreateGenericSkillWithSkillFamily adds one GenericSkill with an empty family per slot, and the
 * Add*Skills calls append SkillDefs to that family as variants. CreateSkillDef copies a
 * SkillDefInfo onto a new SkillDef, and every created family and def is registered through
 * Content. Each step needs a SkillLocator on the prefab, and the Add calls need their slot to be
 * created first.
 */
using System;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Skills
    {
        /// <summary>
        /// Searches children too, so GenericSkills anywhere under the prefab are removed, not only
        /// those on the root.
        /// </summary>
        internal static void ClearGenericSkills(GameObject prefab)
        {
            foreach (GenericSkill skill in prefab.GetComponentsInChildren<GenericSkill>())
            {
                UnityEngine.Object.DestroyImmediate(skill);
            }

            // Assumes a SkillLocator on the root; without one the next line throws. The slots are
            // cleared so none points at a destroyed skill.
            SkillLocator skillLocator = prefab.GetComponent<SkillLocator>();
            skillLocator.primary = null;
            skillLocator.secondary = null;
            skillLocator.utility = null;
            skillLocator.special = null;
        }

        // One empty family per slot; the Add*Skills calls fill it.
        internal static GenericSkill CreateGenericSkillWithSkillFamily(GameObject prefab, SkillSlot slot)
        {
            // Read before the switch below so the new skill can be put into its slot; a prefab
            // with no SkillLocator throws there.
            SkillLocator skillLocator = prefab.GetComponent<SkillLocator>();
            GenericSkill skill = prefab.AddComponent<GenericSkill>();

            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            // For example a prefab named "MinatoBody" and SkillSlot.Primary give
            // "MinatoBodyPrimaryFamily".
            family.name = prefab.name + slot + "Family";
            // Starts empty rather than null, because AddSkillsToFamily reads variants.Length
            // before resizing.
            family.variants = new SkillFamily.Variant[0];
            skill._skillFamily = family;
            Content.AddSkillFamily(family);

            // A slot outside these four still gets its GenericSkill and family, but no locator
            // field points at it.
            switch (slot)
            {
                case SkillSlot.Primary: skillLocator.primary = skill; break;
                case SkillSlot.Secondary: skillLocator.secondary = skill; break;
                case SkillSlot.Utility: skillLocator.utility = skill; break;
                case SkillSlot.Special: skillLocator.special = skill; break;
            }
            return skill;
        }

        internal static SkillDef CreateSkillDef(SkillDefInfo info) => CreateSkillDef<SkillDef>(info);

        internal static T CreateSkillDef<T>(SkillDefInfo info) where T : SkillDef
        {
            // Every listed field is copied from info as is; any SkillDef field not listed keeps
            // its default.
            T skillDef = ScriptableObject.CreateInstance<T>();

            skillDef.skillName = info.skillName;
            // The Unity object name matches skillName, so the def can be found by that name.
            skillDef.name = info.skillName;
            skillDef.skillNameToken = info.skillNameToken;
            skillDef.skillDescriptionToken = info.skillDescriptionToken;
            skillDef.icon = info.skillIcon;

            skillDef.activationState = info.activationState;
            skillDef.activationStateMachineName = info.activationStateMachineName;
            skillDef.interruptPriority = info.interruptPriority;

            skillDef.baseMaxStock = info.baseMaxStock;
            skillDef.baseRechargeInterval = info.baseRechargeInterval;
            skillDef.rechargeStock = info.rechargeStock;
            skillDef.requiredStock = info.requiredStock;
            skillDef.stockToConsume = info.stockToConsume;

            skillDef.resetCooldownTimerOnUse = info.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = info.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = info.dontAllowPastMaxStocks;
            skillDef.beginSkillCooldownOnSkillEnd = info.beginSkillCooldownOnSkillEnd;
            skillDef.mustKeyPress = info.mustKeyPress;

            skillDef.isCombatSkill = info.isCombatSkill;
            skillDef.canceledFromSprinting = info.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = info.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = info.forceSprintDuringState;

            skillDef.keywordTokens = info.keywordTokens;

            Content.AddSkillDef(skillDef);
            return skillDef;
        }

        /// <summary>
        /// Each reads the locator slot that CreateGenericSkillWithSkillFamily filled; calling one
        /// before that slot exists throws on the null skill.
        /// </summary>
        internal static void AddPrimarySkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().primary, skillDefs);
        internal static void AddSecondarySkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().secondary, skillDefs);
        internal static void AddUtilitySkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().utility, skillDefs);
        internal static void AddSpecialSkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().special, skillDefs);

        private static void AddSkillsToFamily(GenericSkill skill, SkillDef[] skillDefs)
        {
            SkillFamily family = skill.skillFamily;
            // Appends rather than replaces: a family with 1 variant given 2 defs grows to 3,
            // filling indexes 1 and 2.
            int start = family.variants.Length;
            // variants is a field, so Resize can replace it in place through ref.
            Array.Resize(ref family.variants, start + skillDefs.Length);
            for (int i = 0; i < skillDefs.Length; i++)
            {
                family.variants[start + i] = new SkillFamily.Variant { skillDef = skillDefs[i] };
            }
        }
    }
}
