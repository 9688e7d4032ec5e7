/*
 * Plain settings for one form; it holds no logic and checks none of its values.
 */
using System;
using BepInEx.Configuration;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace MinatoMod.Forms
{
    // A transformation a body can take: its gauge rules, key, skills, renderers and callbacks.
    public class FormDefinition
    {
        public string bodyName;
        public BuffDef formBuff;
        public BuffDef gaugeBuff;

        /// <summary>
        /// By default the gauge holds 100 and entering needs 25; draining 5 a second, a full 100
        /// lasts 20 seconds.
        /// </summary>
        public float gaugeMax = 100f;
        public float enterThreshold = 25f;
        public float drainPerSecond = 5f;
        public ConfigEntry<KeyboardShortcut> key;

        public SkillDef primary;
        public SkillDef secondary;
        public SkillDef utility;
        public SkillDef special;

        public string[] formRenderers;
        public string[] normalRenderers;
        /// <summary>
        /// Computes renderer names from the body, alongside the fixed lists above.
        /// </summary>
        public Func<CharacterBody, string[]> skinRenderers;
        public string animatorParameter;
        public GameObject auraPrefab;
        public string auraChild;

        public string nameToken;
        public string descriptionToken;
        public Sprite icon;
        public Color color;

        /// <summary>
        /// Factories rather than instances, so each call makes a new state.
        /// </summary>
        public Func<EntityState> enterState;
        public Func<EntityState> exitState;
        public Action<CharacterBody> onServerExit;
        public Action<CharacterBody, float> onServerLeftover;
    }
}
