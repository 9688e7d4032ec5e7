using RoR2;
using RoR2.Skills;

namespace MinatoMod.Modules
{
    // A SteppedSkillDef that keeps its step in the slot's own instance data and resets it
    // once the skill has stayed ready past the grace duration.
    public class SlotSteppedSkillDef : SteppedSkillDef
    {
        public class SlotData : InstanceData
        {
            public float resetTimer;
        }

        public override SkillDef.BaseSkillInstanceData OnAssigned(GenericSkill skillSlot)
        {
            // Each slot gets its own step and reset timer instead of sharing them.
            return new SlotData();
        }

        public override void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            if (!(skillSlot.skillInstanceData is SlotData instanceData))
            {
                // Instance data of any other type gets the base behaviour.
                base.OnFixedUpdate(skillSlot, deltaTime);
                return;
            }

            // The step is saved before the base call and restored after it.
            int stepBefore = instanceData.step;
            // This way only the grace reset below can change the step.
            base.OnFixedUpdate(skillSlot, deltaTime);
            instanceData.step = stepBefore;

            // The timer runs only while the skill can execute and restarts on any tick when it
            // cannot. For example, with a grace of 0.5 and ticks of 0.02, 26 ready ticks reach
            // 0.52 and reset the step.
            instanceData.resetTimer = skillSlot.CanExecute() ? instanceData.resetTimer + deltaTime : 0f;
            if (instanceData.resetTimer > stepGraceDuration) instanceData.step = 0;
        }
    }
}
