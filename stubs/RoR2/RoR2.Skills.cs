// Stand-in for RoR2's skills: SkillDef, SteppedSkillDef, SkillFamily, GenericSkill (stock, recharge, overrides), SkillLocator.
using System.Collections.Generic;
using EntityStates;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.Skills
{
    public partial class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken;
        public string[] keywordTokens;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public bool fullRestockOnAssign = true, resetCooldownTimerOnUse, dontAllowPastMaxStocks, beginSkillCooldownOnSkillEnd, mustKeyPress;
        public bool isCombatSkill, canceledFromSprinting, cancelSprintingOnActivation = true, forceSprintDuringState;

        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;

        public virtual void OnFixedUpdate(GenericSkill skillSlot, float deltaTime) => skillSlot.RunRecharge(deltaTime);

        public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;

        // Ready, and the machine has nothing pending and may be interrupted at this priority.
        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            return IsReady(skillSlot) && machine && !machine.HasPendingState() && machine.CanInterruptState(interruptPriority);
        }

        public virtual void OnExecute(GenericSkill skillSlot)
        {
            skillSlot.stateMachine.SetInterruptState(InstantiateNextState(skillSlot), interruptPriority);
            if (cancelSprintingOnActivation && skillSlot.characterBody) skillSlot.characterBody.isSprinting = false;
            skillSlot.stock -= stockToConsume;
            if (resetCooldownTimerOnUse) skillSlot.rechargeStopwatch = 0f;
        }

        protected virtual EntityState InstantiateNextState(GenericSkill skillSlot) => activationState.Instantiate();

        public partial class BaseSkillInstanceData
        {
        }
    }

    // The step is handed to the new state, then advanced; it resets after the grace.
    public partial class SteppedSkillDef : SkillDef
    {
        public int stepCount = 2;
        public float stepGraceDuration = 0.1f;
        // Kept on the def, so every slot using it shares one timer.
        float stepResetTimer;

        public override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => new InstanceData();

        protected override EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            EntityState state = base.InstantiateNextState(skillSlot);
            if (state is IStepSetter setter) setter.SetStep(((InstanceData)skillSlot.skillInstanceData).step);
            return state;
        }

        public override void OnExecute(GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);
            var data = (InstanceData)skillSlot.skillInstanceData;
            data.step = (data.step + 1) % stepCount;
        }

        public override void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            base.OnFixedUpdate(skillSlot, deltaTime);
            stepResetTimer = skillSlot.CanExecute() ? stepResetTimer + deltaTime : 0f;
            if (stepResetTimer > stepGraceDuration) ((InstanceData)skillSlot.skillInstanceData).step = 0;
        }

        public partial class InstanceData : BaseSkillInstanceData
        {
            public int step;
        }

        public partial interface IStepSetter
        {
            void SetStep(int i);
        }
    }

    public partial class SkillFamily : ScriptableObject
    {
        public Variant[] variants = new Variant[0];
        public SkillDef defaultSkillDef => variants.Length > 0 ? variants[0].skillDef : null;

        public partial struct Variant
        {
            public SkillDef skillDef;
        }
    }
}

namespace RoR2
{
    public enum SkillSlot : int
    {
        None = -1,
        Primary = 0,
        Secondary = 1,
        Utility = 2,
        Special = 3,
    }

    public partial class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
        public GenericSkill[] allSkills { get; private set; } = new GenericSkill[0];

        void Awake() => allSkills = GetComponents<GenericSkill>();

        public GenericSkill GetSkill(SkillSlot skillSlot)
        {
            switch (skillSlot)
            {
                case SkillSlot.Primary: return primary;
                case SkillSlot.Secondary: return secondary;
                case SkillSlot.Utility: return utility;
                case SkillSlot.Special: return special;
                default: return null;
            }
        }

        public void DeductCooldownFromAllSkillsServer(float deduction)
        {
            foreach (GenericSkill skill in allSkills)
            {
                if (skill && skill.stock < skill.maxStock) skill.rechargeStopwatch += deduction;
            }
        }

        public partial struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken;
            public Sprite icon;
        }
    }

    // A skill slot: the family's default skill unless an override of higher priority is set.
    public partial class GenericSkill : MonoBehaviour
    {
        public SkillFamily _skillFamily;
        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef { get; private set; }
        public SkillDef.BaseSkillInstanceData skillInstanceData { get; set; }
        public int stock { get; set; }
        public float rechargeStopwatch { get; set; }
        /// <summary>
        /// maxStock here is the def's base stock only. The game also adds bonus stock granted by
        /// the body.
        /// </summary>
        public int maxStock => skillDef ? skillDef.baseMaxStock : 0;
        /// <summary>
        /// cooldown is the def's base interval only. The game also applies the body's cooldown
        /// scale and flat cooldown reduction.
        /// </summary>
        public float cooldown => skillDef ? skillDef.baseRechargeInterval : 0f;
        public float cooldownRemaining => stock >= maxStock ? 0f : cooldown - rechargeStopwatch;
        public bool mustKeyPress => skillDef && skillDef.mustKeyPress;
        internal CharacterBody characterBody => GetComponent<CharacterBody>();
        internal EntityStateMachine stateMachine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;
        [System.NonSerialized] List<(object source, SkillDef def, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();

        /// <summary>
        /// The slot always starts with the family's first variant. The game picks the variant from
        /// the player's loadout.
        /// </summary>
        void Awake() => Assign(skillFamily ? skillFamily.defaultSkillDef : null);

        void FixedUpdate()
        {
            if (skillDef) skillDef.OnFixedUpdate(this, Time.fixedDeltaTime);
        }

        void Assign(SkillDef def)
        {
            if (def == skillDef) return;
            skillDef = def;
            skillInstanceData = def ? def.OnAssigned(this) : null;
            rechargeStopwatch = 0f;
            stock = def && def.fullRestockOnAssign ? maxStock : Mathf.Min(stock, maxStock);
        }

        public void RunRecharge(float dt)
        {
            if (stock >= maxStock) return;
            rechargeStopwatch += dt;
            if (rechargeStopwatch < cooldown) return;
            stock = Mathf.Min(stock + skillDef.rechargeStock, maxStock);
            rechargeStopwatch = stock >= maxStock ? 0f : rechargeStopwatch - cooldown;
        }

        public bool IsReady() => skillDef && skillDef.IsReady(this);
        public bool CanExecute() => skillDef && skillDef.CanExecute(this);

        public bool ExecuteIfReady()
        {
            if (!CanExecute()) return false;
            skillDef.OnExecute(this);
            return true;
        }

        public void DeductStock(int count) => stock = Mathf.Max(stock - count, 0);
        public void AddOneStock() => stock = Mathf.Min(stock + 1, maxStock);

        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            overrides.Add((source, skillDef, priority));
            Reassign();
        }

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            overrides.Remove((source, skillDef, priority));
            Reassign();
        }

        // The latest of the highest priority wins.
        void Reassign()
        {
            SkillDef chosen = skillFamily ? skillFamily.defaultSkillDef : null;
            SkillOverridePriority best = 0;
            foreach (var o in overrides)
            {
                if (o.priority < best) continue;
                best = o.priority;
                chosen = o.def;
            }
            Assign(chosen);
        }

        public enum SkillOverridePriority
        {
            Upgrade = 2,
        }
    }
}
