using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Skills
    {
        internal static void ClearGenericSkills(GameObject prefab) { throw null; }
        internal static GenericSkill CreateGenericSkillWithSkillFamily(GameObject prefab, SkillSlot slot) { throw null; }
        internal static SkillDef CreateSkillDef(SkillDefInfo info) { throw null; }
        internal static T CreateSkillDef<T>(SkillDefInfo info) where T : SkillDef { throw null; }
        internal static void AddPrimarySkills(GameObject prefab, params SkillDef[] skillDefs) { throw null; }
        internal static void AddSecondarySkills(GameObject prefab, params SkillDef[] skillDefs) { throw null; }
        internal static void AddUtilitySkills(GameObject prefab, params SkillDef[] skillDefs) { throw null; }
        internal static void AddSpecialSkills(GameObject prefab, params SkillDef[] skillDefs) { throw null; }
    }
}
