// Stand-in for RoR2's characters: CharacterBody (stats, buffs, timed buffs), masters, teams, model locator, death behaviour.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EntityStates;
using R2API;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public partial class CharacterBody : MonoBehaviour
    {
        static readonly List<CharacterBody> instances = new List<CharacterBody>();
        public static ReadOnlyCollection<CharacterBody> readOnlyInstancesList { get; } = instances.AsReadOnly();

        public string baseNameToken, subtitleNameToken;
        public Texture portraitIcon;
        public Color bodyColor;
        public GameObject defaultCrosshairPrefab, preferredPodPrefab;

        public float baseMaxHealth = 100f, baseRegen, baseArmor, baseDamage = 12f, baseAttackSpeed = 1f, baseCrit = 1f;
        public float baseMoveSpeed = 7f, baseAcceleration = 80f, baseJumpPower = 15f, sprintingSpeedMultiplier = 1.45f;
        public int baseJumpCount = 1;
        // Growth per level; bodies here stay at level 1.
        public float levelMaxHealth, levelRegen, levelDamage;
        public BodyFlags bodyFlags;
        public SerializableEntityStateType preferredInitialStateType;
        public bool isBoss, isChampion, isElite;

        public BodyIndex bodyIndex { get; set; } = BodyIndex.None;
        public CharacterMaster master { get; internal set; }
        public HealthComponent healthComponent { get; private set; }
        public CharacterMotor characterMotor { get; private set; }
        public CharacterDirection characterDirection { get; private set; }
        public InputBankTest inputBank { get; private set; }
        public SkillLocator skillLocator { get; private set; }
        public ModelLocator modelLocator { get; private set; }
        public TeamComponent teamComponent { get; private set; }
        public HurtBox mainHurtBox { get; private set; }

        public float maxHealth { get; private set; }
        public float regen { get; private set; }
        public float armor { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }
        public float moveSpeed { get; private set; }
        public float acceleration { get; private set; }
        public float jumpPower { get; private set; }
        public int maxJumpCount { get; private set; }

        public Vector3 corePosition => transform.position;
        public Vector3 footPosition
        {
            get
            {
                CapsuleCollider capsule = characterMotor ? characterMotor.capsuleCollider : null;
                return capsule ? transform.position + Vector3.up * (capsule.center.y - capsule.height * 0.5f) : transform.position;
            }
        }
        public float radius => characterMotor ? characterMotor.capsuleRadius : 1f;
        public bool isPlayerControlled => master && master.playerCharacterMasterController;
        /// <summary>
        /// This starts true in this stub, so every body counts as locally controlled; in RoR2 it
        /// follows the body's network authority.
        /// </summary>
        public bool hasEffectiveAuthority { get; internal set; } = true;
        public bool shouldAim => aimTimer > 0f;

        bool sprinting;
        public bool isSprinting
        {
            get => sprinting;
            set
            {
                if (sprinting == value) return;
                sprinting = value;
                RecalculateStats();
            }
        }

        float aimTimer;
        readonly Dictionary<BuffDef, int> buffs = new Dictionary<BuffDef, int>();
        [NonSerialized] List<(BuffDef def, float left)> timedBuffs = new List<(BuffDef, float)>();
        [NonSerialized] internal List<TemporaryVisualEffect> visuals = new List<TemporaryVisualEffect>();

        void Awake()
        {
            healthComponent = GetComponent<HealthComponent>();
            characterMotor = GetComponent<CharacterMotor>();
            characterDirection = GetComponent<CharacterDirection>();
            inputBank = GetComponent<InputBankTest>();
            skillLocator = GetComponent<SkillLocator>();
            modelLocator = GetComponent<ModelLocator>();
            teamComponent = GetComponent<TeamComponent>();
            HurtBoxGroup group = GetComponentInChildren<HurtBoxGroup>(false);
            mainHurtBox = group ? group.mainHurtBox : GetComponentInChildren<HurtBox>(false);
            RecalculateStats();
            if (healthComponent) healthComponent.health = maxHealth;
        }

        void OnEnable() => instances.Add(this);
        void OnDisable() => instances.Remove(this);

        void FixedUpdate()
        {
            aimTimer -= Time.fixedDeltaTime;
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                var timed = timedBuffs[i];
                timed.left -= Time.fixedDeltaTime;
                timedBuffs[i] = timed;
                if (timed.left > 0f) continue;
                timedBuffs.RemoveAt(i);
                RemoveBuff(timed.def);
            }
        }

        // Each registered temporary visual is checked every frame.
        void Update() => TempVisualEffectAPI.UpdateBody(this);

        internal void SetAimTimer(float duration) => aimTimer = Mathf.Max(aimTimer, duration);

        /// <summary>
        /// Only damage, attack speed and move speed take hook values in this stub, and items add
        /// nothing; RoR2's RecalculateStats also applies item effects.
        /// </summary>
        void RecalculateStats()
        {
            var args = new RecalculateStatsAPI.StatHookEventArgs();
            RecalculateStatsAPI.Collect(this, args);
            maxHealth = baseMaxHealth;
            regen = baseRegen;
            armor = baseArmor;
            damage = baseDamage * (1f + args.damageMultAdd);
            attackSpeed = baseAttackSpeed * (1f + args.attackSpeedMultAdd);
            crit = baseCrit;
            moveSpeed = baseMoveSpeed * (1f + args.moveSpeedMultAdd) / (1f + args.moveSpeedReductionMultAdd) * (sprinting ? sprintingSpeedMultiplier : 1f);
            acceleration = baseAcceleration;
            jumpPower = baseJumpPower;
            maxJumpCount = baseJumpCount;
            if (healthComponent) healthComponent.health = Mathf.Min(healthComponent.health, maxHealth);
        }

        /// <summary>
        /// Luck is not used here; RoR2 rolls this through Util.CheckRoll with the body's master, so
        /// the master's luck can change the result.
        /// </summary>
        public bool RollCrit() => UnityEngine.Random.Range(0f, 100f) < crit;

        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;
        public int GetBuffCount(BuffDef buffDef) => buffDef && buffs.TryGetValue(buffDef, out int count) ? count : 0;

        public void AddBuff(BuffDef buffDef)
        {
            if (!buffDef.canStack && HasBuff(buffDef)) return;
            SetCount(buffDef, GetBuffCount(buffDef) + 1, true);
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            if (HasBuff(buffDef)) SetCount(buffDef, GetBuffCount(buffDef) - 1, true);
        }

        // A stacking buff gets a new stack with its own timer; a non-stacking one is refreshed.
        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            int i = buffDef.canStack ? -1 : timedBuffs.FindIndex(t => t.def == buffDef);
            if (i >= 0)
            {
                timedBuffs[i] = (buffDef, Mathf.Max(timedBuffs[i].left, duration));
                return;
            }
            timedBuffs.Add((buffDef, duration));
            AddBuff(buffDef);
        }

        public void ClearTimedBuffs(BuffDef buffDef)
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                if (timedBuffs[i].def != buffDef) continue;
                timedBuffs.RemoveAt(i);
                RemoveBuff(buffDef);
            }
        }

        // Set outright, as a gauge is: only gaining or losing the buff is printed.
        public void SetBuffCount(BuffIndex buffType, int newCount)
        {
            BuffDef buffDef = BuffCatalog.GetBuffDef(buffType);
            if (GetBuffCount(buffDef) != newCount) SetCount(buffDef, newCount, (GetBuffCount(buffDef) > 0) != (newCount > 0));
        }

        void SetCount(BuffDef buffDef, int count, bool print)
        {
            bool gained = count > GetBuffCount(buffDef);
            buffs[buffDef] = Mathf.Max(count, 0);
            if (print)
            {
                Engine.Log($"buff {(gained ? "+" : "-")}{buffDef.name} on {Util.Name(this)}{(buffDef.canStack ? " x" + buffs[buffDef] : "")}{(buffDef.isHidden ? " (hidden)" : "")}");
            }
            RecalculateStats();
        }

        [Flags]
        public enum BodyFlags : uint
        {
            IgnoreFallDamage = 1,
        }
    }

    public enum BuffIndex : int
    {
        None = -1,
    }

    public partial class BuffDef : ScriptableObject
    {
        public bool isHidden, canStack, isDebuff;
        public Color buffColor;
        public Sprite iconSprite;
        public BuffIndex buffIndex { get; set; } = BuffIndex.None;
    }

    public static partial class RoR2Content
    {
        public static partial class Buffs
        {
            // Blocks all damage while held; the BuffCatalog lists it first.
            public static BuffDef HiddenInvincibility = Buff("HiddenInvincibility");

            static BuffDef Buff(string name)
            {
                var buffDef = ScriptableObject.CreateInstance<BuffDef>();
                buffDef.name = name;
                buffDef.isHidden = true;
                return buffDef;
            }
        }
    }

    public partial class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex;
        CharacterBody body;

        public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();
        public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();
        public CharacterBody GetBody() => body;

        void Awake()
        {
            if (!minionOwnership) gameObject.AddComponent<MinionOwnership>();
        }

        // Host-facing too: the body stands with its feet at position.
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            body = Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
            body.master = this;
            body.teamComponent.teamIndex = teamIndex;
            body.transform.position = position + (body.transform.position - body.footPosition);
            return body;
        }
    }

    public partial class PlayerCharacterMasterController : MonoBehaviour
    {
    }

    public partial class MinionOwnership : MonoBehaviour
    {
        public CharacterMaster ownerMaster { get; set; }
    }

    public partial class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform { get; set; }
    }

    public partial class CharacterDeathBehavior : MonoBehaviour
    {
        public SerializableEntityStateType deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));
        public EntityStateMachine deathStateMachine;
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];

        internal void OnDeath()
        {
            EntityStateMachine machine = deathStateMachine ? deathStateMachine : EntityStateMachine.FindByCustomName(gameObject, "Body");
            if (machine) machine.SetNextState(deathState.Instantiate());
            foreach (EntityStateMachine idle in idleStateMachine)
            {
                if (idle) idle.SetNextState(new Idle());
            }
        }
    }

    // Sends its machines' states to the other players; with one player who hosts, it only holds them.
    public partial class NetworkStateMachine : UnityEngine.Networking.NetworkBehaviour
    {
        public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
    }

    public partial class RagdollController : MonoBehaviour
    {
        public Transform[] bones;
        public MonoBehaviour[] componentsToDisableOnRagdoll;

        // Physics moves the bones from now on, and the animation stops driving them.
        public void BeginRagdoll(Vector3 force)
        {
            // The force argument is only taken, never applied, in this stub; RoR2 also pushes the
            // freed bones with it.
            foreach (MonoBehaviour component in componentsToDisableOnRagdoll ?? new MonoBehaviour[0]) if (component) component.enabled = false;
            Transform[] limp = bones ?? new Transform[0];
            foreach (Transform bone in limp)
            {
                Rigidbody body = bone.GetComponent<Rigidbody>();
                Collider collider = bone.GetComponent<Collider>();
                if (body) body.isKinematic = false;
                if (collider) collider.enabled = true;
            }
            Engine.Log(limp.Length > 0 ? $"ragdoll begins: {name} goes limp on {limp.Length} bones" : $"ragdoll begins: {name} has no bones to go limp");
        }
    }

    public partial class AimAnimator : MonoBehaviour
    {
    }

    public enum TeamIndex : sbyte
    {
        None = -1,
        Player = 1,
        Monster = 2,
    }

    public partial class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex { get; set; } = TeamIndex.None;
    }

    public partial class TeamFilter : UnityEngine.Networking.NetworkBehaviour
    {
        public TeamIndex teamIndex { get; set; } = TeamIndex.None;
    }

    public static partial class TeamManager
    {
        public static bool IsTeamEnemy(TeamIndex teamA, TeamIndex teamB) => teamA != teamB || teamA == TeamIndex.None;
    }

    public partial struct TeamMask
    {
        int bits;
        internal static TeamMask all => new TeamMask { bits = ~0 };
        public static TeamMask GetEnemyTeams(TeamIndex teamIndex) => new TeamMask { bits = ~(1 << (int)teamIndex + 1) };
        internal bool HasTeam(TeamIndex teamIndex) => (bits & 1 << (int)teamIndex + 1) != 0;
    }
}
