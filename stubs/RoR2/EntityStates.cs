using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Projectile;
using RoR2.Achievements;
using RoR2.CharacterAI;
using EntityStates;
using KinematicCharacterController;
using R2API;
using Object = UnityEngine.Object;

namespace EntityStates
{
    public partial class BaseCharacterMain : EntityStates.BaseState
    {
        public bool hasCharacterDirection;
        public bool hasCharacterMotor;
        public bool hasInputBank;
        public Animator modelAnimator { get; set; }
        public Vector3 estimatedVelocity { get; set; }
    }
    public partial class BaseSkillState : EntityStates.BaseState
    {
    }
    public partial class BaseState : EntityStates.EntityState
    {
        public float attackSpeedStat;
        public float damageStat;
        public float moveSpeedStat;
        public bool isGrounded { get; set; }
        public HitBoxGroup FindHitBoxGroup(string groupName) => throw null;
        public Ray GetAimRay() => throw null;
        public bool RollCrit() => throw null;
        public void StartAimMode(float duration = 2, bool snap = false) => throw null;
    }
    public partial class EntityState
    {
        public EntityStateMachine outer;
        public CharacterBody characterBody { get; set; }
        public CharacterDirection characterDirection { get; set; }
        public CharacterMotor characterMotor { get; set; }
        public GameObject gameObject { get; set; }
        public InputBankTest inputBank { get; set; }
        public SkillLocator skillLocator { get; set; }
        public Transform transform { get; set; }
        public bool isAuthority { get; set; }
        public float age { get; set; }
        public float fixedAge { get; set; }
        public AimAnimator GetAimAnimator() => throw null;
        public virtual InterruptPriority GetMinimumInterruptPriority() => throw null;
        public T GetComponent<T>() where T : Component => throw null;
        public TeamIndex GetTeam() => throw null;
        public Transform FindModelChild(string childName) => throw null;
        public Transform GetModelTransform() => throw null;
        public virtual void FixedUpdate() => throw null;
        public virtual void OnDeserialize(NetworkReader reader) => throw null;
        public virtual void OnEnter() => throw null;
        public virtual void OnExit() => throw null;
        public virtual void OnSerialize(NetworkWriter writer) => throw null;
        public void PlayAnimation(string layerName, string animationStateName) => throw null;
        public void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration) => throw null;
        public void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) => throw null;
        public virtual void Update() => throw null;
    }
    public partial class GenericCharacterMain : EntityStates.BaseCharacterMain
    {
        public Vector3 moveVector;
        public bool jumpInputReceived;
        public virtual void ProcessJump() => throw null;
    }
    public partial class Idle : EntityStates.EntityState
    {
        public Idle() { throw null; }
    }
    public enum InterruptPriority : int
    {
        Any = 0,
        Death = 6,
        PrioritySkill = 2,
        Skill = 1,
    }
    public partial struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType) { throw null; }
    }
    public partial class SpawnTeleporterState : EntityStates.BaseState
    {
    }
    public partial class GenericCharacterDeath : EntityStates.BaseState
    {
    }
}
