// Stand-in for RoR2's HUD: a main container and four skill icons that show the watched body's skills.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2.UI
{
    public partial class HUD : MonoBehaviour
    {
        static readonly List<HUD> instances = new List<HUD>();
        public static readonly ReadOnlyCollection<HUD> readOnlyInstanceList = instances.AsReadOnly();
        public GameObject mainContainer;
        public SkillIcon[] skillIcons;
        public GameObject targetBodyObject { get; set; }

        void Awake() => On.RoR2.UI.HUD.Run(self => self.Build(), this);
        void OnEnable() => instances.Add(this);
        void OnDisable() => instances.Remove(this);

        // What the game's HUD prefab holds: the container, and a bar of four skill icons with their keys.
        void Build()
        {
            mainContainer = Child("MainContainer", transform);
            var bar = Child("SkillIconContainer", mainContainer.transform).transform;
            string[] keys = { "M1", "M2", "Shift", "R" };
            skillIcons = new SkillIcon[4];
            for (int i = 0; i < 4; i++)
            {
                var icon = Child("Skill" + (i + 1), bar).AddComponent<SkillIcon>();
                ((RectTransform)icon.transform).anchoredPosition = new Vector2(i * 80f, 0f);
                ((RectTransform)icon.transform).sizeDelta = new Vector2(64f, 64f);
                icon.iconImage = Child("IconImage", icon.transform).AddComponent<Image>();
                icon.iconImage.rectTransform.sizeDelta = new Vector2(64f, 64f);
                icon.cooldownRemapPanel = Child("CooldownPanel", icon.transform).AddComponent<RawImage>();
                icon.isReadyPanelObject = Child("IsReadyPanel", icon.transform);
                icon.flashPanelObject = Child("FlashPanel", icon.transform);
                icon.cooldownText = Child("CooldownText", icon.transform).AddComponent<TextMeshProUGUI>();
                icon.stockText = Child("StockText", icon.transform).AddComponent<TextMeshProUGUI>();
                var key = Child("KeyText", icon.transform);
                key.AddComponent<TextMeshProUGUI>().text = keys[i];
                // InputBindingDisplayController is empty here, so the key text keeps the fixed
                // label set above. In the game it shows the player's current binding.
                key.AddComponent<InputBindingDisplayController>();
                icon.tooltipProvider = icon.gameObject.AddComponent<TooltipProvider>();
                icon.hud = this;
                icon.slot = (SkillSlot)i;
                skillIcons[i] = icon;
            }
        }

        static GameObject Child(string name, Transform parent)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child;
        }
    }

    public partial class SkillIcon : MonoBehaviour
    {
        public GameObject flashPanelObject;
        public GameObject isReadyPanelObject;
        public GenericSkill targetSkill;
        public Image iconImage;
        /// <summary>
        /// cooldownRemapPanel and flashPanelObject are created but never updated in Update, so no
        /// cooldown fill or ready flash is drawn. The game's icon draws both.
        /// </summary>
        public RawImage cooldownRemapPanel;
        public TextMeshProUGUI cooldownText;
        public TextMeshProUGUI stockText;
        /// <summary>
        /// The provider only holds the tokens in this stub, and nothing displays a tooltip.
        /// </summary>
        public TooltipProvider tooltipProvider;
        internal HUD hud;
        internal SkillSlot slot;

        // Follows the HUD's body: its skill's icon, stock, cooldown and readiness.
        void Update()
        {
            var locator = hud && hud.targetBodyObject ? hud.targetBodyObject.GetComponent<SkillLocator>() : null;
            targetSkill = !locator ? null : slot == SkillSlot.Primary ? locator.primary : slot == SkillSlot.Secondary ? locator.secondary : slot == SkillSlot.Utility ? locator.utility : locator.special;
            if (!targetSkill) return;
            var skillDef = targetSkill.skillDef;
            iconImage.sprite = skillDef ? skillDef.icon : null;
            if (tooltipProvider && skillDef)
            {
                tooltipProvider.titleToken = skillDef.skillNameToken;
                tooltipProvider.bodyToken = skillDef.skillDescriptionToken;
            }
            bool ready = targetSkill.IsReady();
            isReadyPanelObject.SetActive(ready);
            stockText.text = targetSkill.maxStock > 1 ? targetSkill.stock.ToString() : "";
            cooldownText.text = targetSkill.stock < targetSkill.maxStock && targetSkill.cooldownRemaining > 0f ? Mathf.CeilToInt(targetSkill.cooldownRemaining).ToString() : "";
        }
    }

    public partial class TooltipProvider : MonoBehaviour
    {
        public Color titleColor;
        public string bodyToken;
        public string overrideBodyText;
        public string titleToken;
    }

    public partial class InputBindingDisplayController : MonoBehaviour { }
}
