// Stand-in for RoR2's monster AI: BaseAI picks the first skill driver whose conditions hold against the nearest enemy and drives the body's inputs.
using UnityEngine;

namespace RoR2.CharacterAI
{
    public partial class AISkillDriver : MonoBehaviour
    {
        public string customName;
        public SkillSlot skillSlot;
        /// <summary>
        /// selectionRequiresAimTarget and activationRequiresAimTargetLoS are never checked in this
        /// stub. The game's AI tests them when it chooses a driver and when it presses the button.
        /// </summary>
        public bool requireSkillReady, selectionRequiresTargetLoS, selectionRequiresOnGround, selectionRequiresAimTarget;
        public bool activationRequiresTargetLoS, activationRequiresAimTargetLoS, activationRequiresAimConfirmation;
        public float minDistance, maxDistance = float.PositiveInfinity, moveInputScale = 1f;
        public int maxTimesSelected = -1;
        /// <summary>
        /// moveTargetType, movementType and aimType are never read here. The stub always chases and
        /// aims at the nearest enemy, while the game's AI acts on these settings.
        /// </summary>
        public TargetType moveTargetType;
        public MovementType movementType;
        public AimType aimType;
        public ButtonPressType buttonPressType;
        internal int timesSelected;

        public enum TargetType : int
        {
            CurrentEnemy = 0,
        }

        public enum MovementType : int
        {
            ChaseMoveTarget = 1,
        }

        public enum AimType : int
        {
            AtMoveTarget = 1,
        }

        public enum ButtonPressType : int
        {
            Hold = 0,
            TapContinuous = 2,
        }
    }

    // Writes the body's inputs before the body's states read them.
    [DefaultExecutionOrder(-10)]
    public partial class BaseAI : MonoBehaviour
    {
        /// <summary>
        /// aimVectorDampTime is never read in this stub, so only aimVectorMaxSpeed limits the turn.
        /// The game's BaseAI also smooths the aim with the damp time.
        /// </summary>
        public float aimVectorDampTime, aimVectorMaxSpeed = 180f;
        AISkillDriver current;

        void FixedUpdate()
        {
            CharacterBody body = GetComponent<CharacterMaster>().GetBody();
            if (!body || !body.healthComponent.alive || !body.inputBank) return;
            InputBankTest inputs = body.inputBank;
            inputs.moveVector = Vector3.zero;
            CharacterBody target = NearestEnemy(body);
            AISkillDriver driver = target ? Choose(body, target) : null;
            if (driver != current && driver) driver.timesSelected++;
            current = driver;
            bool pressed = false;
            if (driver)
            {
                Vector3 to = target.corePosition - body.corePosition;
                bool sight = InSight(body, target);
                // The aim turns toward the target at most aimVectorMaxSpeed degrees a second.
                float angle = Vector3.Angle(inputs.aimDirection, to);
                inputs.aimDirection = angle > 0f ? Vector3.Slerp(inputs.aimDirection, to.normalized, Mathf.Min(1f, aimVectorMaxSpeed * Time.fixedDeltaTime / angle)) : to;
                Vector3 flat = new Vector3(to.x, 0f, to.z);
                // Chasing stops where the two bodies would touch.
                if (flat.magnitude > body.radius + target.radius) inputs.moveVector = flat.normalized * driver.moveInputScale;
                pressed = driver.skillSlot != SkillSlot.None
                    && (!driver.activationRequiresTargetLoS || sight)
                    && (!driver.activationRequiresAimConfirmation || Vector3.Angle(inputs.aimDirection, to) < 10f);
            }
            for (SkillSlot slot = SkillSlot.Primary; slot <= SkillSlot.Special; slot++)
            {
                ref InputBankTest.ButtonState button = ref inputs.Button(slot);
                bool mine = pressed && slot == driver.skillSlot;
                button.down = mine && (driver.buttonPressType == AISkillDriver.ButtonPressType.Hold || !button.down);
            }
        }

        static CharacterBody NearestEnemy(CharacterBody body)
        {
            CharacterBody nearest = null;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (other == body || !other.healthComponent || !other.healthComponent.alive || !other.teamComponent
                    || !TeamManager.IsTeamEnemy(body.teamComponent.teamIndex, other.teamComponent.teamIndex)) continue;
                if (!nearest || (other.corePosition - body.corePosition).sqrMagnitude < (nearest.corePosition - body.corePosition).sqrMagnitude) nearest = other;
            }
            return nearest;
        }

        static bool InSight(CharacterBody body, CharacterBody target) => !Physics.Linecast(body.corePosition, target.corePosition, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);

        // The first driver, in order, whose conditions hold.
        AISkillDriver Choose(CharacterBody body, CharacterBody target)
        {
            float distance = (target.corePosition - body.corePosition).magnitude;
            foreach (AISkillDriver driver in GetComponents<AISkillDriver>())
            {
                GenericSkill skill = body.skillLocator ? body.skillLocator.GetSkill(driver.skillSlot) : null;
                if ((driver.maxTimesSelected >= 0 && driver.timesSelected >= driver.maxTimesSelected)
                    || distance < driver.minDistance || distance > driver.maxDistance
                    || (driver.selectionRequiresTargetLoS && !InSight(body, target))
                    || (driver.selectionRequiresOnGround && !(body.characterMotor && body.characterMotor.isGrounded))
                    || (driver.skillSlot != SkillSlot.None && !skill)
                    || (driver.requireSkillReady && !(skill && skill.IsReady()))) continue;
                return driver;
            }
            return null;
        }
    }
}
