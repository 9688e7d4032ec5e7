/*
 * Moves the body to a kunai, an enemy, an ally or a chosen point as one networked entity state. To
 * turns a HiraishinTarget into a state. The authority works out destination and facing in OnEnter,
 * and OnSerialize sends kind, the kind's reference and the computed vectors so other peers show
 * the same streak and arrival. After jumpBlinkTime, FixedUpdate calls Blink, which places the body
 * and plays the arrival; the server picks up the kunai or spends the enemy's mark, and the
 * authority strikes and bursts. If the state ends first, OnExit blinks anyway, so the arrival
 * happens once.
 */
using EntityStates;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Bonds;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using RoR2.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.SkillStates;

/// <summary>
/// The flash step: blinks to a kunai, a marked enemy, an ally or a point, and strikes on
/// arrival at an enemy.
/// </summary>
public class HiraishinJump : BaseSkillState
{
    /// <summary>
    /// Sent as a single byte by OnSerialize; its value decides which extra fields follow it in the
    /// stream.
    /// </summary>
    public enum Kind : byte { Kunai, Enemy, Ally, Point }

    public Kind kind;

    public GameObject kunai;
    public bool catching;          // the blink catches the flying kunai instead of picking it up.
    public HurtBoxReference bodyReference;    // rides the net as its network id
    /// <summary>
    /// Foot positions: from is where the jump began and destination is where the feet land; Blink
    /// and the streak add the feet-to-core or feet-to-transform offset to them.
    /// </summary>
    public Vector3 from, destination;
    public Vector3 facing;         // where you arrive facing
    public Vector3 carry;          // which way the caught kunai carries you
    /// <summary>
    /// Set by To on the peer that builds the state; elsewhere OnEnter resolves it from
    /// bodyReference, and it stays null for kunai and point jumps.
    /// </summary>
    internal HurtBox target;

    /// <summary>
    /// Guards Blink so it runs once, whether FixedUpdate or OnExit calls it.
    /// </summary>
    bool blinked;
    /// <summary>
    /// Velocity on entry, read only on the authority and only used when a derived state keeps
    /// momentum.
    /// </summary>
    Vector3 momentum;

    public static HiraishinJump To(HiraishinTarget target)
    {
        return To<HiraishinJump>(target);
    }

    public static T To<T>(HiraishinTarget target) where T : HiraishinJump, new()
    {
        // A kunai wins over a unit, an enemy over an ally, and with none of them the jump goes to
        // target.point; a target with both enemy and ally set becomes an Enemy jump.
        var state = new T();
        if (target.kunai)
        {
            state.kind = Kind.Kunai;
            state.kunai = target.kunai.gameObject;
            state.catching = target.catching;
        }
        else if (target.enemy || target.ally)
        {
            state.kind = target.enemy ? Kind.Enemy : Kind.Ally;
            state.target = target.enemy ? target.enemy : target.ally;
            state.bodyReference = HurtBoxReference.FromHurtBox(state.target);
        }
        else
        {
            state.kind = Kind.Point;
            state.destination = target.point;
        }
        return state;
    }

    /// <summary>
    /// Derived states override this to carry the entry velocity through the jump instead of
    /// stopping.
    /// </summary>
    protected virtual bool KeepsMomentum => false;

    public bool atEnemy => kind == Kind.Enemy;

    static readonly Color afterimageRim = new Color(2.4f, 1.9f, 0.6f, 1f);
    static readonly Color afterimageFill = new Color(0.25f, 0.2f, 0.05f, 0.35f);

    protected virtual bool Golden => false;

    public override void OnEnter()
    {
        base.OnEnter();
        if (isAuthority)
        {
            momentum = characterMotor ? characterMotor.velocity : Vector3.zero;

            from = characterBody.footPosition;
            // Feet-to-core offset; subtracting it from the kunai position in the catching case
            // puts the core, not the feet, on the kunai.
            var feetToCore = characterBody.corePosition - characterBody.footPosition;
            // Null when the hurtbox or its body is gone, so an Enemy or Ally jump then falls
            // through to the stay-in-place branch.
            var body = target && target.healthComponent ? target.healthComponent.body : null;
            if ((kind == Kind.Enemy || kind == Kind.Ally) && body)
            {
                destination = HiraishinMarks.PlaceBy(characterBody, body, characterBody.corePosition, out facing);
            }
            else if (kind == Kind.Kunai && kunai && catching)
            {
                carry = kunai.transform.forward;
                destination = HiraishinMarks.Fit(characterBody, kunai.transform.position - feetToCore, kunai.transform.position);
                // Arrival facing is the carry direction made flat; if the kunai flies almost
                // straight up or down, the flat part is too short (squared length at most 0.01)
                // and the current facing is kept.
                facing = new Vector3(carry.x, 0f, carry.z);
                facing = facing.sqrMagnitude > 0.01f ? facing.normalized
                    : (characterDirection ? characterDirection.forward : transform.forward);
            }
            else if (kind == Kind.Kunai && kunai)
            {
                destination = HiraishinMarks.PlaceAt(characterBody, kunai.transform.position, characterBody.corePosition, out facing);
            }
            else if (kind == Kind.Point)
            {
                destination = HiraishinMarks.PlaceAt(characterBody, destination, characterBody.corePosition, out facing);
            }
            else
            {
                // Fallback for a missing kunai or unit: the jump plays out in place.
                destination = from;
                facing = characterDirection ? characterDirection.forward : transform.forward;
            }
            SkillCancel.CancelCombo(gameObject);
        }
        else if (kind == Kind.Enemy || kind == Kind.Ally)
        {
            // Only the reference crosses the network for units, so other peers rebuild the hurtbox
            // here for the mark, ally and strike code in Blink.
            target = bodyReference.ResolveHurtBox();
        }

        // Buffs are granted on the server only.
        if (NetworkServer.active)
        {
            characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, MinatoStaticValues.jumpInvulnerability);
            characterBody.AddTimedBuff(MinatoBuffs.flashBuff, MinatoStaticValues.flashDuration);
        }

        // Departure effects run on every peer, using destination as computed here or read in
        // OnDeserialize.
        Afterimage.Spawn(gameObject, afterimageRim, afterimageFill, 0.5f);
        Flash(characterBody.corePosition);

        // Adding the feet-to-core offset to the foot-level destination draws the streak from core
        // to core.
        var coreOffset = characterBody.corePosition - characterBody.footPosition;
        FlashStreak.Create(characterBody.corePosition, destination + coreOffset, 0.5f, 0.35f, Golden);

        RoR2.Util.PlaySound(MinatoSounds.blinkOut, gameObject);

        LaunchFlight.Begin(characterBody, true);
    }

    void Flash(Vector3 point)
    {
        if (MinatoAssets.flashEffect)
        {
            EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = point, scale = 1.8f }, false);
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // Runs on every peer so each shows the arrival; only the authority actually moves the body
        // inside Blink.
        if (!blinked && fixedAge >= MinatoStaticValues.jumpBlinkTime) Blink();

        // Re-applied each tick after the blink so movement does not turn the body away from the
        // arrival facing.
        if (blinked && characterDirection && facing.sqrMagnitude > 0.01f) characterDirection.forward = facing;

        if (!isAuthority) return;

        if (KeepsMomentum && characterMotor && !catching)
        {
            // Your momentum carries the rest of the jump: you move yourself again, with it.
            characterMotor.moveDirection = inputBank ? inputBank.moveVector : Vector3.zero;
            if (!blinked) characterMotor.velocity = momentum;        // until the blink lands you there
        }
        else if (characterMotor)
        {
            characterMotor.moveDirection = Vector3.zero;
            // Otherwise the body hangs still, except after a catching blink, where it is pushed
            // along the kunai's flight at catchCarrySpeed.
            characterMotor.velocity = catching && blinked ? carry * MinatoStaticValues.catchCarrySpeed : Vector3.zero;
        }

        // Ends at jumpDuration, or earlier on a cancel request once the blink has happened and at
        // least 0.14 seconds have passed.
        if (fixedAge >= MinatoStaticValues.jumpDuration || (blinked && fixedAge >= 0.14f && SkillCancel.Requested(skillLocator, inputBank, true)))
        {
            outer.SetNextStateToMain();
        }
    }

    void Blink()
    {
        blinked = true;
        Vector3 core;
        if (isAuthority && characterMotor)
        {
            // SetPosition places the transform, not the feet, so the feet-to-transform offset is
            // added to land the feet on destination.
            characterMotor.Motor.SetPosition(destination + (transform.position - characterBody.footPosition), true);
            characterMotor.velocity = KeepsMomentum && !catching ? momentum : Vector3.zero;
            // Forced ungrounding keeps the motor from sticking to the floor when leaving upward
            // with momentum or when carried by a caught kunai.
            if (KeepsMomentum && !catching && momentum.y > 0.5f) characterMotor.Motor.ForceUnground();
            if (catching) characterMotor.Motor.ForceUnground();
        }
        if (characterDirection) characterDirection.forward = facing;
        core = destination + (characterBody.corePosition - characterBody.footPosition);
        Flash(core);
        if (catching)
        {
            PlayAnimation("Body", "BonusJump");
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.05f);
            KunaiTrail.Emit(gameObject, 0.3f, Golden);
        }
        else
        {
            PlayCrossfade("FullBody, Override",
                atEnemy ? "HiraishinStrike" : "HiraishinLand",
                "Roll.playbackRate", atEnemy ? 0.45f : 0.3f, 0.03f);
        }
        // Pickup and mark spending run on the server only.
        if (NetworkServer.active)
        {
            if (kind == Kind.Kunai)
            {
                HiraishinKunai.PickUp(kunai);
            }
            else if (atEnemy && target && target.healthComponent && target.healthComponent.body)
            {
                HiraishinMarks.Spend(characterBody, target.healthComponent.body, DamageSource.Utility, 0);
            }
        }
        if (atEnemy) StormVoice.Say(gameObject, MinatoVoiceLines.Grunt, 0.3f, false);

        // Hook for derived states, called on every peer that blinks, before the ally bond and the
        // authority's strike.
        Arrived(core);

        if (NetworkServer.active && kind == Kind.Ally && target && target.healthComponent)
        {
            MinatoKizuna.ArrivedBy(characterBody, target.healthComponent.body);
        }

        if (isAuthority)
        {
            if (atEnemy) Strike();
            // The Kyuubi arrival burst replaces the default one when it reports that it fired.
            if (!KyuubiMode.KyuubiContent.ArrivalBurst(characterBody, core)) HiraishinArrival.Burst(characterBody, destination, core);
        }
    }

    /// <summary>Called on arrival; derived states add their own arrival here.</summary>
    protected virtual void Arrived(Vector3 core) { }

    void Strike()
    {
        // The blast centres on the target's core, or 1.5 units ahead along the arrival facing if
        // the target is gone.
        var targetHealth = target ? target.healthComponent : null;
        var point = targetHealth && targetHealth.body ? targetHealth.body.corePosition
            : characterBody.corePosition + facing * 1.5f;
        KunaiTrail.Emit(gameObject, 0.25f, Golden);
        RoR2.Util.PlaySound(MinatoSounds.kunaiSwing, gameObject);
        // A sphere with no falloff, so every body inside takes arrivalCutDamageCoefficient times
        // the damage stat.
        var blast = new BlastAttack
        {
            attacker = gameObject,
            inflictor = gameObject,
            teamIndex = GetTeam(),
            attackerFiltering = AttackerFiltering.NeverHitSelf,
            position = point,
            radius = MinatoStaticValues.arrivalCutRadius,
            falloffModel = BlastAttack.FalloffModel.None,
            baseDamage = MinatoStaticValues.arrivalCutDamageCoefficient * damageStat,
            baseForce = 300f,
            crit = RollCrit(),
            damageType = DamageTypeCombo.GenericUtility,
            procCoefficient = 1f,
        };
        // Called before Fire so its changes to the blast apply to this hit.
        MinatoDamage.Arrival(blast);
        blast.Fire();
        if (MinatoAssets.hitSparkEffect)
        {
            EffectManager.SpawnEffect(MinatoAssets.hitSparkEffect, new EffectData { origin = point, scale = 1.2f }, true);
        }
    }

    public override void OnExit()
    {
        // An interrupted jump still arrives, so the move, pickup and strike still happen.
        if (!blinked) Blink();
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        // Before the blink only higher-priority states can interrupt the jump; after it, ordinary
        // skills can.
        return blinked ? InterruptPriority.Skill : InterruptPriority.PrioritySkill;
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        // The order must match OnDeserialize field for field: kind, then the unit reference or the
        // kunai and catching flag, then the four vectors.
        writer.Write((byte)kind);
        if (kind == Kind.Enemy || kind == Kind.Ally) bodyReference.Write(writer);
        else if (kind == Kind.Kunai)
        {
            writer.Write(kunai);
            writer.Write(catching);
        }
        writer.Write(from);
        writer.Write(destination);
        writer.Write(facing);
        writer.Write(carry);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        // Point jumps carry no extra fields, so the vectors follow the kind byte directly.
        kind = (Kind)reader.ReadByte();
        if (kind == Kind.Enemy || kind == Kind.Ally)
        {
            bodyReference = new HurtBoxReference();
            bodyReference.Read(reader);
        }
        else if (kind == Kind.Kunai)
        {
            kunai = reader.ReadGameObject();
            catching = reader.ReadBoolean();
        }
        from = reader.ReadVector3();
        destination = reader.ReadVector3();
        facing = reader.ReadVector3();
        carry = reader.ReadVector3();
    }
}
