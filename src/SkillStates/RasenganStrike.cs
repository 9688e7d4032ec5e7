/*
 * Blinks the body to a marked kunai or enemy and bursts the rasengan where it arrives. The
 * authority picks the destination and facing in OnEnter and sends them, along with the target,
 * through OnSerialize; other copies rebuild the target from those values. The blink happens once,
 * after blinkTime in FixedUpdate or in OnExit if the state ends first. The server absorbs the
 * seals around the blast point, the authority fires the blasts, and the state returns to main
 * after its recovery.
 */
using EntityStates;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.KyuubiMode;
using RoR2;
using RoR2.Audio;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    // The press. Blinks to a marked kunai or enemy and bursts the rasengan on arrival, gathering the
    // seals around it into the blast.
    public class RasenganStrike : BaseSkillState, IRasenganState
    {
        const float blinkTime = 0.05f;
        const float recoverDuration = 0.4f;
        const float minimumRecover = 0.15f;

        public GameObject kunai;
        public HurtBoxReference enemyReference;
        public bool atEnemy;
        public Vector3 destination;
        public Vector3 facing;

        internal HurtBox enemy;
        bool blinked;
        float blinkedAt;

        protected virtual float DamageCoefficient => MinatoStaticValues.rasenganMarkDamageCoefficient;
        protected virtual float Radius => MinatoStaticValues.rasenganMarkRadius;
        protected virtual bool Golden => false;

        /// <summary>
        /// A kunai takes precedence; the enemy is used only when the target has no kunai, and with
        /// neither the strike has no target at all.
        /// </summary>
        public static T To<T>(HiraishinTarget target) where T : RasenganStrike, new()
        {
            T strike = new T();
            if (target.kunai)
            {
                strike.kunai = target.kunai.gameObject;
            }
            else if (target.enemy)
            {
                strike.atEnemy = true;
                strike.enemy = target.enemy;
                strike.enemyReference = HurtBoxReference.FromHurtBox(target.enemy);
            }
            return strike;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority)
            {
                // If an enemy target has already gone, the blink falls back to the kunai, or to the
                // place the press was taken on.
                CharacterBody body = enemy && enemy.healthComponent ? enemy.healthComponent.body : null;
                // An enemy destination is placed beside the body of its health component, not at
                // the hurtbox itself.
                if (atEnemy && body)
                {
                    destination = HiraishinMarks.PlaceBy(characterBody, body, characterBody.corePosition, out facing);
                }
                else if (kunai)
                {
                    destination = HiraishinMarks.PlaceAt(characterBody, kunai.transform.position,
                        characterBody.corePosition, out facing);
                }
                else
                {
                    // With no usable target the blink lands where the body already stands.
                    destination = characterBody.footPosition;
                    facing = characterDirection ? characterDirection.forward : transform.forward;
                }
            }
            else if (atEnemy)
            {
                // Remote copies resolve the enemy from the serialized reference.
                enemy = enemyReference.ResolveHurtBox();
            }

            if (NetworkServer.active)
            {
                // The invincibility lasts 0.35 s, covering the 0.05 s blink and a short window
                // after it.
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, blinkTime + 0.3f);
                characterBody.AddTimedBuff(MinatoBuffs.flashBuff, MinatoStaticValues.flashDuration);
            }

            Afterimage.Spawn(gameObject, new Color(2.4f, 1.9f, 0.6f, 1f), new Color(0.25f, 0.2f, 0.05f, 0.35f), 0.35f);

            if (MinatoAssets.flashEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData
                {
                    origin = characterBody.corePosition,
                    scale = 1.2f
                }, false);
            }

            // The streak runs from the core to core height above the destination, which is a foot
            // position.
            FlashStreak.Create(characterBody.corePosition, destination + (characterBody.corePosition - characterBody.footPosition),
                0.35f, 0.25f, Golden);

            Util.PlaySound(MinatoSounds.blinkOut, gameObject);
            StormVoice.Say(gameObject, MinatoVoiceLines.RasenganMark, 1f, true);
            LaunchFlight.Begin(characterBody, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The blink waits for blinkTime so the departure effects play from the old position
            // first.
            if (!blinked && fixedAge >= blinkTime) Blink();
            if (blinked && characterDirection && facing.sqrMagnitude > 0.01f)
            {
                characterDirection.forward = facing;
            }

            if (!isAuthority) return;

            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
            }

            // Recovery counts from the blink; before it resting has no effect, because blinked is
            // false.
            float resting = fixedAge - blinkedAt;
            if (blinked && (resting >= recoverDuration
                || resting >= minimumRecover && SkillCancel.Requested(skillLocator, inputBank, true)))
            {
                outer.SetNextStateToMain();
            }
        }

        void Blink()
        {
            blinked = true;
            blinkedAt = fixedAge;

            if (isAuthority && characterMotor)
            {
                // The destination is a foot position, so the transform's offset from the feet is
                // added to land the feet on it.
                characterMotor.Motor.SetPosition(destination + (transform.position - characterBody.footPosition), true);
                characterMotor.velocity = Vector3.zero;
            }

            if (characterDirection) characterDirection.forward = facing;

            // The arrival point sits at core height above the destination, for the effect and for
            // the fallback blast point.
            Vector3 arrival = destination + (characterBody.corePosition - characterBody.footPosition);

            if (MinatoAssets.flashEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData
                {
                    origin = arrival,
                    scale = 1.2f
                }, false);
            }

            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate", 0.8f, 0.03f);

            // A kunai still in flight is picked up when it is used as the destination.
            if (!atEnemy && kunai && NetworkServer.active
                && kunai.GetComponent<HiraishinKunai>() && kunai.GetComponent<HiraishinKunai>().Flying)
            {
                HiraishinKunai.PickUp(kunai);
            }

            HealthComponent health = enemy ? enemy.healthComponent : null;
            CharacterBody enemyBody = health ? health.body : null;
            // Without a live enemy body the blast goes off 1.2 units ahead of the arrival, along
            // the facing.
            Vector3 blastPoint = enemyBody ? enemyBody.corePosition : arrival + facing * 1.2f;
            // Every copy counts the seals, but only the authority uses the count, for the blasts.
            int seals = HiraishinMarks.SealsAround(GetTeam(), enemyBody, blastPoint, Radius);

            // The seals are counted first, then absorbed on the server.
            if (NetworkServer.active)
            {
                HiraishinMarks.Absorb(characterBody, enemyBody, blastPoint, Radius);
            }

            RasenganCast.Get(gameObject).Clear();

            if (!isAuthority) return;

            // Each seal widens the blast up to the cap, and Max keeps it at least Radius; for
            // example Radius 8, 2 per seal and a cap of 14 give 8 with no seals, 12 with two and
            // 14 with five.
            float blastRadius = Mathf.Max(Radius, Mathf.Min(MinatoStaticValues.rasenganSealMaxRadius, Radius + seals * MinatoStaticValues.rasenganSealRadius));
            // One crit roll is shared by both blasts.
            bool crit = RollCrit();

            RasenganBlast.Fire(gameObject, GetTeam(), DamageCoefficient * damageStat, crit, blastPoint,
                blastRadius, lift: MinatoStaticValues.rasenganLaunchForce, arrival: true);

            if (seals > 0)
            {
                // Seal damage grows linearly with the number of seals counted.
                RasenganBlast.FireSeals(gameObject, GetTeam(), seals * MinatoStaticValues.rasenganSealDamageCoefficient * damageStat, crit,
                    blastPoint, blastRadius);
            }

            KyuubiContent.ArrivalBurst(characterBody, arrival);
        }

        public override void OnExit()
        {
            // A strike that ends before blinking still blinks, so the move and the blasts always
            // happen.
            if (!blinked) Blink();

            base.OnExit();
        }

        /// <summary>
        /// Before the blink only death can interrupt; after it a skill can.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() =>
            blinked ? InterruptPriority.Skill : InterruptPriority.Death;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);

            writer.Write(atEnemy);
            // atEnemy decides whether the enemy reference or the kunai is written, and
            // OnDeserialize reads them back in the same order.
            if (atEnemy) enemyReference.Write(writer);
            else writer.Write(kunai);
            writer.Write(destination);
            writer.Write(facing);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);

            atEnemy = reader.ReadBoolean();
            if (atEnemy)
            {
                enemyReference = new HurtBoxReference();
                enemyReference.Read(reader);
            }
            else
            {
                kunai = reader.ReadGameObject();
            }
            destination = reader.ReadVector3();
            facing = reader.ReadVector3();
        }
    }
}
