/*
 * Carries the settings for one skill definition. The field initializers give the defaults, and the
 * parameterized constructor overrides several of them.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;

namespace MinatoMod.Modules
{
    internal class SkillDefInfo
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public Sprite skillIcon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public string[] keywordTokens = Array.Empty<string>();

        public bool fullRestockOnAssign = true;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public bool resetCooldownTimerOnUse;
        public bool dontAllowPastMaxStocks;
        public bool beginSkillCooldownOnSkillEnd;
        public bool mustKeyPress;
        public bool isCombatSkill = true;
        public bool cancelSprintingOnActivation = true;
        public bool canceledFromSprinting;
        public bool forceSprintDuringState;

        /// <summary>
        /// Keeps every initializer's default, so all four stock counts stay at 1.
        /// </summary>
        public SkillDefInfo()
        {
        }

        /// <summary>
        /// Sets requiredStock and stockToConsume to 0, where the field defaults are 1, and the
        /// interrupt priority to Any. With agile, sprinting is not cancelled and KEYWORD_AGILE
        /// becomes the only keyword token; otherwise keywordTokens stays the empty default.
        /// </summary>
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon, SerializableEntityStateType activationState, string activationStateMachineName = "Weapon", bool agile = false)
        {
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;
            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;
            this.cancelSprintingOnActivation = !agile;

            if (agile) this.keywordTokens = new string[] { "KEYWORD_AGILE" };

            this.interruptPriority = InterruptPriority.Any;

            // Repeats the initializer's true, and sets the recharge interval to 0.
            this.isCombatSkill = true;
            this.baseRechargeInterval = 0f;

            this.requiredStock = 0;
            this.stockToConsume = 0;
        }
    }
}
