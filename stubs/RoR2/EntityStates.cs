// Stand-in for RoR2's entity states: EntityStateMachine, EntityState, BaseState, the character main state, spawn and death.
using System;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    // Runs one state at a time; a next state set now takes over at the start of the next tick.
    public partial class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state { get; private set; }
        EntityState nextState;

        internal CharacterBody body;
        internal CharacterMotor motor;
        internal CharacterDirection direction;
        internal InputBankTest inputBank;
        internal SkillLocator skillLocator;
        internal ModelLocator modelLocator;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            motor = GetComponent<CharacterMotor>();
            direction = GetComponent<CharacterDirection>();
            inputBank = GetComponent<InputBankTest>();
            skillLocator = GetComponent<SkillLocator>();
            modelLocator = GetComponent<ModelLocator>();
        }

        // A fresh body's Body machine starts in the body's preferred initial state when it has one.
        void Start()
        {
            if (state != null || nextState != null) return;
            SerializableEntityStateType first = initialStateType;
            if (customName == "Body" && body && body.preferredInitialStateType.stateType != null) first = body.preferredInitialStateType;
            SetState(first.Instantiate());
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return Array.Find(gameObject.transform.GetComponents<EntityStateMachine>(), m => m.customName == customName);
        }

        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            EntityState old = state;
            old?.OnExit();
            state = newState;
            Engine.Log($"state {Util.Name(this)}.{customName}: {old?.GetType().Name ?? "none"} -> {newState.GetType().Name}");
            newState.OnEnter();
        }

        public void SetNextState(EntityState newNextState)
        {
            newNextState.outer = this;
            nextState = newNextState;
        }

        public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());

        internal bool CanInterruptState(InterruptPriority interruptPriority)
        {
            EntityState current = nextState ?? state;
            return current == null || current.GetMinimumInterruptPriority() <= interruptPriority;
        }

        internal bool HasPendingState() => nextState != null;

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (!CanInterruptState(interruptPriority)) return false;
            SetNextState(newNextState);
            return true;
        }

        public bool IsInMainState() => state != null && state.GetType() == mainStateType.stateType;

        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        void Update()
        {
            if (nextState != null) SetState(nextState);
            state?.Update();
        }

        void OnDestroy() => state?.OnExit();
    }
}

namespace EntityStates
{
    public partial struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
        public Type stateType { get; set; }
        internal EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType);
    }

    public enum InterruptPriority : int
    {
        Any = 0,
        Skill = 1,
        PrioritySkill = 2,
        Death = 6,
    }

    public partial class EntityState
    {
        public EntityStateMachine outer;
        public float age { get; set; }
        public float fixedAge { get; set; }

        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        public bool isAuthority => !characterBody || characterBody.hasEffectiveAuthority;
        public CharacterBody characterBody => outer.body;
        public CharacterMotor characterMotor => outer.motor;
        public CharacterDirection characterDirection => outer.direction;
        public InputBankTest inputBank => outer.inputBank;
        public SkillLocator skillLocator => outer.skillLocator;
        public ModelLocator modelLocator => outer.modelLocator;

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        public virtual void Update() => age += Time.deltaTime;

        public virtual void OnSerialize(NetworkWriter writer)
        {
        }

        public virtual void OnDeserialize(NetworkReader reader)
        {
        }

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        public T GetComponent<T>() where T : Component => outer.GetComponent<T>();

        public TeamIndex GetTeam() => characterBody && characterBody.teamComponent ? characterBody.teamComponent.teamIndex : TeamIndex.None;

        public Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;

        public Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        public AimAnimator GetAimAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<AimAnimator>() : null;
        }

        public Transform FindModelChild(string childName)
        {
            Transform model = GetModelTransform();
            ChildLocator locator = model ? model.GetComponent<ChildLocator>() : null;
            return locator ? locator.FindChild(childName) : null;
        }

        // The camera that watches this body kicks by an amount in each range.
        public void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
            foreach (CameraRigController rig in CameraRigController.readOnlyInstancesList)
            {
                if (rig.target == gameObject) rig.AddRecoil(UnityEngine.Random.Range(verticalMin, verticalMax), UnityEngine.Random.Range(horizontalMin, horizontalMax));
            }
        }

        public void PlayAnimation(string layerName, string animationStateName)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.Play(animationStateName, animator.GetLayerIndex(layerName), 0f);
        }

        /// <summary>
        /// The crossfadeDuration is ignored and the state starts at once, unlike RoR2, which blends
        /// into it over that time.
        /// </summary>
        public void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration) => PlayAnimation(layerName, animationStateName);

        /// <summary>
        /// The rate parameter is always set to 1, and duration and crossfadeDuration are ignored,
        /// whereas RoR2 scales the rate so the clip fits duration and blends into it.
        /// </summary>
        public void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.SetFloat(playbackRateParam, 1f);
            PlayAnimation(layerName, animationStateName);
        }
    }

    public partial class BaseState : EntityState
    {
        public float damageStat, attackSpeedStat = 1f, moveSpeedStat;
        public bool isGrounded => characterMotor && characterMotor.isGrounded;

        public override void OnEnter()
        {
            base.OnEnter();
            if (!characterBody) return;
            damageStat = characterBody.damage;
            attackSpeedStat = characterBody.attackSpeed;
            moveSpeedStat = characterBody.moveSpeed;
        }

        public Ray GetAimRay() => inputBank ? new Ray(inputBank.aimOrigin, inputBank.aimDirection) : new Ray(transform.position, transform.forward);

        public bool RollCrit() => characterBody && characterBody.RollCrit();

        // The body turns to the aim and keeps facing it for the duration.
        public void StartAimMode(float duration = 2, bool snap = false)
        {
            Vector3 aim = GetAimRay().direction;
            if (characterDirection)
            {
                if (snap) characterDirection.forward = aim;
                else characterDirection.moveVector = aim;
            }
            if (characterBody) characterBody.SetAimTimer(duration);
        }

        public HitBoxGroup FindHitBoxGroup(string groupName)
        {
            Transform model = GetModelTransform();
            return model ? Array.Find(model.GetComponents<HitBoxGroup>(), g => g.groupName == groupName) : null;
        }
    }

    public partial class BaseSkillState : BaseState
    {
    }

    public partial class BaseCharacterMain : BaseState
    {
        public bool hasCharacterMotor, hasCharacterDirection, hasInputBank;
        public Animator modelAnimator { get; private set; }
        public Vector3 estimatedVelocity { get; private set; }
        Vector3 lastPosition;

        public override void OnEnter()
        {
            base.OnEnter();
            modelAnimator = GetModelAnimator();
            hasCharacterMotor = characterMotor;
            hasCharacterDirection = characterDirection;
            hasInputBank = inputBank;
            lastPosition = transform.position;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            estimatedVelocity = (transform.position - lastPosition) / Time.fixedDeltaTime;
            lastPosition = transform.position;
        }
    }

    // Each tick: moves, sprints and jumps from the input bank, and fires the skills whose buttons are down.
    public partial class GenericCharacterMain : BaseCharacterMain
    {
        public Vector3 moveVector;
        public bool jumpInputReceived;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || !hasInputBank) return;
            moveVector = inputBank.moveVector;
            jumpInputReceived = inputBank.jump.justPressed;

            if (hasCharacterMotor) characterMotor.moveDirection = moveVector;
            if (hasCharacterDirection) characterDirection.moveVector = characterBody.shouldAim ? inputBank.aimDirection : moveVector;
            characterBody.isSprinting = inputBank.sprint.down && moveVector.sqrMagnitude > 0.01f;
            ProcessJump();

            if (!skillLocator) return;
            HandleSkill(skillLocator.primary, ref inputBank.skill1);
            HandleSkill(skillLocator.secondary, ref inputBank.skill2);
            HandleSkill(skillLocator.utility, ref inputBank.skill3);
            HandleSkill(skillLocator.special, ref inputBank.skill4);
        }

        // A skill that must be pressed fires once per press; others fire whenever ready while held.
        static void HandleSkill(GenericSkill skill, ref InputBankTest.ButtonState button)
        {
            if (!skill || !button.down || (skill.mustKeyPress && button.hasPressBeenClaimed)) return;
            if (skill.ExecuteIfReady()) button.hasPressBeenClaimed = true;
        }

        public virtual void ProcessJump()
        {
            if (!hasCharacterMotor || !jumpInputReceived || characterMotor.jumpCount >= characterBody.maxJumpCount) return;
            Vector3 flat = new Vector3(characterMotor.moveDirection.x, 0f, characterMotor.moveDirection.z).normalized;
            characterMotor.velocity = flat * characterBody.moveSpeed + Vector3.up * characterBody.jumpPower;
            characterMotor.Motor.ForceUnground();
            characterMotor.jumpCount++;
        }
    }

    public partial class Idle : EntityState
    {
    }

    // A short arrival, then the main state.
    public partial class SpawnTeleporterState : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= 1f) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    // The body stops where it fell and is removed a few seconds later.
    public partial class GenericCharacterDeath : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            if (characterMotor) characterMotor.moveDirection = Vector3.zero;
            // The body goes limp: the model's ragdoll, if it has one, takes over.
            Transform model = GetModelTransform();
            RagdollController ragdoll = model ? model.GetComponent<RagdollController>() : null;
            if (ragdoll) ragdoll.BeginRagdoll(Vector3.zero);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= 4f) UnityEngine.Object.Destroy(gameObject);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
