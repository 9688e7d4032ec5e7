/*
 * Decides whether any of the four skill slots has a usable press; KunaiDive uses this to cut its
 * recovery short. It also resets the Weapon state machine to idle when that machine is mid-combo.
 */
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    internal static class SkillCancel
    {
        public static bool Requested(SkillLocator skills, InputBankTest inputs, bool heldCounts)
        {
            if (!skills || !inputs)
            {
                return false;
            }

            return Wants(skills.primary, inputs.skill1, heldCounts)
                || Wants(skills.secondary, inputs.skill2, heldCounts)
                || Wants(skills.utility, inputs.skill3, heldCounts)
                || Wants(skills.special, inputs.skill4, heldCounts);
        }

        static bool Wants(GenericSkill skill, InputBankTest.ButtonState button, bool heldCounts)
        {
            if (!skill || !button.down)
            {
                return false;
            }

            // A press already claimed elsewhere only counts when held input is allowed and the
            // skill does not need a fresh key press.
            if (button.hasPressBeenClaimed && (skill.mustKeyPress || !heldCounts))
            {
                return false;
            }

            return skill.IsReady();
        }

        public static void CancelCombo(GameObject body)
        {
            EntityStateMachine weapon = EntityStateMachine.FindByCustomName(body, "Weapon");

            // A Weapon machine already in its main state is left alone.
            if (weapon && !weapon.IsInMainState())
            {
                weapon.SetState(new EntityStates.Idle());
            }
        }
    }
}
