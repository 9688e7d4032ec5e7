// Stand-in for RoR2's movement: CharacterMotor (gravity, ground, walls, jumps), CharacterDirection, InputBankTest, layers, teleports.
using KinematicCharacterController;
using UnityEngine;

namespace RoR2
{
    public partial struct CharacterGravityParameters
    {
        public int channeledAntiGravityGranterCount;
    }

    // Moves after the states have set its velocity for the frame.
    [DefaultExecutionOrder(10)]
    public partial class CharacterMotor : MonoBehaviour
    {
        public CapsuleCollider capsuleCollider;
        public KinematicCharacterMotor Motor;
        public Vector3 velocity, moveDirection, rootMotion;
        public float airControl = 0.25f, mass = 100f;
        public int jumpCount;
        public CharacterGravityParameters gravityParameters { get; set; }
        public bool isGrounded { get; private set; }
        public float capsuleRadius => capsuleCollider.radius;

        CharacterBody body;
        static readonly Collider[] near = new Collider[16];

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            if (!capsuleCollider) capsuleCollider = GetComponent<CapsuleCollider>();
            if (!Motor) Motor = GetComponent<KinematicCharacterMotor>();
            if (!Motor) Motor = gameObject.AddComponent<KinematicCharacterMotor>();
        }

        // Upward force lifts a grounded body off the ground.
        internal void ApplyForce(Vector3 force)
        {
            Vector3 change = force / mass;
            if (change.y > 0f) Motor.ForceUnground();
            velocity += change;
        }

        /// <summary>
        /// This stub does not use the kinematic motor's own collision solving. It pushes the
        /// capsule out of world colliders in up to three passes and finds ground with one downward
        /// ray.
        /// </summary>
        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            // Walking: the flat velocity turns toward moveDirection at the body's acceleration, less in the air.
            Vector3 target = moveDirection * (body ? body.moveSpeed : 7f);
            Vector3 flat = Vector3.MoveTowards(new Vector3(velocity.x, 0f, velocity.z), new Vector3(target.x, 0f, target.z),
                (body ? body.acceleration : 80f) * (isGrounded ? 1f : airControl) * dt);
            velocity = new Vector3(flat.x, velocity.y, flat.z);
            // Only the channeled anti-gravity count exists here; the game's gravity parameters
            // also count environmental granters and neutralizers.
            if (!isGrounded && gravityParameters.channeledAntiGravityGranterCount <= 0) velocity += Physics.gravity * dt;

            Vector3 position = transform.position + velocity * dt + rootMotion;
            rootMotion = Vector3.zero;
            Motor.ungroundTime -= dt;
            bool wasGrounded = isGrounded;
            isGrounded = false;

            // World geometry pushes the capsule out; what it pushes into stops the velocity.
            Vector3 center = capsuleCollider.center, reach = Vector3.up * Mathf.Max(capsuleCollider.height * 0.5f - capsuleRadius, 0f);
            for (int pass = 0; pass < 3; pass++)
            {
                int count = Physics.OverlapCapsuleNonAlloc(position + center - reach, position + center + reach, capsuleRadius, near, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
                bool pushed = false;
                for (int i = 0; i < count; i++)
                {
                    if (!Physics.ComputePenetration(capsuleCollider, position, transform.rotation, near[i], near[i].transform.position, near[i].transform.rotation, out Vector3 normal, out float depth)) continue;
                    position += normal * depth;
                    pushed = true;
                    float into = Vector3.Dot(velocity, normal);
                    if (into < 0f) velocity -= normal * into;
                }
                if (!pushed) break;
            }

            // A living body is not walked through by its enemies.
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                CharacterMotor motor = other.characterMotor;
                if (!body || !body.healthComponent.alive || !motor || !other.healthComponent.alive
                    || !TeamManager.IsTeamEnemy(body.teamComponent.teamIndex, other.teamComponent.teamIndex)) continue;
                Vector3 apart = position - other.transform.position;
                if (Mathf.Abs(apart.y) >= (capsuleCollider.height + motor.capsuleCollider.height) * 0.5f) continue;
                apart.y = 0f;
                float overlap = capsuleRadius + motor.capsuleRadius - apart.magnitude;
                if (overlap <= 0f) continue;
                Vector3 normal = apart.sqrMagnitude > 1e-6f ? apart.normalized : -other.characterDirection.forward;
                position += normal * overlap;
                float into = Vector3.Dot(velocity, normal);
                if (into < 0f) velocity -= normal * into;
            }

            // Ground under the bottom of the capsule; a grounded body follows it down small steps.
            Vector3 bottom = position + center - reach;
            if (Motor.ungroundTime <= 0f && (wasGrounded || velocity.y <= 0f)
                && Physics.Raycast(bottom, Vector3.down, out RaycastHit floor, capsuleRadius + (wasGrounded ? 0.3f : 0.02f), LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && floor.normal.y > 0.7f)
            {
                position.y -= floor.distance - capsuleRadius;
                velocity.y = 0f;
                jumpCount = 0;
                isGrounded = true;
            }
            Motor.SetPosition(position);
        }
    }

    public partial class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public float turnSpeed = 720f;
        float yaw;
        bool turned;

        // The model turns; the body object keeps its rotation, as in the game.
        Transform Target
        {
            get
            {
                ModelLocator locator = GetComponent<ModelLocator>();
                return locator && locator.modelTransform ? locator.modelTransform : transform;
            }
        }

        public Vector3 forward
        {
            get => Quaternion.Euler(0f, turned ? yaw : Yaw(Target.forward), 0f) * Vector3.forward;
            set
            {
                value.y = 0f;
                if (value.sqrMagnitude < 1e-6f) return;
                yaw = Yaw(value);
                turned = true;
                Target.rotation = Quaternion.Euler(0f, yaw, 0f);
            }
        }

        static float Yaw(Vector3 v) => Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;

        void FixedUpdate()
        {
            Vector3 flat = new Vector3(moveVector.x, 0f, moveVector.z);
            if (flat.sqrMagnitude < 1e-4f) return;
            if (!turned) yaw = Yaw(Target.forward);
            turned = true;
            yaw = Mathf.MoveTowardsAngle(yaw, Yaw(flat), turnSpeed * Time.fixedDeltaTime);
            Target.rotation = Quaternion.Euler(0f, yaw, 0f);
        }
    }

    // Host-facing: the host (or BaseAI) writes moveVector, aimDirection and each button's down;
    // justPressed is true in the first frame a button is down.
    public partial class InputBankTest : MonoBehaviour
    {
        public ButtonState skill1, skill2, skill3, skill4, jump, sprint;
        public Vector3 moveVector;
        Vector3 aim = Vector3.forward;
        public Vector3 aimDirection { get => aim; set => aim = value.normalized; }
        public Vector3 aimOrigin
        {
            get
            {
                CharacterBody body = GetComponent<CharacterBody>();
                return body ? body.corePosition : transform.position;
            }
        }

        internal ref ButtonState Button(SkillSlot slot)
        {
            switch (slot)
            {
                case SkillSlot.Primary: return ref skill1;
                case SkillSlot.Secondary: return ref skill2;
                case SkillSlot.Utility: return ref skill3;
                default: return ref skill4;
            }
        }

        void LateUpdate()
        {
            skill1.EndFrame();
            skill2.EndFrame();
            skill3.EndFrame();
            skill4.EndFrame();
            jump.EndFrame();
            sprint.EndFrame();
        }

        public partial struct ButtonState
        {
            public bool down, wasDown, hasPressBeenClaimed;
            public bool justPressed => down && !wasDown;

            // A released button may claim its next press again.
            internal void EndFrame()
            {
                if (!down) hasPressBeenClaimed = false;
                wasDown = down;
            }
        }
    }

    public static partial class TeleportHelper
    {
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition)
        {
            Vector3 position = targetFootPosition + (body.transform.position - body.footPosition);
            if (body.characterMotor) body.characterMotor.Motor.SetPosition(position);
            else body.transform.position = position;
        }
    }

    public partial struct LayerIndex
    {
        public static LayerIndex world = new LayerIndex { intVal = 11 };
        public static LayerIndex ragdoll = new LayerIndex { intVal = 13 };
        public static LayerIndex entityPrecise = new LayerIndex { intVal = 22 };
        public int intVal { get; private set; }
        public LayerMask mask => 1 << intVal;
    }
}
