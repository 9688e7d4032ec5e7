/*
 * Turns the Primary button into one of three attacks and runs them as multi-hit melee states. On
 * the authority, MinatoPrimary hands off to a ground combo step, or to an aerial chain swing
 * picked from the AirChain hit count, or, when aiming down once per airtime, to a dive on the Body
 * machine. MultiBlow extends the base melee attack with extra hit windows and an optional
 * FlashStep that moves the body in front of an enemy before the swing. KunaiBlow and AirKunai fill
 * in per-step numbers from MinatoAnimator and MinatoStaticValues, then add a forward lean or an
 * aerial lunge.
 */
using System.Linq;
using HG;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using MinatoMod.Modules;
using MinatoMod.Modules.BaseStates;
using MinatoMod.Survivors.Minato;
using MinatoMod.Survivors.Minato.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.SkillStates;

/// <summary>
/// The Primary button, by where you are standing: a ground combo on the ground, an air chain
/// in the air, or a dive when looking down once per airtime.
/// </summary>
public class MinatoPrimary : BaseSkillState, SteppedSkillDef.IStepSetter
{
    /// <summary>
    /// Combo step given by the stepped skill definition through SetStep and passed on to Ground as
    /// the swing index.
    /// </summary>
    public int step;

    public void SetStep(int i)
    {
        step = i;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Only the authority picks the next state; other peers do nothing here.
        if (!isAuthority) return;

        if (isGrounded)
        {
            outer.SetNextState(Ground(step));
            return;
        }

        // Aerial: looking down starts the dive, once per airtime.
        var chain = AirChain.Get(gameObject);
        // spent is the once-per-airtime flag kept on the shared AirChain; it is set here before
        // the dive is queued.
        if (!chain.spent && AirChain.LookingDown(GetAimRay().direction, MinatoStaticValues.diveAimAngle))
        {
            chain.spent = true;
            // The dive runs on the Body machine.
            var body = EntityStateMachine.FindByCustomName(gameObject, "Body");
            // The dive goes in as an interrupt at Skill priority on the Body machine, while this
            // machine returns to its main state.
            if (body) body.SetInterruptState(Dive(), InterruptPriority.Skill);
            outer.SetNextStateToMain();
        }
        else
        {
            // Cycles through three aerial blows by the chain's hit count: hits 0, 1, 2, 3 give
            // blows 0, 1, 2, 0.
            outer.SetNextState(Air(chain.hits % 3));
            chain.hits++;
        }
    }

    /// <summary>
    /// Virtual so derived primaries can swap in their own ground, air and dive states.
    /// </summary>
    protected virtual EntityState Ground(int swing)
    {
        return new KunaiBlow { swingIndex = swing };
    }

    protected virtual EntityState Air(int blow)
    {
        return new AirKunai { blow = blow };
    }

    protected virtual EntityState Dive()
    {
        return new KunaiDive();
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.Skill;
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        // step crosses the network so other peers build the same ground swing.
        writer.Write(step);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        step = reader.ReadInt32();
    }
}

/// <summary>
/// A melee blow made of several hit windows, with an optional flash step toward a target
/// before it starts.
/// </summary>
public abstract class MultiBlow : MinatoMod.Modules.BaseStates.BaseMeleeAttack
{
    /// <summary>Sections of the blow as fractions of duration, one per hit.</summary>
    protected float[] windowStarts = new float[0], windowEnds = new float[0], windowDamage = new float[0];

    /// <summary>
    /// When set, every hit window's OverlapAttack goes through MinatoDamage.Mark.
    /// </summary>
    protected bool marking;
    protected bool golden;            // gold trail

    /// <summary>
    /// Derived states set canFlashStep before base OnEnter to allow FlashStep.Try; flashStepped
    /// records whether the body moved and is sent to other peers.
    /// </summary>
    protected bool canFlashStep;
    protected bool flashStepped;
    Vector3 stepFrom, stepTo, stepFacing;

    /// <summary>
    /// Attacks for the windows after the first; entry i belongs to window i + 1, since window 0 is
    /// the base class's own attack.
    /// </summary>
    OverlapAttack[] extra;
    /// <summary>
    /// Per extra window: entered marks the swing sound and effect as played, and fired marks that
    /// the attack has fired at least once.
    /// </summary>
    bool[] entered, fired;

    public override void OnEnter()
    {
        // With no windows, the base class keeps its own start, end and damage values.
        if (windowStarts.Length > 0)
        {
            // Before base.OnEnter, which sets up the first attack from these numbers.
            attackStartPercentTime = windowStarts[0];
            attackEndPercentTime = windowEnds[0];
            damageCoefficient = windowDamage[0];
        }
        // The step runs before base.OnEnter, so the body has already moved when the base class
        // sets up its attack.
        if (isAuthority && canFlashStep)
        {
            flashStepped = FlashStep.Try(characterBody, characterMotor, GetAimRay(), GetTeam(),
                out stepFrom, out stepTo, out stepFacing);
        }
        // On other peers flashStepped is true only as read by OnDeserialize, so they show the same
        // step without running Try.
        if (flashStepped) FlashStep.Show(gameObject, characterDirection, stepFrom, stepTo, stepFacing, golden);
        base.OnEnter();

        // One extra attack per window after the first; zero or one window gives empty arrays.
        int n = Mathf.Max(0, windowStarts.Length - 1);
        extra = new OverlapAttack[n];
        entered = new bool[n];
        fired = new bool[n];
        // Extra attacks are built only on the authority; elsewhere the array holds nulls and
        // FixedUpdate only plays swing sounds and effects.
        if (isAuthority)
        {
            for (int i = 0; i < n; i++)
            {
                // Each extra window copies the base attack's settings but takes its own damage
                // from windowDamage[i + 1] and rolls its own crit.
                var attack = new OverlapAttack
                {
                    damageType = this.damageType,
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = GetTeam(),
                    damage = windowDamage[i + 1] * damageStat,
                    procCoefficient = this.procCoefficient,
                    hitEffectPrefab = this.hitEffectPrefab,
                    forceVector = this.bonusForce,
                    pushAwayForce = this.pushForce,
                    hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                    isCrit = RollCrit(),
                    impactSound = impactSound,
                };
                if (marking) MinatoDamage.Mark(attack);
                extra[i] = attack;
            }
        }

        // The trail lasts past the latest window end: with duration 0.5 and last end 0.6 it runs
        // 0.5 × 0.68 + 0.1 = 0.44 seconds.
        float lastEnd = windowEnds.Length > 0 ? windowEnds.Max() : attackEndPercentTime;
        KunaiTrail.Emit(gameObject, duration * (lastEnd + 0.08f) + 0.1f, golden);
    }

    protected override void ModifyOverlapAttack(OverlapAttack attack)
    {
        base.ModifyOverlapAttack(attack);
        if (marking) MinatoDamage.Mark(attack);
    }

    protected override void PlaySwingEffect()
    {
        // Guarded because the derived blows set swingEffectPrefab to null.
        if (swingEffectPrefab) base.PlaySwingEffect();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // Extra windows freeze during hit pause along with the base attack.
        if (extra == null || inHitPause) return;

        for (int i = 0; i < extra.Length; i++)
        {
            // Window i + 1 opens at its start fraction of duration, measured on the base class
            // stopwatch.
            if (stopwatch < duration * windowStarts[i + 1]) continue;

            if (!entered[i])
            {
                entered[i] = true;
                RoR2.Util.PlayAttackSpeedSound(swingSoundString, gameObject, attackSpeedStat);
                PlaySwingEffect();
            }

            var attack = extra[i];
            if (attack == null) continue;
            // Past the window's end the attack stops, but only after it has fired once, so a
            // window shorter than a tick still gets its hit.
            if (stopwatch > duration * windowEnds[i + 1] && fired[i]) continue;

            fired[i] = true;
            if (attack.Fire())
            {
                // Hits from extra windows go through the same OnHitEnemyAuthority as base hits,
                // which AirKunai uses to advance its chain.
                OnHitEnemyAuthority();
            }
        }
    }

    public override void OnExit()
    {
        // Stops the trail started in OnEnter even when the blow is cut short.
        KunaiTrail.Stop(gameObject);
        base.OnExit();
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        // The step positions are written only when a step happened, and OnDeserialize reads them
        // under the same flag.
        writer.Write(flashStepped);
        if (flashStepped)
        {
            writer.Write(stepFrom);
            writer.Write(stepTo);
            writer.Write(stepFacing);
        }
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        flashStepped = reader.ReadBoolean();
        if (flashStepped)
        {
            stepFrom = reader.ReadVector3();
            stepTo = reader.ReadVector3();
            stepFacing = reader.ReadVector3();
        }
    }
}

/// <summary>
/// The step in before a blow: finds an enemy in front within reach and moves the body to
/// stand just short of it.
/// </summary>
internal static class FlashStep
{
    static readonly Color rim = new Color(2.2f, 1.8f, 0.6f, 1f);
    static readonly Color fill = new Color(0.22f, 0.18f, 0.05f, 0.3f);

    /// <summary>
    /// Picks the live enemy in line of sight closest to the aim line, within 22 units and
    /// flashStepAngle, and teleports the body to stand flashStepStop short of its surface; any
    /// failed check returns false and leaves the body where it is.
    /// </summary>
    public static bool Try(CharacterBody body, CharacterMotor motor, Ray aim, TeamIndex team,
        out Vector3 from, out Vector3 to, out Vector3 facing)
    {
        from = to = facing = Vector3.zero;
        if (!body || !motor || KyuubiMode.KyuubiContent.IsExhausted(body)) return false;

        var search = new BullseyeSearch
        {
            teamMaskFilter = TeamMask.GetEnemyTeams(team),
            filterByLoS = true,
            searchOrigin = aim.origin,
            searchDirection = aim.direction,
            sortMode = BullseyeSearch.SortMode.Angle,
            maxDistanceFilter = 22f,
            maxAngleFilter = MinatoStaticValues.flashStepAngle,
        };
        search.RefreshCandidates();
        search.FilterOutGameObject(body.gameObject);
        var target = search.GetResults().FirstOrDefault(h =>
            h && h.healthComponent && h.healthComponent.alive && h.healthComponent.body);

        if (!target) return false;

        var targetBody = target.healthComponent.body;
        var toTarget = targetBody.corePosition - body.corePosition;
        // The gap is measured to the target's surface: a core 10 units away with radius 1 gives 9,
        // which must lie between flashStepMinDistance and flashStepRange.
        float gap = toTarget.magnitude - targetBody.radius;
        if (gap < MinatoStaticValues.flashStepMinDistance || gap > MinatoStaticValues.flashStepRange) return false;
        // On the ground, targets more than 3 units above or below are refused.
        if (motor.isGrounded && Mathf.Abs(toTarget.y) > 3f) return false;

        var direction = toTarget / toTarget.magnitude;
        // Stand point on the line from the target back toward the body, at radius plus
        // flashStepStop from the target's core.
        var stand = targetBody.corePosition - direction * (targetBody.radius + MinatoStaticValues.flashStepStop);
        var offset = body.footPosition - body.corePosition;
        // to is a foot position: the core-to-feet offset lowers the stand point to where the feet
        // go.
        to = stand + offset;

        if (motor.isGrounded)
        {
            // Grounded steps need floor within 4 units below a point 1 unit above the stand point;
            // with none, the step is refused rather than leaving the ground.
            if (Physics.Raycast(stand + Vector3.up, Vector3.down, out var hit, 4f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                to = hit.point;
            }
            else
            {
                return false;
            }
        }

        to = HiraishinMarks.Fit(body, to, targetBody.corePosition);
        from = body.footPosition;
        facing = new Vector3(direction.x, 0f, direction.z);
        // Facing is the flat direction to the target, or the body's current forward when the
        // target is almost straight above or below.
        facing = facing.sqrMagnitude > 0.01f ? facing.normalized : body.transform.forward;

        // SetPosition moves the transform, so the feet-to-transform offset is added to put the
        // feet on to.
        motor.Motor.SetPosition(to + (body.transform.position - body.footPosition), true);
        motor.velocity = Vector3.zero;          // and not left carrying the walk in

        return true;
    }

    /// <summary>
    /// The afterimage, the line along the step and the flash at its end. No damage.
    /// </summary>
    public static void Show(GameObject bodyObject, CharacterDirection direction, Vector3 from, Vector3 to,
        Vector3 facing, bool golden)
    {
        if (direction && facing.sqrMagnitude > 0.01f) direction.forward = facing;
        var locator = bodyObject.GetComponent<ModelLocator>();
        var model = locator ? locator.modelTransform : null;
        if (model)
        {
            Afterimage.SpawnAt(bodyObject, from, model.rotation, rim, fill, 0.3f);
        }

        // from and to are foot positions; the streak and flash are lifted one unit off the ground.
        var lift = Vector3.up;
        FlashStreak.Create(from + lift, to + lift, 0.35f, 0.22f, golden);

        if (MinatoAssets.flashEffect)
        {
            EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData
            {
                origin = to + lift,
                scale = 1f,
            }, false);
        }
    }
}

/// <summary>
/// Ground blow: one step of the ground combo, leaning forward through its wind-up. The
/// finisher uses the wide hitbox, marks, and knocks forward.
/// </summary>
public class KunaiBlow : MultiBlow
{
    float stepped;      // of the body's lean-in, what has been moved so far

    /// <summary>
    /// Clamped to 0 to 3, so out-of-range indexes reuse the first or last entry; 3 is the finisher.
    /// </summary>
    int step => Mathf.Clamp(swingIndex, 0, 3);

    public override void OnEnter()
    {
        var def = MinatoAnimator.combo[step];
        var final = step == 3;

        canFlashStep = true;
        hitboxGroupName = final ? "KunaiWideGroup" : "KunaiGroup";
        damageType = DamageTypeCombo.GenericPrimary;
        marking = final;                              // only the finisher marks
        windowStarts = def.starts;
        windowEnds = def.ends;
        // The step's comboDamage is split evenly over its windows, raised by 1.2 when there is
        // more than one: 3.0 over two windows gives 1.8 each, 3.6 in all.
        windowDamage = Enumerable.Repeat(
            MinatoStaticValues.comboDamage[step] / def.starts.Length * (def.starts.Length > 1 ? 1.2f : 1f),
            def.starts.Length).ToArray();
        procCoefficient = 1f;
        pushForce = final ? 0f : 300f;
        // The finisher knocks along the flat facing times finisherForce, falling back to world
        // forward when the facing is almost vertical.
        bonusForce = final ? (Vector3.ProjectOnPlane((characterDirection ? characterDirection.forward : transform.forward), Vector3.up)is { sqrMagnitude: > 0.0001f } h ? h.normalized : Vector3.forward) * MinatoStaticValues.finisherForce : Vector3.zero;
        baseDuration = MinatoStaticValues.comboDurations[step];
        earlyExitPercentTime = def.earlyExit;
        hitStopDuration = final ? 0.06f : 0.04f;
        attackRecoil = 0.4f;
        hitHopVelocity = 4f;
        swingSoundString = final ? MinatoSounds.kunaiHardSwing : MinatoSounds.kunaiSwing;
        hitSoundString = "";
        muzzleString = "SwingCenter";
        swingEffectPrefab = null;
        hitEffectPrefab = MinatoAssets.hitSparkEffect;
        // Invalid when the hit sound asset is missing.
        impactSound = MinatoAssets.kunaiHitSound != null ? MinatoAssets.kunaiHitSound.index : NetworkSoundEventIndex.Invalid;
        playbackRateParam = "Roll.playbackRate";

        base.OnEnter();

        if (NetworkServer.active)
        {
            // The slow lasts until the early-exit point and is granted on the server only.
            characterBody.AddTimedBuff(MinatoBuffs.slowedBuff, duration * earlyExitPercentTime);
        }
        if (final)
        {
            StormVoice.Say(gameObject, MinatoVoiceLines.Finisher, 0.6f, true);
        }
        else
        {
            StormVoice.Say(gameObject, MinatoVoiceLines.Grunt, 0.3f, false);
        }
    }

    protected override void PlayAttackAnimation()
    {
        PlayCrossfade("FullBody, Override", MinatoAnimator.combo[step].state, "Roll.playbackRate", duration, 0.05f);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // Only the authority moves the body, and the lean pauses during hit pause.
        if (!isAuthority || !characterMotor || inHitPause) return;

        // The lean ends 0.1 of the duration after the first window opens, and never ends sooner
        // than 0.1 of the duration: duration 0.6 with start 0.3 gives t = 0.24.
        float t = duration * Mathf.Max(0.1f, attackStartPercentTime + 0.1f);
        // lean is the total distance due so far; with comboSteps 2, halfway through t it is 1.
        float lean = MinatoStaticValues.comboSteps[step] * Mathf.Clamp01(stopwatch / t);

        if (lean <= stepped) return;
        var forward = characterDirection ? characterDirection.forward : transform.forward;
        forward.y = 0f;
        // Only the part not yet moved goes into rootMotion, so the total over the wind-up equals
        // comboSteps[step].
        characterMotor.rootMotion += forward.normalized * (lean - stepped);
        stepped = lean;
    }
}

/// <summary>
/// Air blow: one swing of the aerial chain, with a lunge toward a target unless a flash step
/// already moved you in.
/// </summary>
public class AirKunai : MultiBlow
{
    public int blow;

    Vector3 lunge;
    AirChain chain;

    public override void OnEnter()
    {
        // Clamped so an index from the chain count or the network that is beyond the table uses
        // the last aerial blow.
        blow = Mathf.Clamp(blow, 0, MinatoAnimator.air.Length - 1);
        var def = MinatoAnimator.air[blow];

        canFlashStep = true;
        hitboxGroupName = "KunaiWideGroup";
        damageType = DamageTypeCombo.GenericPrimary;
        windowStarts = def.starts;
        windowEnds = def.ends;
        // Unlike the ground combo, each window deals the full airDamageCoefficient, so more
        // windows mean more damage.
        windowDamage = Enumerable.Repeat(MinatoStaticValues.airDamageCoefficient, def.starts.Length).ToArray();
        procCoefficient = 1f;
        pushForce = 250f;
        bonusForce = Vector3.zero;
        baseDuration = MinatoStaticValues.airDurations[blow];
        earlyExitPercentTime = def.earlyExit;
        hitStopDuration = 0.04f;
        attackRecoil = 0.4f;
        hitHopVelocity = 6f;    // a little more lift per confirmed hit in the air
        swingSoundString = MinatoSounds.kunaiSwing;
        hitSoundString = "";
        muzzleString = "SwingCenter";
        swingEffectPrefab = null;
        hitEffectPrefab = MinatoAssets.hitSparkEffect;
        impactSound = MinatoAssets.kunaiHitSound != null ? MinatoAssets.kunaiHitSound.index : NetworkSoundEventIndex.Invalid;
        playbackRateParam = "Roll.playbackRate";

        base.OnEnter();
        StormVoice.Say(gameObject, MinatoVoiceLines.Grunt, 0.25f, false);

        // Lunge and chain are set only on the authority; elsewhere they stay zero and null.
        if (isAuthority)
        {
            // A flash step already moved you in: no lunge on top of it.
            lunge = flashStepped ? Vector3.zero : AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), MinatoStaticValues.airFollowRange, MinatoStaticValues.airFollowAngle, MinatoStaticValues.airFollowStop, MinatoStaticValues.airFollowMax);
            chain = AirChain.Get(gameObject);
        }
    }

    protected override void PlayAttackAnimation()
    {
        PlayCrossfade("FullBody, Override", MinatoAnimator.air[blow].state, "Roll.playbackRate", duration, 0.06f);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // AirHold gets the authority flag along with the lunge, chain and timing, since on other
        // peers lunge is zero and chain is null.
        AirHold.Update(isAuthority, characterMotor, lunge, chain, stopwatch, duration, inHitPause);
    }

    protected override void OnHitEnemyAuthority()
    {
        base.OnHitEnemyAuthority();
        // Each confirmed hit from any window is reported to the shared AirChain.
        if (chain) chain.Struck();
    }

    public override void OnSerialize(NetworkWriter writer)
    {
        base.OnSerialize(writer);
        // blow crosses the network so other peers play the same aerial swing.
        writer.Write(blow);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
        base.OnDeserialize(reader);
        blow = reader.ReadInt32();
    }
}
