using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Projectile;
using RoR2.Achievements;
using RoR2.CharacterAI;
using EntityStates;
using KinematicCharacterController;
using R2API;
using Object = UnityEngine.Object;

namespace RoR2.UI
{
    public partial class HUD : UnityEngine.MonoBehaviour
    {
        public GameObject mainContainer;
        public SkillIcon[] skillIcons;
        public GameObject targetBodyObject { get; set; }
    }
    public partial class InputBindingDisplayController : UnityEngine.MonoBehaviour
    {
    }
    public partial class SkillIcon : UnityEngine.MonoBehaviour
    {
        public GameObject flashPanelObject;
        public GameObject isReadyPanelObject;
        public GenericSkill targetSkill;
        public Image iconImage;
        public RawImage cooldownRemapPanel;
        public TextMeshProUGUI cooldownText;
        public TextMeshProUGUI stockText;
        public TooltipProvider tooltipProvider;
    }
    public partial class TooltipProvider : UnityEngine.MonoBehaviour
    {
        public Color titleColor;
        public string bodyToken;
        public string overrideBodyText;
        public string titleToken;
    }
}
