/*
 * Builds the AI master for a body: a blank master prefab from Prefabs, its BaseAI aim tuned, then
 * skill drivers added through AddDriver and a final chase driver through AddChase. The drivers are
 * components on the master, so the order of the AddComponent calls sets their priority. AddDriver
 * returns each driver so Init can override the press type after the shared defaults are set.
 */
using UnityEngine;
using RoR2;
using RoR2.CharacterAI;
using MinatoMod.Modules;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoAI
    {
        // Drivers in priority order: the special up to 35 m, the rasengan up
        // to 25 m, the dash between 8 m and 50 m, the kunai up close, and a
        // plain chase last.
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject master = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);
            BaseAI baseAI = master.GetComponent<BaseAI>();
            // Quick, responsive aiming.
            baseAI.aimVectorDampTime = 0.10f;
            baseAI.aimVectorMaxSpeed = 360f;
            // This is set after AddDriver returns, so TapContinuous replaces the Hold default; the
            // special, rasengan and dash use it, while the kunai keeps Hold.
            AddDriver(master, "Use Special Senko", SkillSlot.Special, 0f, 35f, true).buttonPressType = AISkillDriver.ButtonPressType.TapContinuous;
            AddDriver(master, "Use Secondary Rasengan", SkillSlot.Secondary, 0f, 25f, true).buttonPressType = AISkillDriver.ButtonPressType.TapContinuous;
            // The dash closes longer gaps; the kunai covers 0-5 m.
            AddDriver(master, "Use Utility Hiraishin", SkillSlot.Utility, 8f, 50f, true).buttonPressType =
                AISkillDriver.ButtonPressType.TapContinuous;
            // The last two arguments turn off line of sight and the skill-ready check, so this
            // driver can be picked within 5 m even when the primary is not ready.
            AddDriver(master, "Use Primary Kunai", SkillSlot.Primary, 0f, 5f, false, false);
            AddChase(master);
        }

        private static AISkillDriver AddDriver(GameObject master, string name, SkillSlot slot, float minDistance, float maxDistance, bool requireLineOfSight, bool requireSkillReady = true)
        {
            AISkillDriver driver = master.AddComponent<AISkillDriver>();
            driver.customName = name;
            driver.skillSlot = slot;
            driver.requireSkillReady = requireSkillReady;
            driver.minDistance = minDistance;
            driver.maxDistance = maxDistance;
            driver.selectionRequiresTargetLoS = requireLineOfSight;
            driver.selectionRequiresOnGround = false;
            driver.selectionRequiresAimTarget = false;
            // -1 leaves the number of selections unlimited.
            driver.maxTimesSelected = -1;
            driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            // One flag gates both picking the driver and pressing its button, so a driver that
            // needs sight of the target is neither chosen nor fired without it.
            driver.activationRequiresTargetLoS = requireLineOfSight;
            driver.activationRequiresAimTargetLoS = false;
            // Only the primary fires without waiting for the aim to settle on the target.
            driver.activationRequiresAimConfirmation = slot != SkillSlot.Primary;
            driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            driver.moveInputScale = 1f;
            driver.aimType = AISkillDriver.AimType.AtMoveTarget;
            driver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            return driver;
        }

        // The catch-all: last in the list, so every combat driver wins
        // whenever it can be selected.
        private static void AddChase(GameObject master)
        {
            AISkillDriver driver = master.AddComponent<AISkillDriver>();
            driver.customName = "Chase";
            // With no skill slot, this driver only moves toward the enemy and presses nothing.
            driver.skillSlot = SkillSlot.None;
            driver.requireSkillReady = false;
            driver.minDistance = 0f;
            // An infinite range and no line-of-sight or readiness conditions leave nothing that
            // can rule this driver out.
            driver.maxDistance = float.PositiveInfinity;
            driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            driver.activationRequiresTargetLoS = false;
            driver.activationRequiresAimTargetLoS = false;
            driver.activationRequiresAimConfirmation = false;
            driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            driver.moveInputScale = 1f;
            driver.aimType = AISkillDriver.AimType.AtMoveTarget;
            driver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
        }
    }
}
