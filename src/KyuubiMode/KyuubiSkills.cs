/*
 * Defines the attack states, tuning values and effect components for a transformed combat form.
 * KcmAirBlow takes one airborne hit's timing from an animation table. The Rasengan and Hiraishin
 * subclasses swap in their own damage, radius and target rules and, after a teleport, carry nearby
 * allies. KcmCloneThrow fires an aim-assisted projectile, and KyuubiChakra pulses material
 * emission and toggles skin flames whenever the model is visible. CloneStrike.Begin sends an
 * effect whose EffectData carries the target point, the dive start, the owner and the drop time to
 * CloneStrikeVisual.Start. Both use cloneDropTime, so the server blast fires as the client-side
 * model copy lands.
 */
using EntityStates;
using MinatoMod.Forms;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.SkillStates;
using RoR2;
using RoR2.Audio;
using RoR2.Projectile;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.KyuubiMode
{
    /// <summary>
    /// One airborne hit of a chain; the blow index picks its timing from MinatoAnimator.kcmAir and
    /// its duration from KyuubiStaticValues.airDurations.
    /// </summary>
    public class KcmAirBlow : MultiBlow, IFormState
    {
        /// <summary>
        /// Set by whoever creates the state before OnEnter; it is clamped there and sent over the
        /// network, so every copy plays the same entry.
        /// </summary>
        public int blow;
        private Vector3 lunge;
        private AirChain chain;

        public override void OnEnter()
        {
            // airDurations is read with the same clamped index, so it must have at least as many
            // entries as kcmAir; with three entries, a blow of 5 becomes 2 and -1 becomes 0.
            blow = Mathf.Clamp(blow, 0, MinatoAnimator.kcmAir.Length - 1);
            MinatoAnimator.Blow b = MinatoAnimator.kcmAir[blow];

            golden = true;
            canFlashStep = true;
            hitboxGroupName = "KyuubiGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            windowStarts = b.starts;
            windowEnds = b.ends;
            // One coefficient per hit window, so an entry with three starts yields {1.55, 1.55,
            // 1.55}.
            windowDamage = Enumerable.Repeat(KyuubiStaticValues.airDamageCoefficient, b.starts.Length).ToArray();
            procCoefficient = 1f;
            pushForce = 300f;
            bonusForce = Vector3.zero;
            baseDuration = KyuubiStaticValues.airDurations[blow];
            earlyExitPercentTime = b.earlyExit;
            hitStopDuration = 0.05f;
            attackRecoil = 0.4f;
            hitHopVelocity = 6f;
            swingSoundString = MinatoSounds.kunaiSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = MinatoAssets.hitSparkEffect;
            // Falls back to NetworkSoundEventIndex.Invalid when the hit sound asset is absent,
            // rather than dereferencing a null asset.
            impactSound = MinatoAssets.kunaiHitSound ? MinatoAssets.kunaiHitSound.index : NetworkSoundEventIndex.Invalid;
            playbackRateParam = "Roll.playbackRate";

            // All the tuning above is assigned before the base state enters, so the base starts
            // with these values in place.
            base.OnEnter();
            StormVoice.Say(gameObject, MinatoVoiceLines.Grunt, 0.25f, false);
            // The lunge and chain are resolved only on the authority; elsewhere lunge stays zero
            // and chain stays null, and the code below accepts both.
            if (isAuthority)
            {
                // A flash-stepped entry gets no lunge at all; otherwise AirFollow.Lunge is given
                // the aim ray, team and the follow limits from MinatoStaticValues.
                lunge = flashStepped ? Vector3.zero : AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), MinatoStaticValues.airFollowRange, MinatoStaticValues.airFollowAngle, MinatoStaticValues.airFollowStop, MinatoStaticValues.airFollowMax);
                chain = AirChain.Get(gameObject);
            }
        }

        protected override void PlayAttackAnimation()
        {
            // Uses the same clamped blow as OnEnter and blends in over 0.06 s, so the animation
            // state matches the timing windows chosen there.
            PlayCrossfade("FullBody, Override", MinatoAnimator.kcmAir[blow].state, "Roll.playbackRate", duration, 0.06f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Runs after the base tick, then passes the lunge, chain, elapsed stopwatch, duration
            // and hit-pause flag to AirHold.Update.
            AirHold.Update(isAuthority, characterMotor, lunge, chain, stopwatch, duration, inHitPause);
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            // chain can be null when AirChain.Get found nothing on this object, so Struck is only
            // called when one exists.
            if (chain)
            {
                chain.Struck();
            }
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // blow is written after the base payload; OnDeserialize reads in the same order, and
            // changing one side alone would misread the stream.
            writer.Write(blow);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            blow = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Form variant that only changes the orb scale and routes the strike and dash to the Kyuubi
    /// subclasses below.
    /// </summary>
    public class KcmRasenganForm : RasenganForm, IFormState
    {
        protected override float OrbScale => KyuubiStaticValues.rasenganOrbScale;

        protected override RasenganStrike Strike(HiraishinTarget at) => RasenganStrike.To<KcmRasenganStrike>(at);

        protected override RasenganDash Dash() => new KcmRasenganDash();
    }

    /// <summary>
    /// The dash variant hits with coefficient 7 in a 7 m radius.
    /// </summary>
    public class KcmRasenganDash : RasenganDash, IFormState
    {
        protected override float DamageCoefficient => KyuubiStaticValues.rasenganDamageCoefficient;
        protected override float Radius => KyuubiStaticValues.rasenganRadius;
    }

    /// <summary>
    /// The strike on a marked target hits harder and wider than the dash, coefficient 13 in 8 m,
    /// and is flagged golden.
    /// </summary>
    public class KcmRasenganStrike : RasenganStrike, IFormState
    {
        protected override float DamageCoefficient => KyuubiStaticValues.rasenganMarkDamageCoefficient;
        protected override float Radius => KyuubiStaticValues.rasenganMarkRadius;
        protected override bool Golden => true;
    }

    public class KcmHiraishinCast : HiraishinCast, IFormState
    {
        /// <summary>
        /// Chooses a teleport destination through fallbacks and spends one utility stock only when
        /// one of them yields a valid target.
        /// </summary>
        protected override HiraishinTarget Target()
        {
            // With no skill locator, no utility skill or an empty stock, returns the default
            // target without spending anything.
            if (!skillLocator || !skillLocator.utility || skillLocator.utility.stock <= 0)
            {
                return default;
            }
            Ray aim = GetAimRay();
            // Order of preference: a flying mark within Range, then a mark in the aim cone within
            // 35 m, then an enemy within 10° of aim unless the body is exhausted, then a point
            // along the aim ray.
            HiraishinTarget target = HiraishinMarks.FindFlying(characterBody, Range);
            if (!target.Valid)
            {
                target = HiraishinMarks.Find(characterBody, aim, KyuubiStaticValues.blinkRange, Angle, true);
            }
            if (!target.Valid && !KyuubiContent.IsExhausted(characterBody))
            {
                target = HiraishinMarks.AimedEnemy(characterBody, aim, KyuubiStaticValues.blinkRange, KyuubiStaticValues.blinkEnemyAngle);
            }
            if (!target.Valid)
            {
                target = HiraishinMarks.AimedPoint(characterBody, aim, KyuubiStaticValues.blinkRange);
            }
            if (target.Valid)
            {
                // Exactly one stock per successful cast; a cast that finds nothing leaves the
                // stock unchanged.
                skillLocator.utility.DeductStock(1);
            }
            return target;
        }

        protected override EntityState Jump(HiraishinTarget target) => HiraishinJump.To<KcmHiraishinJump>(target);

        protected override bool Throws => false;

        /// <summary>
        /// Throws is false, so the Idle returned here is only a placeholder result.
        /// </summary>
        protected override EntityState Throw() => new Idle();
    }

    public class KcmHiraishinJump : HiraishinJump, IFormState
    {
        protected override bool Golden => true;
        protected override bool KeepsMomentum => true;

        /// <summary>
        /// Server-only: after arriving, allies standing next to the departure point are teleported
        /// to a ring around the destination.
        /// </summary>
        protected override void Arrived(Vector3 core)
        {
            if (!NetworkServer.active)
            {
                return;
            }
            // count is the ring slot of the next carried ally, and it advances only for allies
            // actually moved.
            int count = 0;
            // ToList takes a snapshot before any ally is moved, so teleports cannot change the
            // sequence being iterated.
            foreach (CharacterBody body in HiraishinMarks.Allies(characterBody).ToList())
            {
                // When the jump itself targeted an ally, that ally is already the destination and
                // is not carried again.
                if (kind == Kind.Ally && target && body.healthComponent == target.healthComponent)
                {
                    continue;
                }
                // Squared distances are compared, so an ally counts only when its feet are within
                // 2 m of the departure point (4 against the squared distance).
                if ((body.footPosition - from).sqrMagnitude > KyuubiStaticValues.carryRadius * KyuubiStaticValues.carryRadius)
                {
                    continue;
                }
                // Slots start 120° from facing and step 60°: counts 0 to 4 give 120°, 180°, 240°,
                // 300° and 360°, and count 6 repeats 120°; near-zero facing falls back to world
                // forward.
                Vector3 ring = Quaternion.AngleAxis(120f + 60f * count, Vector3.up) * (facing.sqrMagnitude > 0.01f ? facing : Vector3.forward);
                Vector3 at = destination + ring * 1.6f;
                // The ray starts 1.5 m above the slot and reaches 2.5 m below it, so an ally lands
                // on nearby floor; with no hit, the unadjusted slot is used.
                if (Physics.Raycast(at + Vector3.up * 1.5f, Vector3.down, out RaycastHit floor, 4f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                {
                    at = floor.point;
                }
                if (MinatoAssets.flashEffect)
                {
                    EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = body.corePosition, scale = 1.4f }, true);
                    EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = at + Vector3.up, scale = 1.4f }, true);
                }
                // Half a second of invulnerability covers the ally across the teleport.
                body.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.5f);
                TeleportHelper.TeleportBody(body, at);
                count++;
            }
        }
    }

    /// <summary>
    /// Short throw state: it fires one projectile partway through, then returns to the main state.
    /// </summary>
    public class KcmCloneThrow : BaseSkillState, IFormState
    {
        /// <summary>
        /// The release comes at 30% of the duration; at attack speed 1 the duration is 0.3 s and
        /// the throw happens at 0.09 s, and at attack speed 2 it happens at 0.045 s.
        /// </summary>
        private const float releaseShare = 0.3f;
        private float duration;
        private bool thrown;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = KyuubiStaticValues.cloneThrowDuration / attackSpeedStat;
            // The gesture runs 1.4 times the state duration, so it is still playing when the state
            // ends.
            PlayCrossfade("Gesture, Override", isGrounded ? "KunaiThrow" : "AirKunaiThrow", "ThrowBomb.playbackRate", duration * 1.4f, 0.05f);
            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
            StormVoice.Say(gameObject, MinatoVoiceLines.KcmThrow, 1f, true);
            // Aim mode lasts 0.5 s past the end of the state.
            StartAimMode(duration + 0.5f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // thrown flips on every copy so the interrupt priority drops everywhere, while only
            // the authority spawns the projectile.
            if (!thrown && fixedAge >= duration * releaseShare)
            {
                thrown = true;
                if (isAuthority)
                {
                    Fire();
                }
            }
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Fire()
        {
            // Without a projectile prefab nothing is fired, but the state still runs to its end.
            if (!KyuubiContent.cloneKunaiProjectile)
            {
                return;
            }
            Ray aim = GetAimRay();
            Vector3 direction = Aimed();
            // Spawns from the aim origin toward the assisted direction, with 16 times the body's
            // damage and no knockback force.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = KyuubiContent.cloneKunaiProjectile,
                position = aim.origin,
                rotation = Util.QuaternionSafeLookRotation(direction),
                owner = gameObject,
                damage = damageStat * KyuubiStaticValues.cloneDamageCoefficient,
                force = 0f,
                crit = RollCrit()
            });
        }

        /// <summary>
        /// Aim assist: returns the direction to the enemy hurtbox nearest in angle within 8° and
        /// 110 m with line of sight, or the raw aim direction when there is none.
        /// </summary>
        private Vector3 Aimed()
        {
            Ray aim = GetAimRay();
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = true,
                searchOrigin = aim.origin,
                searchDirection = aim.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = KyuubiStaticValues.cloneKunaiRange,
                maxAngleFilter = KyuubiStaticValues.cloneAimAssist
            };
            search.RefreshCandidates();
            // Removes the thrower's own hurtboxes from the candidates.
            search.FilterOutGameObject(gameObject);
            HurtBox hit = search.GetResults().FirstOrDefault();
            return hit ? (hit.transform.position - aim.origin).normalized : aim.direction;
        }

        /// <summary>
        /// Only skill-level interrupts are accepted until the projectile is released; after that,
        /// anything can interrupt.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => thrown ? InterruptPriority.Any : InterruptPriority.Skill;
    }

    public static class KyuubiStaticValues
    {
        public const float gaugeMax = 100f;
        public const float enterThreshold = 25f;
        public const float drainPerSecond = 5f;
        public const float gaugePerArrivalHit = 3f;
        public const float gaugePerSenkoHit = 2f;
        public const float gaugePerHit = 0.5f;
        public const float gaugePerHitTransformed = 0.3f;
        public const float leftoverSealPercent = 20f;
        public const float leftoverSealRadius = 25f;
        public const float gaugePerKill = 3f;
        public const float gaugePerEliteKill = 10f;
        public const float gaugePerBossKill = 25f;
        public const float exhaustionDuration = 5f;

        public const float enterDuration = 0.6f;
        public const float enterBurstAt = 0.35f;
        public const float enterInvulnerability = 0.5f;
        public const float enterDamageCoefficient = 3f;
        public const float enterRadius = 10f;
        public const float exitDuration = 0.35f;
        public const float moveSpeedBonus = 0.15f;

        /// <summary>
        /// comboDamage, comboDurations and comboSteps are parallel arrays of four entries, read
        /// with the same step index.
        /// </summary>
        public static readonly float[] comboDamage = { 1.85f, 2.1f, 2.3f, 4.7f };
        public static readonly float[] comboDurations = { 0.45f, 0.5f, 0.5f, 0.7f };
        public static readonly float[] comboSteps = { 0.8f, 1f, 1f, 1.4f };

        public const float armsDamageCoefficient = 3f;
        public const float armsRadius = 7f;
        public const float armsForce = 1600f;

        /// <summary>
        /// Three entries; KcmAirBlow reads it with the index it clamps against kcmAir.
        /// </summary>
        public static readonly float[] airDurations = { 0.45f, 0.5f, 0.5f };
        public const float airDamageCoefficient = 1.55f;
        public const float finisherForce = 1200f;

        public const float rasenganCooldown = 4f;
        public const float rasenganDamageCoefficient = 7f;
        public const float rasenganRadius = 7f;
        public const float rasenganMarkDamageCoefficient = 13f;
        public const float rasenganMarkRadius = 8f;
        public const float rasenganOrbScale = 2f;

        public const int kunaiCharges = 3;
        public const float kunaiCooldown = 2.5f;
        public const float blinkRange = 35f;
        public const float blinkEnemyAngle = 10f;

        /// <summary>
        /// KcmHiraishinJump compares this radius squared against distances from the departure
        /// point.
        /// </summary>
        public const float carryRadius = 2f;
        public const float diveDamageCoefficient = 5.5f;
        public const float diveRadius = 8f;
        public const float cloneCooldown = 9f;
        public const float cloneThrowDuration = 0.3f;
        public const float cloneKunaiRange = 110f;
        public const float cloneAimAssist = 8f;
        public const float cloneHeight = 11f;
        /// <summary>
        /// Shared by CloneStrike's blast timer and CloneStrikeVisual's drop, which keeps the hit
        /// and the landing together.
        /// </summary>
        public const float cloneDropTime = 0.5f;
        public const float cloneDamageCoefficient = 16f;
        public const float cloneRadius = 11f;
        public const float cloneOrbScale = 5f;
    }

    /// <summary>
    /// Each frame it pulses the emission of the named body renderers, and it starts or stops skin
    /// flames when visibility changes.
    /// </summary>
    public class KyuubiChakra : MonoBehaviour
    {
        private const float pulseRate = 3.6f;
        private const float pulseDepth = 0.3f;
        /// <summary>
        /// Children are looked up by these names through the ChildLocator; a missing child or
        /// renderer is skipped.
        /// </summary>
        private static readonly string[] parts = { "KCMBody", "KCMCoat" };
        private static readonly int emColor = Shader.PropertyToID("_EmColor");
        private static readonly int fresnelBoost = Shader.PropertyToID("_FresnelBoost");

        private readonly List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();
        private readonly List<ParticleSystem> flames = new List<ParticleSystem>();
        /// <summary>
        /// A single property block is reused for every renderer on every frame.
        /// </summary>
        private MaterialPropertyBlock block;

        private CharacterModel model;
        private bool burning;

        private void Start()
        {
            block = new MaterialPropertyBlock();
            model = GetComponent<CharacterModel>();
            ChildLocator locator = GetComponent<ChildLocator>();
            foreach (string part in parts)
            {
                Transform child = locator ? locator.FindChild(part) : null;
                SkinnedMeshRenderer renderer = child ? child.GetComponent<SkinnedMeshRenderer>() : null;
                if (renderer)
                {
                    renderers.Add(renderer);
                }
            }
        }

        /// <summary>
        /// Visibility is judged from the first renderer found plus the model's invisibility count;
        /// a missing CharacterModel counts as visible.
        /// </summary>
        private bool Shown()
        {
            if (renderers.Count == 0 || !renderers[0] || !renderers[0].gameObject.activeInHierarchy || !renderers[0].enabled || renderers[0].forceRenderingOff)
            {
                return false;
            }
            return !model || model.invisibilityCount <= 0;
        }

        private void LateUpdate()
        {
            bool shown = Shown();
            Burn(shown);
            if (!shown)
            {
                return;
            }
            float t = Time.time;
            // The weights 0.6 and 0.4 keep pulse within [-1, 1], so the scale stays within 0.7 to
            // 1.3; at t = 0, pulse is 0.4 × sin 1.1 ≈ 0.36 and the scale is ≈ 1.11.
            float pulse = 0.6f * Mathf.Sin(t * pulseRate) + 0.4f * Mathf.Sin(t * pulseRate * 2.3f + 1.1f);
            float scale = 1f + pulseDepth * pulse;
            foreach (SkinnedMeshRenderer renderer in renderers)
            {
                Material material = renderer ? renderer.sharedMaterial : null;
                // Only materials that have _EmColor and whose name contains "KCM" (an ordinal,
                // case-sensitive match) are pulsed.
                if (!material || !material.HasProperty(emColor) || material.name.IndexOf("KCM", StringComparison.Ordinal) < 0)
                {
                    continue;
                }
                // The base colour is read from the shared material each frame and the override
                // goes into the property block, so scaling never compounds and the material itself
                // is left untouched.
                Color emission = material.GetColor(emColor);
                // The renderer's current block is fetched first, so any other overrides already on
                // it survive.
                renderer.GetPropertyBlock(block);
                block.SetColor(emColor, new Color(emission.r * scale, emission.g * scale, emission.b * scale, emission.a));
                if (material.HasProperty(fresnelBoost))
                {
                    // The fresnel boost swings by up to ±18% along with the same pulse.
                    block.SetFloat(fresnelBoost, material.GetFloat(fresnelBoost) * (1f + (0.18f * pulse)));
                }
                renderer.SetPropertyBlock(block);
            }
        }

        private void Burn(bool shown)
        {
            // Acts only when visibility changes, not on every frame.
            if (shown == burning)
            {
                return;
            }
            burning = shown;
            // Flames are built once, on the first visible frame; the skinned-mesh particle shape
            // needs a readable mesh, so unreadable meshes get none.
            if (shown && flames.Count == 0 && KyuubiContent.skinFlamesPrefab)
            {
                foreach (SkinnedMeshRenderer renderer in renderers)
                {
                    if (!renderer || !renderer.sharedMesh || !renderer.sharedMesh.isReadable)
                    {
                        continue;
                    }
                    GameObject effect = Instantiate(KyuubiContent.skinFlamesPrefab, transform);
                    effect.transform.localPosition = Vector3.zero;
                    foreach (ParticleSystem particles in effect.GetComponentsInChildren<ParticleSystem>())
                    {
                        ParticleSystem.ShapeModule shape = particles.shape;
                        shape.enabled = true;
                        shape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
                        shape.skinnedMeshRenderer = renderer;
                        // The coat emits at 60% of the prefab's rate.
                        if (renderer.name == "KCMCoat")
                        {
                            ParticleSystem.EmissionModule emission = particles.emission;
                            emission.rateOverTimeMultiplier *= 0.6f;
                        }
                        flames.Add(particles);
                    }
                }
            }
            foreach (ParticleSystem particles in flames)
            {
                if (!particles)
                {
                    continue;
                }
                if (shown)
                {
                    // withChildren is false because every child particle system was added to the
                    // list separately.
                    particles.Play(false);
                }
                else
                {
                    // StopEmitting lets particles already alive finish instead of vanishing at
                    // once.
                    particles.Stop(false, ParticleSystemStopBehavior.StopEmitting);
                }
            }
        }
    }

    /// <summary>
    /// Server-side timer object that fires one blast at a point once the drop time has passed.
    /// </summary>
    public class CloneStrike : MonoBehaviour
    {
        private GameObject owner;
        private Vector3 point;
        private float damage;
        private bool crit;
        private float age;

        /// <summary>
        /// Only on the server, with an owner and the effect prefab present; otherwise nothing is
        /// spawned and no blast is scheduled.
        /// </summary>
        public static void Begin(GameObject owner, Vector3 point, CharacterBody victim, float damage, bool crit)
        {
            if (!NetworkServer.active || !owner || !KyuubiContent.cloneStrikeEffect)
            {
                return;
            }
            CharacterBody user = owner.GetComponent<CharacterBody>();
            // Flattened direction from the owner's core to the point; with no CharacterBody, this
            // reduces to point - (point - forward), which is world forward.
            Vector3 toward = point - (user ? user.corePosition : point - Vector3.forward);
            toward.y = 0f;
            toward = toward.sqrMagnitude > 0.01f ? toward.normalized : Vector3.forward;
            // The dive starts 11 m above the point and 4 m back toward the owner's side.
            Vector3 start = point + Vector3.up * KyuubiStaticValues.cloneHeight - toward * 4f;
            // The EffectData carries the target point as origin, the dive start, the owner as
            // rootObject and the drop time as genericFloat, which are the fields
            // CloneStrikeVisual.Start reads back.
            EffectManager.SpawnEffect(KyuubiContent.cloneStrikeEffect, new EffectData { origin = point, start = start, rootObject = owner, genericFloat = KyuubiStaticValues.cloneDropTime }, true);
            CloneStrike strike = new GameObject("MinatoCloneStrike").AddComponent<CloneStrike>();
            strike.owner = owner;
            strike.point = point;
            strike.damage = damage;
            strike.crit = crit;
        }

        private void FixedUpdate()
        {
            // Counts fixed time; the blast fires on the first tick at or past 0.5 s and the object
            // then destroys itself, so it fires once.
            age += Time.fixedDeltaTime;
            if (age < KyuubiStaticValues.cloneDropTime)
            {
                return;
            }
            Fire();
            Destroy(gameObject);
        }

        private void Fire()
        {
            // If the owner is gone the blast is skipped, but FixedUpdate still destroys the timer.
            if (!owner)
            {
                return;
            }
            TeamComponent team = owner.GetComponent<TeamComponent>();
            // Special-skill damage with a one-second stun added.
            DamageTypeCombo combo = DamageTypeCombo.GenericSpecial;
            combo.damageType |= DamageType.Stun1s;
            // No falloff, so every target inside 11 m takes full damage; the team falls back to
            // Player when the owner has no TeamComponent.
            BlastAttack blast = new BlastAttack
            {
                attacker = owner,
                inflictor = owner,
                teamIndex = team ? team.teamIndex : TeamIndex.Player,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point + Vector3.up * 0.5f,
                radius = KyuubiStaticValues.cloneRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 1800f,
                bonusForce = Vector3.up * 1400f,
                crit = crit,
                damageType = combo,
                procCoefficient = 1f
            };
            // The blast is marked before it fires.
            MinatoDamage.Mark(blast);
            blast.Fire();
            if (MinatoAssets.rasenganBlastEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.rasenganBlastEffect, new EffectData { origin = point + Vector3.up, scale = KyuubiStaticValues.cloneRadius }, true);
            }
            if (KyuubiContent.armsBurstEffect)
            {
                EffectManager.SpawnEffect(KyuubiContent.armsBurstEffect, new EffectData { origin = point + Vector3.up, scale = KyuubiStaticValues.cloneRadius * 0.8f }, true);
            }
            // Seals within 80% of the blast radius, which is 8.8 m.
            HiraishinArrival.Seal(point, KyuubiStaticValues.cloneRadius * 0.8f, true);
            if (KyuubiContent.cloneImpactSound)
            {
                EffectManager.SimpleSoundEffect(KyuubiContent.cloneImpactSound.index, point, true);
            }
            // The shake reaches out to 44 m, four times the blast radius.
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave { amplitude = 5f, frequency = 20f, cycleOffset = 0f }, 0.6f, KyuubiStaticValues.cloneRadius * 4f, true);
        }
    }

    /// <summary>
    /// Client-side visual: a stripped copy of the owner's model dives from the start point, plays a
    /// hit pose where it lands, then vanishes.
    /// </summary>
    public class CloneStrikeVisual : MonoBehaviour
    {
        private const float linger = 0.4f;

        private GameObject holder;
        private GameObject copy;
        private Animator animator;
        private GameObject orb;
        private Vector3 start;
        private Vector3 land;
        private Quaternion diving;
        private Quaternion upright;
        private float dropTime;
        private float age;
        private bool landed;

        /// <summary>
        /// Without EffectData nothing is set up, and Update then does nothing because copy stays
        /// null.
        /// </summary>
        private void Start()
        {
            EffectComponent effect = GetComponent<EffectComponent>();
            EffectData data = effect ? effect.effectData : null;
            if (data == null)
            {
                return;
            }
            start = data.start;
            // The minimum of 0.1 s keeps age / dropTime in Update from dividing by zero.
            dropTime = Mathf.Max(0.1f, data.genericFloat);
            Vector3 toward = data.origin - start;
            toward.y = 0f;
            toward = toward.sqrMagnitude > 0.01f ? toward.normalized : Vector3.forward;
            // The copy lands 1.2 m short of the point, on the side it dives in from.
            land = data.origin - toward * 1.2f;
            // Diving faces along the flight path with its up axis set to the horizontal direction;
            // upright faces the horizontal direction once landed.
            diving = Quaternion.LookRotation((land - start).normalized, toward);
            upright = Quaternion.LookRotation(toward);
            Flash(start + Vector3.up, 2.5f);
            MakeClone(data.rootObject);
            if (data.rootObject)
            {
                StormVoice.Say(data.rootObject, MinatoVoiceLines.Rasengan, 1f, true);
            }
        }

        /// <summary>
        /// Copies the owner's model; if the owner has no model, copy stays null and the visual does
        /// nothing.
        /// </summary>
        private void MakeClone(GameObject owner)
        {
            ModelLocator locator = owner ? owner.GetComponent<ModelLocator>() : null;
            Transform model = locator ? locator.modelTransform : null;
            if (!model)
            {
                return;
            }
            holder = new GameObject("MinatoCloneHolder");
            holder.SetActive(false);                // nothing wakes until it is out where it will be seen
            copy = Instantiate(model.gameObject, holder.transform);
            // Strip runs while the copy still sits under the inactive holder; unparenting it on
            // the next line is what makes it active.
            Strip(copy);
            copy.transform.SetParent(null, false);
            copy.transform.SetPositionAndRotation(start, diving);
            // lossyScale keeps the copy at the source model's world size now that it has no
            // parent.
            copy.transform.localScale = model.lossyScale;
            foreach (Renderer renderer in copy.GetComponentsInChildren<Renderer>(true))
            {
                // The source model may have rendering forced off, and the copy must be visible
                // anyway.
                renderer.forceRenderingOff = false;
            }
            animator = copy.GetComponent<Animator>();
            if (animator)
            {
                // AlwaysAnimate keeps the dive pose animating even when the copy is off-screen.
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                animator.SetFloat("Kyuubi", 1f);
                animator.SetFloat("Roll.playbackRate", 1f);
                int layer = animator.GetLayerIndex("FullBody, Override");
                if (layer >= 0)
                {
                    animator.Play("RasenganDash", layer, 0f);
                }
            }
            ChildLocator copyLocator = copy.GetComponent<ChildLocator>();
            Transform point = copyLocator ? copyLocator.FindChild("RasenganPoint") : null;
            if (point && MinatoAssets.rasenganOrbPrefab)
            {
                // The orb is parented to the copy's RasenganPoint, so it follows that point
                // through the animation, and is scaled by 5.
                orb = Instantiate(MinatoAssets.rasenganOrbPrefab, point);
                orb.transform.localPosition = Vector3.zero;
                orb.transform.localRotation = Quaternion.identity;
                orb.transform.localScale = Vector3.one * KyuubiStaticValues.cloneOrbScale;
            }
        }

        // No physics bodies, no trails, no monobehaviours that wake the object when it is enabled.
        private static void Strip(GameObject copy)
        {
            // Joints go before rigidbodies because a Joint requires a Rigidbody; DestroyImmediate
            // empties the copy before it is activated.
            foreach (Joint joint in copy.GetComponentsInChildren<Joint>(true))
            {
                DestroyImmediate(joint);
            }
            foreach (Rigidbody body in copy.GetComponentsInChildren<Rigidbody>(true))
            {
                DestroyImmediate(body);
            }
            foreach (TrailRenderer trail in copy.GetComponentsInChildren<TrailRenderer>(true))
            {
                DestroyImmediate(trail.gameObject);
            }
            foreach (LineRenderer line in copy.GetComponentsInChildren<LineRenderer>(true))
            {
                DestroyImmediate(line.gameObject);
            }
            for (int round = 0; round < 3; round++)     // something may lean on another component being around to strip
            {
                foreach (MonoBehaviour behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    // ChildLocator is kept for the RasenganPoint lookup, and anything another
                    // component still requires waits for a later round.
                    if (!behaviour || behaviour is ChildLocator || Required(behaviour))
                    {
                        continue;
                    }
                    string type = behaviour.GetType().Name;
                    if (type == "DynamicBone" || type == "DynamicBoneCollider")
                    {
                        continue;
                    }
                    DestroyImmediate(behaviour);
                }
            }
            // Colliders are removed last, after the behaviours that might require them.
            foreach (Collider collider in copy.GetComponentsInChildren<Collider>(true))
            {
                DestroyImmediate(collider);
            }
        }

        // Going before the thing something else needs would only raise an error, and would not do what was asked.
        private static bool Required(Component component)
        {
            // True when another component on the same object declares RequireComponent for this
            // type or a base of it, checking all three type slots of the attribute.
            Type type = component.GetType();
            foreach (Component other in component.GetComponents<Component>())
            {
                if (!other || other == component)
                {
                    continue;
                }
                foreach (RequireComponent require in other.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if ((require.m_Type0 != null && require.m_Type0.IsAssignableFrom(type))
                     || (require.m_Type1 != null && require.m_Type1.IsAssignableFrom(type))
                     || (require.m_Type2 != null && require.m_Type2.IsAssignableFrom(type)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void Update()
        {
            // Nothing to animate if the model could not be copied.
            if (!copy)
            {
                return;
            }
            age += Time.deltaTime;
            if (!landed)
            {
                float p = Mathf.Clamp01(age / dropTime);
                // Squaring p makes the copy accelerate: at half the drop time it has covered 25%
                // of the path.
                copy.transform.position = Vector3.Lerp(start, land, p * p);
                if (p >= 1f)
                {
                    Land();
                }
                return;
            }
            // age keeps counting after landing; with a 0.5 s drop, the copy is cleared at 0.9 s.
            if (age >= dropTime + linger)
            {
                Flash(copy.transform.position + Vector3.up, 1.6f);
                Clear();
            }
        }

        /// <summary>
        /// Snaps the copy to the landing pose, removes the orb and plays the hit animation.
        /// </summary>
        private void Land()
        {
            landed = true;
            copy.transform.SetPositionAndRotation(land, upright);
            if (orb)
            {
                Destroy(orb);
            }
            if (animator)
            {
                int layer = animator.GetLayerIndex("FullBody, Override");
                if (layer >= 0)
                {
                    animator.Play("RasenganHit", layer, 0f);
                }
            }
        }

        private static void Flash(Vector3 point, float scale)
        {
            if (MinatoAssets.flashEffect)
            {
                // Spawned without network transmission, because this visual already runs on each
                // client.
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = point, scale = scale }, false);
            }
        }

        /// <summary>
        /// Can be called more than once; OnDestroy also calls it so the copy and holder never
        /// outlive this component.
        /// </summary>
        private void Clear()
        {
            if (copy)
            {
                Destroy(copy);
            }
            if (holder)
            {
                Destroy(holder);
            }
            copy = null;
            holder = null;
        }

        private void OnDestroy()
        {
            Clear();
        }
    }
}
