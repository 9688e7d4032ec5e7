/*
 * Runs a downward dive skill in three phases: a short hover, a fast angled drop, then a landing
 * blast with a recovery window. The authority fixes the dive direction on entry and sends it with
 * the state. It then drives the motor, checks the landing conditions each fixed step and fires the
 * blast in Land. Other peers play the start effects, and the landing visuals once they see the
 * body grounded mid-dive. LandVisuals sets the landed flag, which switches FixedUpdate into
 * recovery and lowers the interrupt priority. Subclasses change the blast and the effects through
 * the virtual properties.
 */
using EntityStates;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.KyuubiMode;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    public class KunaiDive : BaseSkillState
    {
        const float startDuration = 0.15f;
        const float landDuration = 0.4f;
        const float minimumRecover = 0.12f;
        const float contactRadius = 1.8f;

        /// <summary>
        /// Unit dive direction, set by the authority in OnEnter and carried to other peers by
        /// OnSerialize.
        /// </summary>
        Vector3 direction;
        Vector3 start;
        /// <summary>
        /// False during the hover of the first startDuration seconds, true once the drop begins.
        /// </summary>
        bool diving;
        bool landed;
        /// <summary>
        /// Seconds since landing; it times the recovery window.
        /// </summary>
        float landAge;
        /// <summary>
        /// fixedAge at which the next afterimage may spawn.
        /// </summary>
        float nextImage;

        /// <summary>
        /// A subclass can override these to change the damage and radius, or to turn on the golden
        /// burst effect.
        /// </summary>
        protected virtual bool Golden => false;
        protected virtual float DamageCoefficient => MinatoStaticValues.diveDamageCoefficient;
        protected virtual float Radius => MinatoStaticValues.diveRadius;

        static readonly Color rim = new Color(2.2f, 1.8f, 0.6f, 1.0f);
        static readonly Color fill = new Color(0.22f, 0.18f, 0.05f, 0.3f);

        public override void OnEnter()
        {
            base.OnEnter();

            if (base.isAuthority)
            {
                Vector3 aim = characterDirection ? characterDirection.forward : transform.forward;
                aim.y = 0.0f;
                // The flattened facing is tilted mostly downward. Facing +Z gives (0, -1, 0.45)
                // normalized, about (0, -0.91, 0.41), roughly 24 degrees off vertical. A facing
                // with no horizontal part normalizes to zero and gives a straight drop.
                direction = (aim.normalized * 0.45f + Vector3.down).normalized;

                // Puts the Weapon state machine back to idle if it is mid-combo.
                SkillCancel.CancelCombo(gameObject);
            }

            // Recorded on every peer so the landing streak starts where the dive began.
            start = characterBody.corePosition;

            PlayCrossfade("FullBody, Override", "DiveStart", "Roll.playbackRate",
                0.3f, 0.05f);

            Util.PlaySound(MinatoSounds.kunaiHardSwing, gameObject);

            StormVoice.Say(gameObject, MinatoVoiceLines.Dive, 0.7f, true);

            KunaiTrail.Emit(gameObject, 2.0f, Golden);

            LaunchFlight.Begin(characterBody, true);

            StartAimMode(1.0f, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (landed)
            {
                landAge += Time.fixedDeltaTime;

                // Recovery ends after landDuration, or earlier once minimumRecover has passed and
                // a ready skill is pressed or held.
                if (base.isAuthority && (landAge >= landDuration ||
                    (landAge >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true))))
                {
                    outer.SetNextStateToMain();
                }

                return;
            }

            // Until this point the authority holds a small upward velocity, which is the hover.
            if (!diving && base.fixedAge >= startDuration)
            {
                diving = true;
                PlayCrossfade("FullBody, Override", "DiveFall", 0.05f);
            }

            // While dropping, an afterimage spawns about every 0.05 s of fixed age.
            if (diving && base.fixedAge >= nextImage)
            {
                nextImage = base.fixedAge + 0.05f;

                Afterimage.Spawn(gameObject, rim, fill, 0.25f);
            }

            bool grounded = characterMotor && characterMotor.isGrounded;

            // Non-authority peers never move the body or fire the blast. They only show the
            // landing once the synced body reads as grounded.
            if (!base.isAuthority)
            {
                if (diving && grounded)
                {
                    LandVisuals();
                }

                return;
            }

            if (!characterMotor)
            {
                return;
            }

            if (!diving)
            {
                characterMotor.velocity = Vector3.up * 1.5f;
                return;
            }

            characterMotor.velocity = direction * MinatoStaticValues.diveSpeed;

            // The hover ends at 0.15 s, so the 0.2 s threshold keeps ground contact from counting
            // until the drop is under way. Touching an enemy within contactRadius of the feet also
            // lands the dive, as does passing diveMaxDuration.
            if ((grounded && base.fixedAge > 0.2f)
                || Targets.EnemyNear(gameObject, base.GetTeam(), characterBody.footPosition, contactRadius)
                || base.fixedAge > MinatoStaticValues.diveMaxDuration)
            {
                Land();
            }
        }

        /// <summary>
        /// Runs on the authority only. It stops the body and fires the blast at the feet, then
        /// spawns the effects and enters the landed phase.
        /// </summary>
        void Land()
        {
            Vector3 point = characterBody.footPosition;

            characterMotor.velocity = Vector3.zero;

            // The blast is centred half a unit above the feet, has no falloff, and pushes hit
            // bodies outward and upward.
            BlastAttack attack = new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point + Vector3.up * 0.5f,
                radius = Radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = DamageCoefficient * damageStat,
                baseForce = 800.0f,
                bonusForce = Vector3.up * 500.0f,
                crit = RollCrit(),
                damageType = DamageTypeCombo.GenericPrimary,
                procCoefficient = 1.0f
            };
            MinatoDamage.Mark(attack);
            attack.Fire();

            HiraishinArrival.Seal(point, Radius, true);

            if (MinatoAssets.flashEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.flashEffect,
                    new EffectData
                    {
                        origin = point + Vector3.up,
                        scale = Radius * 0.6f
                    }, true);
            }

            // Golden dives add the burst effect at the full blast radius.
            if (Golden && KyuubiContent.armsBurstEffect)
            {
                EffectManager.SpawnEffect(KyuubiContent.armsBurstEffect,
                    new EffectData
                    {
                        origin = point + Vector3.up,
                        scale = Radius
                    }, true);
            }

            if (MinatoAssets.kunaiHitSound)
            {
                EffectManager.SimpleSoundEffect(MinatoAssets.kunaiHitSound.index, point, true);
            }

            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave
            {
                amplitude = 2.5f,
                frequency = 25.0f,
                cycleOffset = 0.0f
            }, 0.3f, 25.0f, true);

            LandVisuals();
        }

        /// <summary>
        /// The landed guard means this runs once per dive, whether it is reached through Land on
        /// the authority or through the grounded check on other peers.
        /// </summary>
        void LandVisuals()
        {
            if (landed)
            {
                return;
            }

            landed = true;

            KunaiTrail.Stop(gameObject);

            FlashStreak.Create(start, characterBody.corePosition, 0.45f, 0.3f, Golden);

            PlayCrossfade("FullBody, Override", "DiveLand", "Roll.playbackRate",
                0.8f, 0.04f);
        }

        public override void OnExit()
        {
            // Leaving before landing fades the override layer out; a landed exit leaves DiveLand
            // playing.
            if (!landed)
            {
                PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            }

            // The trail is stopped here as well because the state can be interrupted before
            // LandVisuals runs.
            KunaiTrail.Stop(gameObject);

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before landing, only PrioritySkill or higher can interrupt; after landing, anything
            // can.
            return landed ? InterruptPriority.Any : InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(UnityEngine.Networking.NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(direction);
        }

        public override void OnDeserialize(UnityEngine.Networking.NetworkReader reader)
        {
            base.OnDeserialize(reader);
            direction = reader.ReadVector3();
        }
    }
}
