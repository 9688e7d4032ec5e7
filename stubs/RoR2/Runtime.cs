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

namespace RoR2
{
    public partial class AimAnimator : UnityEngine.MonoBehaviour
    {
    }
    public enum AttackerFiltering : int
    {
        NeverHitSelf = 2,
    }
    public partial class BlastAttack
    {
        public AttackerFiltering attackerFiltering;
        public BlastAttack.FalloffModel falloffModel;
        public DamageTypeCombo damageType;
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public Vector3 bonusForce;
        public Vector3 position;
        public bool crit;
        public float baseDamage;
        public float baseForce;
        public float procCoefficient;
        public float radius;
        public BlastAttack() { throw null; }
        public BlastAttack.Result Fire() => throw null;
        public enum FalloffModel : int
        {
            None = 0,
        }
        public partial struct Result
        {
        }
    }
    public partial class BuffDef : UnityEngine.ScriptableObject
    {
        public bool isHidden;
        public BuffIndex buffIndex { get; set; }
    }
    public partial class BullseyeSearch
    {
        public BullseyeSearch.SortMode sortMode;
        public TeamMask teamMaskFilter;
        public Vector3 searchDirection;
        public Vector3 searchOrigin;
        public bool filterByLoS;
        public float maxAngleFilter;
        public float maxDistanceFilter;
        public BullseyeSearch() { throw null; }
        public IEnumerable<HurtBox> GetResults() => throw null;
        public void FilterOutGameObject(GameObject gameObject) => throw null;
        public void RefreshCandidates() => throw null;
        public enum SortMode : int
        {
            Angle = 2,
            Distance = 1,
        }
    }
    public partial class CharacterBody : UnityEngine.MonoBehaviour
    {
        public CharacterBody.BodyFlags bodyFlags;
        public SerializableEntityStateType preferredInitialStateType;
        public float sprintingSpeedMultiplier;
        public BodyIndex bodyIndex { get; set; }
        public CharacterDirection characterDirection { get; set; }
        public CharacterMaster master { get; set; }
        public CharacterMotor characterMotor { get; set; }
        public HealthComponent healthComponent { get; set; }
        public HurtBox mainHurtBox { get; set; }
        public ModelLocator modelLocator { get; set; }
        public static ReadOnlyCollection<CharacterBody> readOnlyInstancesList { get; set; }
        public SkillLocator skillLocator { get; set; }
        public TeamComponent teamComponent { get; set; }
        public Vector3 corePosition { get; set; }
        public Vector3 footPosition { get; set; }
        public bool hasEffectiveAuthority { get; set; }
        public bool isBoss { get; set; }
        public bool isChampion { get; set; }
        public bool isElite { get; set; }
        public bool isPlayerControlled { get; set; }
        public bool isSprinting { get; set; }
        public bool shouldAim { get; set; }
        public float damage { get; set; }
        public float moveSpeed { get; set; }
        public float radius { get; set; }
        public bool HasBuff(BuffDef buffDef) => throw null;
        public bool RollCrit() => throw null;
        public int GetBuffCount(BuffDef buffDef) => throw null;
        public void AddBuff(BuffDef buffDef) => throw null;
        public void AddTimedBuff(BuffDef buffDef, float duration) => throw null;
        public void ClearTimedBuffs(BuffDef buffDef) => throw null;
        public void RemoveBuff(BuffDef buffDef) => throw null;
        public void SetBuffCount(BuffIndex buffType, int newCount) => throw null;
        [System.Flags] public enum BodyFlags : uint
        {
            IgnoreFallDamage = 1,
        }
    }
    public partial class CharacterDeathBehavior : UnityEngine.MonoBehaviour
    {
        public SerializableEntityStateType deathState;
    }
    public partial class CharacterDirection : UnityEngine.MonoBehaviour
    {
        public Vector3 moveVector;
        public float turnSpeed;
        public Vector3 forward { get; set; }
    }
    public partial struct CharacterGravityParameters
    {
        public int channeledAntiGravityGranterCount;
    }
    public partial class CharacterMaster : UnityEngine.MonoBehaviour
    {
        public MinionOwnership minionOwnership { get; set; }
        public PlayerCharacterMasterController playerCharacterMasterController { get; set; }
        public CharacterBody GetBody() => throw null;
    }
    public partial class CharacterMotor : UnityEngine.MonoBehaviour
    {
        public CapsuleCollider capsuleCollider;
        public KinematicCharacterMotor Motor;
        public Vector3 moveDirection;
        public Vector3 rootMotion;
        public Vector3 velocity;
        public float airControl;
        public CharacterGravityParameters gravityParameters { get; set; }
        public bool isGrounded { get; set; }
        public float capsuleRadius { get; set; }
    }
    public enum DamageColorIndex : byte
    {
        Default = 0,
    }
    public partial class DamageInfo
    {
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
        public GameObject attacker;
        public GameObject inflictor;
        public HurtBox inflictedHurtbox;
        public Vector3 force;
        public Vector3 position;
        public bool crit;
        public bool rejected;
        public float damage;
        public float procCoefficient;
        public DamageInfo() { throw null; }
    }
    public partial class DamageReport
    {
        public CharacterBody attackerBody;
        public CharacterBody victimBody;
        public DamageInfo damageInfo;
        public HealthComponent victim;
        public float damageDealt;
    }
    public partial struct DamageTypeCombo
    {
        public DamageSource damageSource;
        public DamageType damageType;
        public static DamageTypeCombo GenericPrimary { get; set; }
        public static DamageTypeCombo GenericSecondary { get; set; }
        public static DamageTypeCombo GenericSpecial { get; set; }
        public static DamageTypeCombo GenericUtility { get; set; }
        public static implicit operator DamageTypeCombo(DamageType dt) => throw null;
    }
    public partial class DestroyOnTimer : UnityEngine.MonoBehaviour
    {
        public float duration;
    }
    public partial class EffectComponent : UnityEngine.MonoBehaviour
    {
        public EffectData effectData;
        public bool applyScale;
        public bool parentToReferencedTransform;
        public bool positionAtReferencedTransform;
    }
    public partial class EffectData
    {
        public GameObject rootObject;
        public Quaternion rotation;
        public Vector3 origin;
        public Vector3 start;
        public float genericFloat;
        public float scale;
        public EffectData() { throw null; }
    }
    public static partial class EffectManager
    {
        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 soundPosition, bool transmit) => throw null;
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) => throw null;
    }
    public partial class EntityStateMachine : UnityEngine.MonoBehaviour
    {
        public EntityState state { get; set; }
        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) => throw null;
        public bool IsInMainState() => throw null;
        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority) => throw null;
        public void SetNextState(EntityState newNextState) => throw null;
        public void SetNextStateToMain() => throw null;
        public void SetState(EntityState newState) => throw null;
    }
    public static partial class FriendlyFireManager
    {
        public static bool ShouldDirectHitProceed(HealthComponent victim, TeamIndex attackerTeamIndex) => throw null;
    }
    public partial class GenericSkill : UnityEngine.MonoBehaviour
    {
        public SkillDef.BaseSkillInstanceData skillInstanceData { get; set; }
        public bool mustKeyPress { get; set; }
        public int stock { get; set; }
        public bool CanExecute() => throw null;
        public bool IsReady() => throw null;
        public void AddOneStock() => throw null;
        public void DeductStock(int count) => throw null;
    }
    public partial class GlobalEventManager : UnityEngine.MonoBehaviour
    {
        public static GlobalEventManager instance;
        public static event Action<DamageReport> onCharacterDeathGlobal;
        public static event Action<DamageReport> onServerDamageDealt;
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject) => throw null;
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) => throw null;
    }
    public partial class HealthComponent : UnityEngine.MonoBehaviour
    {
        public CharacterBody body { get; set; }
        public bool alive { get; set; }
        public float combinedHealth { get; set; }
        public float fullCombinedHealth { get; set; }
        public void AddBarrier(float value) => throw null;
        public void TakeDamage(DamageInfo damageInfo) => throw null;
        public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false) => throw null;
    }
    public partial class HurtBox : UnityEngine.MonoBehaviour
    {
        public HealthComponent healthComponent;
        public TeamIndex teamIndex;
    }
    public partial struct HurtBoxReference
    {
        public HurtBox ResolveHurtBox() => throw null;
        public static HurtBoxReference FromHurtBox(HurtBox hurtBox) => throw null;
        public void Read(NetworkReader reader) => throw null;
        public void Write(NetworkWriter writer) => throw null;
    }
    public partial class InputBankTest : UnityEngine.MonoBehaviour
    {
        public InputBankTest.ButtonState jump;
        public InputBankTest.ButtonState skill1;
        public InputBankTest.ButtonState skill2;
        public InputBankTest.ButtonState skill3;
        public InputBankTest.ButtonState skill4;
        public InputBankTest.ButtonState sprint;
        public Vector3 moveVector;
        public Vector3 aimDirection { get; set; }
        public Vector3 aimOrigin { get; set; }
        public partial struct ButtonState
        {
            public bool down;
            public bool hasPressBeenClaimed;
        }
    }
    public partial struct LayerIndex
    {
        public static LayerIndex entityPrecise;
        public static LayerIndex ragdoll;
        public static LayerIndex world;
        public LayerMask mask { get => throw null; set => throw null; }
        public int intVal { get => throw null; set => throw null; }
    }
    public partial class MinionOwnership : UnityEngine.MonoBehaviour
    {
        public CharacterMaster ownerMaster { get; set; }
    }
    public partial class ModelLocator : UnityEngine.MonoBehaviour
    {
        public Transform modelTransform { get; set; }
    }
    public partial class OverlapAttack
    {
        public DamageTypeCombo damageType;
        public GameObject attacker;
        public GameObject hitEffectPrefab;
        public GameObject inflictor;
        public HitBoxGroup hitBoxGroup;
        public NetworkSoundEventIndex impactSound;
        public TeamIndex teamIndex;
        public Vector3 forceVector;
        public bool isCrit;
        public float damage;
        public float procCoefficient;
        public float pushAwayForce;
        public OverlapAttack() { throw null; }
        public bool Fire(List<HurtBox> hitResults = null) => throw null;
    }
    public partial class RagdollController : UnityEngine.MonoBehaviour
    {
        public MonoBehaviour[] componentsToDisableOnRagdoll;
        public Transform[] bones;
    }
    public static partial class RoR2Content
    {
        public static partial class Buffs
        {
            public static BuffDef HiddenInvincibility;
        }
    }
    public partial class ShakeEmitter : UnityEngine.MonoBehaviour
    {
        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool amplitudeFalloff) => throw null;
    }
    public partial class SkillLocator : UnityEngine.MonoBehaviour
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill special;
        public GenericSkill utility;
        public SkillLocator.PassiveSkill passiveSkill;
        public void DeductCooldownFromAllSkillsServer(float deduction) => throw null;
        public partial struct PassiveSkill
        {
            public Sprite icon;
            public bool enabled;
            public string skillDescriptionToken;
            public string skillNameToken;
        }
    }
    public enum SkillSlot : int
    {
        None = -1,
        Primary = 0,
        Secondary = 1,
        Special = 3,
        Utility = 2,
    }
    public partial class TeamComponent : UnityEngine.MonoBehaviour
    {
        public TeamIndex teamIndex { get; set; }
    }
    public partial class TeamFilter : UnityEngine.Networking.NetworkBehaviour
    {
        public TeamIndex teamIndex { get; set; }
    }
    public enum TeamIndex : sbyte
    {
        Player = 1,
    }
    public static partial class TeamManager
    {
        public static bool IsTeamEnemy(TeamIndex teamA, TeamIndex teamB) => throw null;
    }
    public partial struct TeamMask
    {
        public static TeamMask GetEnemyTeams(TeamIndex teamIndex) => throw null;
    }
    public static partial class TeleportHelper
    {
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition) => throw null;
    }
    public partial class TemporaryVisualEffect : UnityEngine.MonoBehaviour
    {
        public MonoBehaviour[] enterComponents;
        public MonoBehaviour[] exitComponents;
        public Transform visualTransform;
    }
    public static partial class Util
    {
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => throw null;
        public static bool CharacterRaycast(GameObject bodyObject, Ray ray, out RaycastHit hitInfo, float maxDistance, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction) => throw null;
        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat) => throw null;
        public static uint PlaySound(string soundString, GameObject gameObject) => throw null;
    }
    public partial class VFXAttributes : UnityEngine.MonoBehaviour
    {
        public VFXAttributes.VFXPriority vfxPriority;
        public bool DoNotPool;
        public enum VFXPriority : int
        {
            Always = 2,
        }
    }
    public partial struct Wave
    {
        public float amplitude;
        public float cycleOffset;
        public float frequency;
    }
    public enum BuffIndex : int
    {
    }
    public partial class HitBoxGroup : UnityEngine.MonoBehaviour
    {
    }
    public partial class PlayerCharacterMasterController : UnityEngine.MonoBehaviour
    {
    }
    public partial class NetworkSoundEventDef : ScriptableObject
    {
        public NetworkSoundEventIndex index;
        public string eventName;
    }
    public partial class EffectDef
    {
        public EffectDef(GameObject prefab) { throw null; }
        public GameObject prefab;
    }
    [System.Flags] public enum DamageSource : int
    {
        Hazard = 64,
        Primary = 1,
        Secondary = 2,
        Special = 8,
        Utility = 4,
    }
    [System.Flags] public enum DamageType : uint
    {
        BypassOneShotProtection = 1048576,
        Generic = 0,
        Stun1s = 32,
        VoidDeath = 65536,
    }
}
