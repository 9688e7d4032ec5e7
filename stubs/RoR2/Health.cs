// Stand-in for RoR2's damage flow: HealthComponent (hooks, invincibility, armor, crits, barrier, regen, death), hurtboxes, damage info and reports.
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public partial class HealthComponent : MonoBehaviour
    {
        public float health, barrier;
        public CharacterBody body { get; private set; }
        public bool alive => health > 0f;
        public float fullHealth => body ? body.maxHealth : 100f;
        /// <summary>
        /// This stub has no shield, so this equals fullHealth; the game adds the body's maximum
        /// shield.
        /// </summary>
        public float fullCombinedHealth => fullHealth;
        public float combinedHealth => health + barrier;

        void Awake() => body = GetComponent<CharacterBody>();

        // Regen heals the living; barrier decays over 30 seconds, as in the game.
        void FixedUpdate()
        {
            if (!alive) return;
            if (body) health = Mathf.Min(health + body.regen * Time.fixedDeltaTime, fullHealth);
            barrier = Mathf.Max(barrier - fullCombinedHealth / 30f * Time.fixedDeltaTime, 0f);
        }

        public void AddBarrier(float value)
        {
            if (alive) barrier = Mathf.Min(barrier + value, fullCombinedHealth);
        }

        // The hook chain of On.RoR2.HealthComponent.TakeDamageProcess, then the game's own processing.
        public void TakeDamage(DamageInfo damageInfo) => On.RoR2.HealthComponent.Run(this, damageInfo, Process);

        static void Process(HealthComponent self, DamageInfo damageInfo) => self.TakeDamageProcess(damageInfo);

        void TakeDamageProcess(DamageInfo damageInfo)
        {
            if (!NetworkServer.active || !alive) return;
            string who = Util.Name(damageInfo.attacker) + " -> " + Util.Name(this);
            if (body && body.HasBuff(RoR2Content.Buffs.HiddenInvincibility)) damageInfo.rejected = true;
            if (damageInfo.rejected)
            {
                Engine.Log($"damage: {who} rejected");
                return;
            }

            float armor = body ? body.armor : 0f;
            // Crits double the damage here. In the game the multiplier is the attacker body's
            // critMultiplier, which is 2 by default. There are also no shields, no one-shot
            // protection and no item effects on this path.
            float amount = damageInfo.damage * (damageInfo.crit ? 2f : 1f) * (armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor));
            float combinedHealthBeforeDamage = combinedHealth;
            float absorbed = Mathf.Min(barrier, amount);
            barrier -= absorbed;
            health -= amount - absorbed;
            if (damageInfo.force != Vector3.zero) TakeDamageForce(damageInfo.force);
            Engine.Log($"damage: {who} {amount:0.0}{(damageInfo.crit ? " (crit)" : "")}");

            var report = new DamageReport(damageInfo, this, amount, combinedHealthBeforeDamage);
            GlobalEventManager.ServerDamageDealt(report);
            if (alive) return;
            Engine.Log($"death: {Util.Name(this)} (by {Util.Name(damageInfo.attacker)})");
            CharacterDeathBehavior death = GetComponent<CharacterDeathBehavior>();
            if (death) death.OnDeath();
            GlobalEventManager.ServerCharacterDeath(report);
        }

        // Pushes the motor, or a rigidbody when there is none.
        public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            // alwaysApply and disableAirControlUntilCollision are ignored here; in the game the
            // latter turns off the motor's air control until it next collides.
            CharacterMotor motor = body ? body.characterMotor : null;
            Rigidbody rigidbody = GetComponent<Rigidbody>();
            if (motor) motor.ApplyForce(force);
            else if (rigidbody) rigidbody.velocity += force / rigidbody.mass;
        }
    }

    public partial class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public TeamIndex teamIndex => healthComponent && healthComponent.body && healthComponent.body.teamComponent ? healthComponent.body.teamComponent.teamIndex : TeamIndex.None;
    }

    public partial class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;
    }

    // A hurtbox as its body object and its place in the body's group.
    public partial struct HurtBoxReference
    {
        GameObject rootObject;
        byte hurtBoxIndexPlusOne;

        public static HurtBoxReference FromHurtBox(HurtBox hurtBox)
        {
            if (!hurtBox || !hurtBox.healthComponent) return default;
            return new HurtBoxReference
            {
                rootObject = hurtBox.healthComponent.gameObject,
                hurtBoxIndexPlusOne = (byte)(hurtBox.hurtBoxGroup ? Array.IndexOf(hurtBox.hurtBoxGroup.hurtBoxes, hurtBox) + 1 : 0),
            };
        }

        public HurtBox ResolveHurtBox()
        {
            if (!rootObject) return null;
            CharacterBody body = rootObject.GetComponent<CharacterBody>();
            HurtBoxGroup group = body && body.mainHurtBox ? body.mainHurtBox.hurtBoxGroup : null;
            if (group && hurtBoxIndexPlusOne > 0) return group.hurtBoxes[hurtBoxIndexPlusOne - 1];
            return body ? body.mainHurtBox : null;
        }

        public void Write(NetworkWriter writer)
        {
            writer.Write(rootObject);
            writer.Write(hurtBoxIndexPlusOne);
        }

        public void Read(NetworkReader reader)
        {
            rootObject = reader.ReadGameObject();
            hurtBoxIndexPlusOne = reader.ReadByte();
        }
    }

    public partial class DamageInfo
    {
        public GameObject attacker, inflictor;
        public HurtBox inflictedHurtbox;
        public Vector3 force, position;
        public bool crit, rejected;
        public float damage, procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
    }

    public partial class DamageReport
    {
        public DamageInfo damageInfo;
        public HealthComponent victim;
        public CharacterBody victimBody, attackerBody;
        public float damageDealt, combinedHealthBeforeDamage;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt, float combinedHealthBeforeDamage)
        {
            this.damageInfo = damageInfo;
            this.victim = victim;
            this.damageDealt = damageDealt;
            this.combinedHealthBeforeDamage = combinedHealthBeforeDamage;
            victimBody = victim.body;
            attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
        }
    }

    // Modded damage types (R2API) travel on the combo as bits.
    public partial struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageSource damageSource;
        internal ulong modded;

        public static DamageTypeCombo GenericPrimary => new DamageTypeCombo { damageSource = DamageSource.Primary };
        public static DamageTypeCombo GenericSecondary => new DamageTypeCombo { damageSource = DamageSource.Secondary };
        public static DamageTypeCombo GenericUtility => new DamageTypeCombo { damageSource = DamageSource.Utility };
        public static DamageTypeCombo GenericSpecial => new DamageTypeCombo { damageSource = DamageSource.Special };
        public static implicit operator DamageTypeCombo(DamageType dt) => new DamageTypeCombo { damageType = dt };
    }

    [Flags]
    public enum DamageType : uint
    {
        Generic = 0,
        Stun1s = 32,
        VoidDeath = 65536,
        BypassOneShotProtection = 1048576,
    }

    [Flags]
    public enum DamageSource : int
    {
        Primary = 1,
        Secondary = 2,
        Utility = 4,
        Special = 8,
        Hazard = 32,
    }

    public enum DamageColorIndex : byte
    {
        Default = 0,
    }

    public partial class GlobalEventManager : MonoBehaviour
    {
        static GlobalEventManager single;
        public static GlobalEventManager instance
        {
            get
            {
                if (!single)
                {
                    single = new GameObject("GlobalEventManager").AddComponent<GlobalEventManager>();
                    DontDestroyOnLoad(single.gameObject);
                }
                return single;
            }
        }
        public static event Action<DamageReport> onServerDamageDealt;
        public static event Action<DamageReport> onCharacterDeathGlobal;

        internal static void ServerDamageDealt(DamageReport report) => onServerDamageDealt?.Invoke(report);
        internal static void ServerCharacterDeath(DamageReport report) => onCharacterDeathGlobal?.Invoke(report);

        // No items here, so a hit procs nothing.
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim)
        {
        }

        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject)
        {
        }
    }

    public static partial class FriendlyFireManager
    {
        /// <summary>
        /// No friendly-fire mode is consulted here, so a direct hit proceeds only against an enemy
        /// team. The game also lets it through when friendly fire is on.
        /// </summary>
        public static bool ShouldDirectHitProceed(HealthComponent victim, TeamIndex attackerTeamIndex)
        {
            return TeamManager.IsTeamEnemy(victim.body && victim.body.teamComponent ? victim.body.teamComponent.teamIndex : TeamIndex.None, attackerTeamIndex);
        }
    }
}
