/*
 * Plays a spawn intro. The body is hidden and held in place; once the screen is clear, or after
 * maxWait seconds, a kunai drops onto a spot just ahead of the feet and sticks. The body then
 * appears on it with flash effects and strikes a pose. All beats are timed from showStart;
 * fixed-step flags fire each beat once on every peer, while the frame-rate Update moves the camera
 * and the falling kunai. Only the authority ends the state: at duration, or on player input after
 * skippableAfter. OnExit undoes the hiding, aim lock, camera and invincibility at whatever point
 * the state is left.
 */
using EntityStates;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    public class MinatoIntro : BaseState
    {
        const float maxWait = 6.0f;
        const float kunaiHeight = 16.0f;
        const float kunaiFall = 0.45f;
        const float appearAt = 1.0f;
        const float landDuration = 0.5f;
        const float poseAt = 1.45f;
        const float poseDuration = 2.3f;
        const float duration = 3.7f;
        /// <summary>
        /// Seconds into the show after which player input can end it, and the interrupt priority
        /// drops.
        /// </summary>
        const float skippableAfter = 1.3f;

        CharacterModel characterModel;
        AimAnimator aimAnimator;
        IntroCamera introCamera;
        Vector3 feet;
        Vector3 forward;
        Vector3 sky;
        Vector3 ground;
        GameObject kunai;
        /// <summary>
        /// True while this state holds one invisibility count, so Reveal releases it exactly once.
        /// </summary>
        bool hidden;
        bool showing;
        float showStart;
        bool stuck;
        bool appeared;
        bool posed;

        /// <summary>
        /// Seconds since the show began; this is only meaningful once showing is true.
        /// </summary>
        float showTime => fixedAge - showStart;

        public override void OnEnter()
        {
            base.OnEnter();

            feet = characterBody.footPosition;
            forward = characterDirection ? characterDirection.forward : transform.forward;
            forward.y = 0.0f;
            // A facing with no horizontal part falls back to world forward.
            forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            ground = feet + forward * 0.35f;
            // The kunai starts 16 units above the landing spot and 3 units further forward, so it
            // falls slightly back toward the body.
            sky = ground + Vector3.up * kunaiHeight + forward * 3.0f;

            Transform model = GetModelTransform();
            characterModel = model ? model.GetComponent<CharacterModel>() : null;
            if (characterModel)
            {
                characterModel.invisibilityCount++;
                hidden = true;
            }

            aimAnimator = GetAimAnimator();
            // Disabled for the intro and turned back on in OnExit.
            if (aimAnimator)
            {
                aimAnimator.enabled = false;
            }

            // Camera shots keyed by show time; the shot times line up with kunaiFall, appearAt and
            // duration.
            introCamera = new IntroCamera(gameObject, feet, forward, new IntroCamera.Shot[]
            {
                new IntroCamera.Shot(0.0f, 22.0f, 8.0f, 0.5f, 7.0f, 62.0f),
                new IntroCamera.Shot(kunaiFall, 18.0f, 7.0f, 0.9f, 0.6f, 58.0f),
                new IntroCamera.Shot(appearAt, 15.0f, 6.0f, 1.1f, 0.9f, 55.0f),
                new IntroCamera.Shot(1.7f, 8.0f, 5.0f, 1.3f, 1.2f, 50.0f),
                new IntroCamera.Shot(3.1f, -26.0f, 3.6f, 1.55f, 1.45f, 40.0f),
                new IntroCamera.Shot(duration, -30.0f, 3.4f, 1.55f, 1.5f, 38.0f)
            });

            if (NetworkServer.active)
            {
                // Server-side invincibility for the whole intro; OnExit removes it.
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            if (isAuthority && characterMotor)
            {
                characterMotor.velocity = Vector3.zero;
            }
        }

        public override void Update()
        {
            base.Update();

            // The camera holds its first shot until the show starts.
            introCamera.Update(showing ? age - showStart : 0.0f);

            if (kunai && !stuck)
            {
                // Squaring the progress eases the fall in: at half of kunaiFall the kunai is a
                // quarter of the way down.
                float fall = Mathf.Clamp01((age - showStart) / kunaiFall);
                kunai.transform.position = Vector3.Lerp(sky, ground, fall * fall);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority && characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                // Only downward vertical speed is kept, so the body can settle onto the ground but
                // cannot drift or rise.
                characterMotor.velocity = new Vector3(0.0f, Mathf.Min(0.0f, characterMotor.velocity.y), 0.0f);
            }

            if (!showing)
            {
                // Waits for IntroCamera.ScreenClear, but no longer than maxWait.
                if (!IntroCamera.ScreenClear() && fixedAge < maxWait)
                {
                    return;
                }

                showing = true;
                showStart = fixedAge;
                DropKunai();
            }

            float t = showTime;

            // Each beat fires once through its flag, on every peer, in the order stick, appear,
            // pose.
            if (!stuck && t >= kunaiFall)
            {
                stuck = true;
                Stick();
            }

            if (!appeared && t >= appearAt)
            {
                appeared = true;
                Appear();
            }

            if (!posed && t >= poseAt)
            {
                posed = true;
                PlayCrossfade("FullBody, Override", "IntroPose", "Roll.playbackRate",
                    poseDuration, 0.15f);

                StormVoice.Say(gameObject, MinatoVoiceLines.Intro, 1.0f, true);
            }

            if (!isAuthority)
            {
                return;
            }

            // Ends at duration. From skippableAfter on, it also ends as soon as WantsToGo sees
            // input.
            if (t >= duration || (t >= skippableAfter && WantsToGo()))
            {
                outer.SetNextStateToMain();
            }
        }

        void DropKunai()
        {
            if (!MinatoAssets.kunaiVisualPrefab)
            {
                return;
            }

            // A local visual made on each peer with Object.Instantiate, not spawned over the
            // network. Stick pins it in place, and Appear or OnExit destroys it.
            kunai = Object.Instantiate(MinatoAssets.kunaiVisualPrefab, sky,
                Quaternion.LookRotation(Vector3.down, forward));
            kunai.transform.localScale *= 1.4f;

            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
        }

        void Stick()
        {
            if (kunai)
            {
                // Snaps the kunai to rest just above the ground point, wherever the frame-driven
                // fall had reached.
                kunai.transform.position = ground + Vector3.up * 0.15f;
            }

            HiraishinArrival.Seal(ground, 1.6f, false);

            Util.PlaySound(MinatoSounds.kunaiStick, gameObject);

            ShakeEmitter.CreateSimpleShakeEmitter(ground, new Wave
            {
                amplitude = 0.8f,
                frequency = 25.0f,
                cycleOffset = 0.0f
            }, 0.15f, 20.0f, true);
        }

        /// <summary>
        /// Swaps the kunai for the body. It reveals the body first, then sends a streak from 30
        /// units up and 8 ahead down onto the body, then plays the arrival effects.
        /// </summary>
        void Appear()
        {
            Reveal();

            if (kunai)
            {
                Object.Destroy(kunai);
            }

            Vector3 body = characterBody.corePosition;
            FlashStreak.Create(body + Vector3.up * 30.0f + forward * 8.0f, body, 0.9f, 0.4f, false);

            if (MinatoAssets.flashEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData
                {
                    origin = body,
                    scale = 2.6f
                }, false);
            }

            HiraishinArrival.Seal(feet, 4.5f, false);

            Afterimage.Spawn(gameObject, new Color(2.6f, 2.0f, 0.5f, 1.0f),
                new Color(0.3f, 0.24f, 0.05f, 0.45f), 0.6f);

            PlayCrossfade("FullBody, Override", "HiraishinLand", "Roll.playbackRate",
                landDuration, 0.02f);

            Util.PlaySound(MinatoSounds.blinkIn, gameObject);

            ShakeEmitter.CreateSimpleShakeEmitter(feet, new Wave
            {
                amplitude = 2.5f,
                frequency = 25.0f,
                cycleOffset = 0.0f
            }, 0.3f, 25.0f, true);
        }

        void Reveal()
        {
            if (!hidden)
            {
                return;
            }

            hidden = false;
            if (characterModel)
            {
                characterModel.invisibilityCount--;
            }
        }

        bool WantsToGo()
        {
            if (!inputBank)
            {
                return false;
            }

            // Any of these counts as input: a move magnitude above 0.2 (0.04 squared), jump,
            // sprint, or any skill button.
            return inputBank.moveVector.sqrMagnitude > 0.04f
                || inputBank.jump.down
                || inputBank.sprint.down
                || inputBank.skill1.down || inputBank.skill2.down
                || inputBank.skill3.down || inputBank.skill4.down;
        }

        /// <summary>
        /// Undoes everything OnEnter set up, because the state can also end through an interrupt.
        /// </summary>
        public override void OnExit()
        {
            Reveal();

            if (kunai)
            {
                Object.Destroy(kunai);
            }

            if (aimAnimator)
            {
                aimAnimator.enabled = true;
            }

            introCamera.Release(0.6f);

            if (NetworkServer.active)
            {
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Until input can skip the intro, only Death priority interrupts; after that, a Skill
            // can.
            return showing && showTime >= skippableAfter ? InterruptPriority.Skill
                : InterruptPriority.Death;
        }
    }
}
