/*
 * Holds the survivor's tuning numbers as constants and static arrays, grouped by ability.
 * MinatoTokens reads many of them while building the skill descriptions, so the text changes along
 * with these values. In that text, coefficients are multiplied by 100 and shown as percents,
 * durations and cooldowns appear as seconds, and ranges and radii appear as metres. The arrays are
 * static readonly, which fixes each array reference but leaves its entries writable at run time.
 */
using UnityEngine;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoStaticValues
    {
        #region Hiraishin Formula

        /// <summary>
        /// The passive text prints this with the "0" format, so 8 reads as "8s" and a fractional
        /// value would show rounded to a whole number.
        /// </summary>
        public const float sealDuration = 8f; // how long a written seal lasts
        /// <summary>
        /// Shown in the passive text as 80% per seal, which is the value times 100.
        /// </summary>
        public const float sealCutDamageCoefficient = 0.8f;
        public const float sealCutProcCoefficient = 1f;
        public const float sealReleaseTime = 0.3f;
        public const int sealCutsShown = 8;

        #endregion

        #region Yellow Flash

        /// <summary>
        /// The passive text formats this with "0.#", so 1.5 reads as "1.5s" and a value such as
        /// 1.33 would read as "1.3s".
        /// </summary>
        public const float flashDuration = 1.5f;
        /// <summary>
        /// This value and flashMoveSpeed both read as +30% in the passive text.
        /// </summary>
        public const float flashAttackSpeed = 0.3f;
        public const float flashMoveSpeed = 0.3f;

        #endregion

        #region Kunai

        public const float climbSpeedCoefficient = 1.25f;
        public const float climbWallDistance = 0.6f; // how far the body looks for a wall
        public const float climbLedgeBoost = 9f; // helps it up the top edge of a platform
        public const float kunaiLifetime = 30f;
        public const int maxKunai = 8;

        #endregion

        public const float finisherForce = 700f;
        public const float finisherKillForce = 1800f; // the flying corpse a finishing blow or Rasengan sends

        #region Combo, flash step and aerial

        /// <summary>
        /// Holds four entries, one per blow of the ground combo. The primary's text reads index 0
        /// and index 3, which gives "150% to 300%". The array must keep at least four entries, or
        /// building the descriptions throws IndexOutOfRangeException.
        /// </summary>
        public static readonly float[] comboDamage = new[] { 1.5f, 0.9f, 1.6f, 3f };
        /// <summary>
        /// Four entries, the same length as comboDamage.
        /// </summary>
        public static readonly float[] comboDurations = new[] { 0.42f, 0.5f, 0.5f, 0.6f };
        public static readonly float[] comboSteps = new[] { 0.6f, 0.8f, 0.8f, 1.1f };
        // A flat move slow while a blow is in flight.
        public const float comboMoveSlow = 0.18f;

        public const float airDamageCoefficient = 1.1f;
        public const float airFallSpeed = 2f;
        /// <summary>
        /// Three entries, one fewer than the ground combo arrays.
        /// </summary>
        public static readonly float[] airDurations = new[] { 0.45f, 0.5f, 0.5f };
        public const float airHoldTime = 0.6f;
        public const float airFollowRange = 10f;
        public const float airFollowAngle = 25f;
        public const float airFollowStop = 2f;      // closer than this and the blow stays where it is
        public const float airFollowMax = 5f;       // the most it will ever move toward the target
        public const float airFollowPercentTime = 0.3f; // share of the blow's travel that takes the pull

        /// <summary>
        /// This is the only value of the flash step group that the text quotes, as "up to 16m". The
        /// angle, minimum distance and stop distance do not appear in it.
        /// </summary>
        public const float flashStepRange = 16f;
        public const float flashStepAngle = 30f;
        public const float flashStepMinDistance = 4f;
        public const float flashStepStop = 1.4f;    // lands beside the target, not on top of it

        public const float diveAimAngle = 35f;
        public const float diveSpeed = 42f;
        public const float diveMaxDuration = 2f;
        /// <summary>
        /// Together with diveRadius, this is printed as "400% in 6m" for the air dive.
        /// </summary>
        public const float diveDamageCoefficient = 4f;
        public const float diveRadius = 6f;

        #endregion

        #region Rasengan

        public const float rasenganCooldown = 5f;
        public const float rasenganFormDuration = 0.22f;
        public const float rasenganDashDistance = 12f;
        public const float rasenganDashSpeed = 44f;
        public const float rasenganDamageCoefficient = 5f;
        public const float rasenganRadius = 5f;
        public const float rasenganMarkRange = 90f;     // aiming at a mark teleports
        public const float rasenganMarkAngle = 14f;
        public const float rasenganMarkDamageCoefficient = 10f;
        public const float rasenganMarkRadius = 6f;
        public const float rasenganSealDamageCoefficient = 1f;  // +100% per seal it cashes in
        public const float rasenganSealRadius = 0.3f;
        public const float rasenganSealMaxRadius = 12f;
        public const float rasenganForce = 900f;

        #endregion

        public const float rasenganLaunchForce = 1800f;
        public const float rasenganOrbScale = 1.3f;

        #region Hiraishin

        /// <summary>
        /// Printed as the kunai count at the end of the Hiraishin text.
        /// </summary>
        public const int kunaiCharges = 3;
        public const float kunaiCooldown = 3f;
        public const float kunaiSpeed = 110f;
        public const float catchCarrySpeed = 24f;
        public const float kunaiReach = 90f;
        public const float kunaiFlightTime = 4f;
        public const float kunaiDamageCoefficient = 2f;
        public const float throwDuration = 0.28f;

        /// <summary>
        /// The text quotes this as the reach for jumping to a kunai or a sealed enemy. It is 90,
        /// like kunaiReach and rasenganMarkRange.
        /// </summary>
        public const float jumpRange = 90f;
        public const float jumpAngle = 14f;
        public const float markShownRange = 250f; // past this, no X marker
        public const float jumpBlinkTime = 0.06f;
        public const float jumpInvulnerability = 0.25f;
        public const float jumpMinInterval = 0.25f;
        public const float jumpBehind = 1.2f;
        /// <summary>
        /// Both the normal and the Golden Hiraishin texts quote this as 250%.
        /// </summary>
        public const float arrivalCutDamageCoefficient = 2.5f;
        public const float arrivalCutRadius = 3f;
        public const float jumpDuration = 0.3f;

        #endregion

        public const float arrivalBurstDamageCoefficient = 1.5f;
        public const float arrivalBurstRadius = 5f;

        #region Senko

        public const float senkoCooldown = 10f;
        public const float senkoRange = 45f;
        /// <summary>
        /// Sits in the Senko group but is quoted in the passive text as "-1s" to cooldowns, with no
        /// decimals shown.
        /// </summary>
        public const float markSpentCooldown = 1f;
        /// <summary>
        /// An int, so the text prints it as is ("7"). senkoRange, printed with "0", is quoted
        /// beside it as the reach.
        /// </summary>
        public const int senkoMaxTargets = 7;
        public const float senkoMarkedRange = 60f;      // marked enemies are lockable from further away
        public const int senkoMaxHops = 12;
        public const float senkoThrowDuration = 0.3f;
        public const float senkoThrowRelease = 0.43f;
        public const float senkoKunaiFlight = 0.28f;
        public const float senkoKunaiStagger = 0.035f;
        public const float senkoHopTime = 0.2f;
        public const float senkoLinger = 0.25f;
        public const float senkoDamageCoefficient = 3.5f;
        public const int senkoKunaiSeals = 1;
        public const float senkoRadius = 3f;

        #endregion

        #region Visual effects

        public const float sprintAfterimageInterval = 0.16f;
        public const float sprintAfterimageLifetime = 0.28f;

        #endregion
    }
}
