/*
 * Adds wall climbing to the main character state. The authority climbs while jump is held in the
 * air and a raycast at chest height finds a steep world surface. Climbing switches gravity off
 * through the anti-gravity count and turns input into velocity along the wall; letting go of the
 * wall while rising near its top gives a ledge boost. Other peers infer climbing from the synced
 * velocity and the same raycast, so facing and animation match. A WallMemory component carries the
 * wall direction across a state change so the next main state can resume the climb, and every peer
 * drives the wall animation layer and heading.
 */
using EntityStates;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    public class MinatoMain : GenericCharacterMain
    {
        const float chestHeight = 1.2f;
        const float shinHeight = 0.35f;
        const float maxWallNormalUp = 0.6f;
        const float wallAcceleration = 90.0f;
        const float wallTurnRate = 12.0f;

        internal const float stickSpeed = 1.0f;
        const float stillSpeed = 0.5f;
        const float ledgeForwardCoefficient = 0.5f;

        const float headingTurnRate = 720.0f;
        const float aimAlongWall = 0.35f;
        const float remoteStickSpeed = 2.0f;
        const float remoteFallMargin = 1.5f;

        const string wallLayer = "Wall, Override";
        const string runState = "WallRun";
        const string hangState = "WallHang";
        const string wallRunRate = "WallRun.playbackRate";
        const string wallHeadingParameter = "WallHeading";
        const string releaseState = "BufferEmpty";

        /// <summary>
        /// Character turn speed saved while facing is locked to the wall; -1 means nothing is
        /// saved.
        /// </summary>
        float normalTurnSpeed = -1.0f;

        bool climbing;
        /// <summary>
        /// Tracks whether this state holds one anti-gravity count, so SetGravity adds and removes
        /// it in pairs.
        /// </summary>
        bool gravityOff;
        /// <summary>
        /// Horizontal unit direction pointing into the wall, smoothed as the wall surface turns.
        /// </summary>
        Vector3 intoWall;
        /// <summary>
        /// Velocity along the wall face, not including the push into the wall.
        /// </summary>
        Vector3 wallVelocity;

        /// <summary>
        /// Heading on the wall in degrees: 0 is up, -90 is toward the side vector, 90 is away from
        /// it, 180 is down. It eases toward targetHeading each frame.
        /// </summary>
        float heading;
        float targetHeading;
        bool snapHeading;
        string wallAnimation;
        /// <summary>
        /// Cached result of the heading parameter check: 0 unknown, -1 absent, 1 present.
        /// </summary>
        int headingParameterFound;

        /// <summary>
        /// Wall direction handed over from the previous main state; it is used for the first wall
        /// search and then cleared.
        /// </summary>
        Vector3 resumeWall;

        public override void OnEnter()
        {
            base.OnEnter();

            // Only the authority resumes from memory, but every peer clears it so an old value
            // cannot be picked up later.
            WallMemory memory = GetComponent<WallMemory>();
            if (memory)
            {
                if (isAuthority)
                {
                    resumeWall = memory.wallInto;
                }

                memory.wallInto = Vector3.zero;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority)
            {
                UpdateClimbing();
            }
            else
            {
                UpdateRemoteClimbing();
            }

            if (climbing)
            {
                FaceWall();
            }

            UpdateWallAnimation();
        }

        public override void Update()
        {
            base.Update();

            if (climbing)
            {
                FaceWall();
            }

            // The heading eases at frame rate so the animation turns smoothly.
            TurnOnWall();
        }

        public override void OnExit()
        {
            // Saves the wall so the next state's OnEnter can pick the climb back up.
            if (climbing && isAuthority)
            {
                WallMemory.Get(gameObject).wallInto = intoWall;
            }

            StopClimbing();
            UpdateWallAnimation();

            base.OnExit();
        }

        public override void ProcessJump()
        {
            RaycastHit hit;

            // When airborne with a wall in front, the jump press is consumed, so holding jump
            // climbs instead of jumping.
            if (hasCharacterMotor && jumpInputReceived
                && !characterMotor.isGrounded
                && FindWall(chestHeight, WallDirection(), out hit))
            {
                jumpInputReceived = false;
                return;
            }

            base.ProcessJump();
        }

        void UpdateClimbing()
        {
            if (!hasCharacterMotor || !hasInputBank)
            {
                StopClimbing();
                return;
            }

            // Climbing needs jump held while airborne and a wall within reach at chest height.
            bool holding = base.inputBank.jump.down && !characterMotor.isGrounded;
            RaycastHit hit = default;
            bool wallFound = holding && FindWall(chestHeight, WallDirection(), out hit);

            // The handed-over wall is only used for this first search.
            resumeWall = Vector3.zero;

            if (wallFound)
            {
                Climb(hit);
                return;
            }

            if (climbing)
            {
                // Captured before StopClimbing clears the velocity and state.
                bool upward = wallVelocity.y > 0.5f;
                Vector3 into = intoWall;

                StopClimbing();

                // This is a ledge: while rising, the chest ray lost the wall but the shin-height
                // ray still hits it. The body is launched up by at least climbLedgeBoost and
                // forward at half its move speed to clear the edge.
                if (holding && upward && FindWall(shinHeight, into, out hit))
                {
                    float lift = Mathf.Max(MinatoStaticValues.climbLedgeBoost, ClimbSpeed());
                    characterMotor.velocity = Vector3.up * lift + into * base.characterBody.moveSpeed * ledgeForwardCoefficient;
                }
            }
        }

        void Climb(RaycastHit wall)
        {
            Vector3 wallInto = WallInto(wall);

            if (!climbing)
            {
                climbing = true;
                intoWall = wallInto;
                wallVelocity = Vector3.zero;
                targetHeading = 0.0f;
                snapHeading = true;
            }
            else
            {
                // Eases toward the new wall direction. At a 0.02 s step the factor is 1 - e^-0.24,
                // so it moves about 0.21 of the way per step.
                intoWall = Vector3.Slerp(intoWall, wallInto, 1.0f - Mathf.Exp(-wallTurnRate * Time.fixedDeltaTime)).normalized;
            }

            SetGravity(false);

            Vector3 input = moveVector;
            input.y = 0.0f;

            if (input.sqrMagnitude > 0.01f)
            {
                input.Normalize();
            }

            // Input toward the wall becomes upward speed and input away from it becomes downward
            // speed; the part along the wall moves sideways. For example, full input into the wall
            // climbs straight up at ClimbSpeed.
            float into = Vector3.Dot(input, intoWall);
            Vector3 rise = input - intoWall * into;
            Vector3 target = (Vector3.up * into + rise) * ClimbSpeed();

            // Accelerates at 90 units per second squared, so reaching 9 units per second from rest
            // takes 0.1 s.
            wallVelocity = Vector3.MoveTowards(wallVelocity, target, wallAcceleration * Time.fixedDeltaTime);

            // stickSpeed presses into the wall so the next raycast keeps finding it. Zeroing
            // moveDirection keeps the motor's own walking from adding to this velocity.
            characterMotor.velocity = wallVelocity + intoWall * stickSpeed;
            characterMotor.moveDirection = Vector3.zero;
        }

        float ClimbSpeed()
        {
            if (!base.characterBody) return this.moveSpeedStat * MinatoStaticValues.climbSpeedCoefficient;
            float baseSpeed = base.characterBody.moveSpeed;
            // When not sprinting, the sprint multiplier is applied here, so climbing uses a
            // sprint-scaled speed. With no body, the speed falls back to moveSpeedStat without
            // sprint scaling.
            if (!base.characterBody.isSprinting) baseSpeed *= base.characterBody.sprintingSpeedMultiplier;
            return baseSpeed * MinatoStaticValues.climbSpeedCoefficient;
        }

        void StopClimbing()
        {
            // Nothing to undo when not climbing and gravity is on.
            if (!climbing && !gravityOff)
            {
                return;
            }

            climbing = false;
            wallVelocity = Vector3.zero;
            SetGravity(true);
            ReleaseFacing();
        }

        static Vector3 WallInto(RaycastHit wall)
        {
            Vector3 normal = wall.normal;
            // FindWall only accepts normals with |y| below 0.6, so the flattened normal has a
            // length above 0.8 before normalizing.
            normal.y = 0.0f;

            return -normal.normalized;
        }

        void SetGravity(bool on)
        {
            // Skips when gravity is already in the requested state, which keeps the count from
            // drifting.
            if (!hasCharacterMotor || gravityOff == !on)
            {
                return;
            }

            gravityOff = !on;

            CharacterGravityParameters parameters = characterMotor.gravityParameters;
            parameters.channeledAntiGravityGranterCount += on ? -1 : 1;
            characterMotor.gravityParameters = parameters;
        }

        void FaceWall()
        {
            if (!hasCharacterDirection)
            {
                return;
            }

            // Saves the turn speed once and zeroes it so the body cannot turn away from the wall;
            // ReleaseFacing restores it.
            if (normalTurnSpeed < 0.0f)
            {
                normalTurnSpeed = base.characterDirection.turnSpeed;
                base.characterDirection.turnSpeed = 0f;
            }

            base.characterDirection.moveVector = intoWall;
            base.characterDirection.forward = intoWall;
        }

        void ReleaseFacing()
        {
            if (normalTurnSpeed >= 0.0f && hasCharacterDirection)
            {
                base.characterDirection.turnSpeed = normalTurnSpeed;
            }

            normalTurnSpeed = -1.0f;
        }

        /// <summary>
        /// Search direction in order of priority: the current wall, the handed-over wall, flattened
        /// move input, then flattened aim when there is no move input.
        /// </summary>
        Vector3 WallDirection()
        {
            if (climbing)
            {
                return intoWall;
            }

            if (resumeWall.sqrMagnitude > 0.01f)
            {
                return resumeWall;
            }

            Vector3 direction = moveVector;
            direction.y = 0.0f;

            if (direction.sqrMagnitude < 0.01f && hasInputBank)
            {
                direction = inputBank.aimDirection;
                direction.y = 0.0f;
            }

            return direction;
        }

        void UpdateRemoteClimbing()
        {
            bool wasClimbing = climbing;

            climbing = false;

            // Remote peers have no input, so they count as climbing while airborne, not falling
            // faster than a limit, and facing a wall. The limit is ClimbSpeed plus 1.5 once
            // climbing, so climbing downward still counts, and 2 to start.
            float fallLimit = wasClimbing ? (ClimbSpeed() + remoteFallMargin) : remoteStickSpeed;
            if (hasCharacterMotor && !characterMotor.isGrounded && estimatedVelocity.y >= -fallLimit)
            {
                Vector3 direction = wasClimbing
                    ? intoWall
                    : (hasCharacterDirection ? characterDirection.forward : transform.forward);

                RaycastHit hit;
                if (FindWall(chestHeight, direction, out hit))
                {
                    climbing = true;

                    Vector3 wallInto = WallInto(hit);

                    intoWall = wasClimbing
                        ? Vector3.Slerp(intoWall, wallInto, 1.0f - Mathf.Exp(-wallTurnRate * Time.fixedDeltaTime)).normalized
                        : wallInto;

                    // Removes the into-wall part of the synced velocity, which holds the stick
                    // push, leaving only motion along the face.
                    wallVelocity = estimatedVelocity - intoWall * Vector3.Dot(estimatedVelocity, intoWall);

                    if (!wasClimbing)
                    {
                        targetHeading = 0.0f;
                        snapHeading = true;
                    }
                }
            }

            if (!climbing)
            {
                wallVelocity = Vector3.zero;

                if (wasClimbing)
                {
                    ReleaseFacing();
                }
            }
        }

        bool FindWall(float height, Vector3 direction, out RaycastHit hit)
        {
            direction.y = 0.0f;
            // A direction with no horizontal part cannot be searched.
            if (direction.sqrMagnitude < 0.01f || !hasCharacterMotor)
            {
                hit = default;
                return false;
            }

            Vector3 origin = base.characterBody.footPosition + Vector3.up * height;
            float reach = characterMotor.capsuleRadius + MinatoStaticValues.climbWallDistance;

            // Hits count only where |normal.y| is below 0.6, meaning surfaces tilted less than
            // about 37 degrees from vertical.
            return Physics.Raycast(origin, direction.normalized, out hit, reach,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && Mathf.Abs(hit.normal.y) < maxWallNormalUp;
        }

        void UpdateHeading(bool moving)
        {
            // While moving, the target follows the travel direction. While still, it follows the
            // aim's part along the wall face, but only if shouldAim is set and that part reaches
            // 0.35; otherwise the last target is kept.
            Vector3 desired = Vector3.zero;

            if (moving)
            {
                desired = wallVelocity;
            }
            else if (base.characterBody && base.characterBody.shouldAim && hasInputBank)
            {
                Vector3 aim = inputBank.aimDirection;
                Vector3 along = aim - intoWall * Vector3.Dot(aim, intoWall);

                if (along.magnitude >= aimAlongWall)
                {
                    desired = along;
                }
            }

            if (desired.sqrMagnitude >= 0.0001f)
            {
                Vector3 side = Vector3.Cross(Vector3.up, intoWall);
                // With side = up × intoWall, moving up gives 0, along side gives -90, against side
                // gives 90, and down gives 180.
                targetHeading = Mathf.Atan2(-Vector3.Dot(desired, side), desired.y) * Mathf.Rad2Deg;
            }

            // The first update after grabbing a wall jumps straight to the target heading.
            if (snapHeading)
            {
                heading = targetHeading;
                snapHeading = false;
            }
        }

        void TurnOnWall()
        {
            if (!climbing)
            {
                return;
            }

            // Turns at up to 720 degrees per second, wrapped into the range -180 to 180.
            heading = Mathf.DeltaAngle(0.0f, Mathf.MoveTowardsAngle(heading, targetHeading, headingTurnRate * Time.deltaTime));

            Animator animator = base.modelAnimator;
            if (HasHeadingParameter(animator))
            {
                animator.SetFloat(wallHeadingParameter, heading);
            }
        }

        void UpdateWallAnimation()
        {
            Animator animator = base.modelAnimator;
            bool moving = wallVelocity.magnitude > stillSpeed;

            string state = null;
            if (climbing)
            {
                UpdateHeading(moving);
                string wanted = moving ? runState : hangState;
                // If the wanted state is missing from the wall layer, the layer is left released.
                if (HasState(animator, wanted))
                {
                    state = wanted;
                }
            }

            if (state != wallAnimation)
            {
                // Crossfades only when the state changes; going from a state to none plays the
                // release state.
                if (state != null || wallAnimation != null)
                {
                    PlayCrossfade(wallLayer, state ?? releaseState, 0.15f);
                }
                wallAnimation = state;
            }

            if (state != null && moving && animator)
            {
                // Run playback follows wall speed relative to climb speed. The climb speed is
                // floored at 1 and the result clamped to 0.3–1.5; for example, 6 of 12 gives 0.5.
                float speed = Mathf.Max(1.0f, ClimbSpeed());

                animator.SetFloat(wallRunRate, Mathf.Clamp(wallVelocity.magnitude / speed, 0.3f, 1.5f));
            }
        }

        static bool HasState(Animator animator, string state)
        {
            if (!animator)
            {
                return false;
            }

            int layer = animator.GetLayerIndex(wallLayer);
            return layer >= 0 && animator.HasState(layer, Animator.StringToHash(state));
        }

        bool HasHeadingParameter(Animator animator)
        {
            if (!animator)
            {
                return false;
            }

            // Scans the parameters once per state instance and caches the answer.
            if (headingParameterFound == 0)
            {
                headingParameterFound = -1;

                foreach (AnimatorControllerParameter parameter in animator.parameters)
                {
                    if (parameter.name == wallHeadingParameter)
                    {
                        headingParameterFound = 1;
                    }
                }
            }

            return headingParameterFound > 0;
        }
    }
}
