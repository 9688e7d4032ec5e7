using System;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MinatoMod.Forms
{
    // A demon-form slot in the skill HUD, placed one row above the existing
    // skills. It is built by cloning a vanilla skill icon and swapping in
    // the form's sprite and name, so the cooldown sweep, the activation
    // flash and the tooltip all behave like a real skill.
    public class FormHud : MonoBehaviour
    {
        void Update()
        {
            GameObject target = hud ? hud.targetBodyObject : null;
            // A new target resets the definition and re-arms priming, so a body without a form
            // hides the slot, and one with a form flashes only on a real change.
            if (target != lastTarget)
            {
                lastTarget = target;
                targetBody = target ? target.GetComponent<CharacterBody>() : null;
                definition = FormController.DefinitionOf(targetBody);
                primed = false;
            }

            if (definition == null)
            {
                if (root) root.gameObject.SetActive(false);
                return;
            }

            // Build waits until the HUD has at least four skill icons, so it is retried every
            // frame until they exist; Place can still fail afterwards when no icon is active.
            if (!built && !Build()) return;
            root.gameObject.SetActive(true);
            if (!Place()) return;

            int gauge = targetBody.GetBuffCount(definition.gaugeBuff);
            float fill = Mathf.Clamp01(gauge / definition.gaugeMax);
            bool active = targetBody.HasBuff(definition.formBuff);
            bool usable = !active && gauge >= definition.enterThreshold;
            bool full = gauge >= definition.gaugeMax;
            // A 0-1 wave driven by unscaled time so the full-gauge glow keeps pulsing while the
            // game is paused; it runs about 1.3 cycles per second.
            float pulse = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 8f);

            // The first Update only primes the edge detector: switching
            // targets must not flash, since that is not earning the form.
            if (!primed)
            {
                primed = true;
                wasUsable = usable;
            }
            // The flash and sound fire only on the rising edge, when the gauge first reaches the
            // entry threshold outside the form.
            if (usable && !wasUsable)
            {
                if (flashPanel) flashPanel.SetActive(true);
                Util.PlaySound("Play_UI_cooldownRefresh", RoR2Application.instance.gameObject);
            }
            wasUsable = usable;

            // SetKey skips identical text, so the string built here each frame reaches the label
            // only when the key or the level changes.
            SetKey(Modules.Config.KeyLabel(definition.key != null ? definition.key.Value.ToString() : "X", true) + FormMastery.HudSuffix(targetBody));
            if (tooltip)
            {
                // Set each frame, since a new target may wear another form than the one the slot
                // was built for.
                tooltip.titleToken = definition.nameToken;
                tooltip.bodyToken = definition.descriptionToken;
                tooltip.titleColor = definition.color;
                tooltip.overrideBodyText = FormMastery.Tooltip(targetBody, definition);
            }

            picture.enabled = true;
            picture.sprite = definition.icon;
            picture.color = (active || usable) ? Color.white : unusableColor;
            if (readyPanel) readyPanel.SetActive(usable);

            if (sweep)
            {
                // The sweep hides once the gauge is full; its alpha tracks the fill, so an empty
                // gauge shows no sweep at all.
                sweep.enabled = fill < 1f;
                sweep.color = new Color(1f, 1f, 1f, fill);
            }
            // A full gauge outside the form clears the number so the ready state reads like an
            // off-cooldown skill.
            if (cooldownText) cooldownText.text = full && !active ? "" : Mathf.RoundToInt(100f * fill).ToString();
            if (glow)
            {
                Color c = definition.color;
                // In the form the halo stays at 0.6 alpha; when full but not active it pulses
                // between 0.3 and 0.85; otherwise it is hidden.
                c.a = active ? 0.6f : full ? Mathf.Lerp(0.3f, 0.85f, pulse) : 0f;
                glow.color = c;
                glow.enabled = c.a > 0f;
            }
        }

        private void SetKey(string text)
        {
            if (!keyText || text == key) return;
            key = text;
            keyText.text = text;
        }

        private bool Build()
        {
            SkillIcon[] icons = hud ? hud.skillIcons : null;
            // Slot 3 is the template and slot 0 is where the panel search starts, so both must
            // exist.
            if (icons == null || icons.Length < 4 || !icons[0] || !icons[3]) return false;

            // The panel the four skill icons belong to is the frame the slot
            // is measured in.
            panel = IconsPanel(icons);
            if (!panel) return false;

            source = icons[3];
            GameObject slot = Instantiate(source.gameObject, source.transform.parent);
            slot.name = "FormSlot";
            // The clone is placed by hand, so the row's layout must leave it
            // alone.
            LayoutElement layout = slot.GetComponent<LayoutElement>();
            if (!layout) layout = slot.AddComponent<LayoutElement>();
            layout.ignoreLayout = true;
            SkillIcon icon = slot.GetComponent<SkillIcon>();
            if (!icon)
            {
                Destroy(slot);
                return false;
            }
            root = (RectTransform)slot.transform;
            picture = icon.iconImage;
            sweep = icon.cooldownRemapPanel;
            cooldownText = icon.cooldownText;
            readyPanel = icon.isReadyPanelObject;
            flashPanel = icon.flashPanelObject;
            tooltip = icon.tooltipProvider ? icon.tooltipProvider : slot.GetComponentInChildren<TooltipProvider>(true);

            // The stock counter means nothing for a form.
            if (icon.stockText) icon.stockText.gameObject.SetActive(false);
            // Detach and remove the SkillIcon so it stops driving the cloned picture, sweep and
            // text that this component now drives.
            icon.targetSkill = null;
            Destroy(icon);

            foreach (InputBindingDisplayController binding in slot.GetComponentsInChildren<InputBindingDisplayController>(true))
            {
                // Keep the binding's text for the form's key, but drop the
                // controller that would overwrite it.
                if (!keyText) keyText = binding.GetComponent<TextMeshProUGUI>();
                Destroy(binding);
            }

            // The clone stays in place without being marked built if it has no picture, so the
            // next frame builds another one.
            if (!picture) return false;
            glow = Glow(picture);
            built = true;
            return true;
        }

        // The form's colored halo: a copy of the icon's rect in the form's
        // color, sitting directly behind the picture and enlarged just
        // enough to show around it.
        private static Image Glow(Image picture)
        {
            RectTransform source = picture.rectTransform;
            GameObject go = new GameObject("FormGlow", typeof(RectTransform));
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.SetParent(source.parent, false);
            go.AddComponent<LayoutElement>().ignoreLayout = true;
            // Taking the picture's sibling index puts the glow just before it, so it draws behind
            // the picture.
            rect.SetSiblingIndex(source.GetSiblingIndex());
            rect.anchorMin = source.anchorMin;
            rect.anchorMax = source.anchorMax;
            rect.pivot = source.pivot;
            rect.anchoredPosition = source.anchoredPosition;
            float margin = source.rect.height * glowMargin;
            // The margin is added on every side; a 100-unit-tall picture grows by 12 units each
            // way, to 124 across.
            rect.sizeDelta = source.sizeDelta + new Vector2(margin, margin) * 2f;
            rect.localRotation = source.localRotation;
            rect.localScale = source.localScale;
            Image image = go.AddComponent<Image>();
            image.raycastTarget = false;
            image.enabled = false;
            return image;
        }

        // The icon panel that holds every skill icon: walk up from the first
        // icon to the deepest transform all of them belong to.
        private static Transform IconsPanel(SkillIcon[] icons)
        {
            Transform found = icons[0].transform.parent;
            while (found && !Array.TrueForAll(icons, icon => !icon || icon.transform.IsChildOf(found))) found = found.parent;
            return found;
        }

        // Position the slot relative to the skill row's actual top, measured
        // from the icon pictures rather than the icons' own rects.
        private RectTransform root;
        private readonly Vector3[] corners = new Vector3[4];

        private bool Place()
        {
            // Only active icons count, so hidden skills do not change where the row's top is.
            float top = float.MinValue;
            float height = 0f;
            foreach (SkillIcon icon in hud.skillIcons)
            {
                if (!icon || !icon.gameObject.activeInHierarchy) continue;
                PictureBounds(icon, panel, out Vector3 low, out Vector3 high);
                top = Mathf.Max(top, high.y);
                height = Mathf.Max(height, high.y - low.y);
            }
            if (height <= 0f) return false;

            // The slot's bottom sits three quarters of an icon height above the row's top; a
            // 60-unit icon leaves a 45-unit gap.
            float target = top + height * slotGap;
            Transform rowSlot = source.transform;
            Transform parent = rowSlot.parent;
            PictureBounds(source, panel, out Vector3 lowLeft, out _);
            // Both points are converted into the clone's parent space, so their difference can be
            // added straight onto the template's local position.
            Vector3 sourceLocal = parent.InverseTransformPoint(panel.TransformPoint(lowLeft));
            Vector3 targetLocal = parent.InverseTransformPoint(panel.TransformPoint(new Vector3(lowLeft.x, target, lowLeft.z)));
            root.localRotation = rowSlot.localRotation;
            root.localScale = rowSlot.localScale;
            root.localPosition = rowSlot.localPosition + targetLocal - sourceLocal;
            return true;
        }

        private void PictureBounds(SkillIcon icon, Transform parent, out Vector3 bottomLeft, out Vector3 topRight)
        {
            RectTransform rect = icon.iconImage ? icon.iconImage.rectTransform : (RectTransform)icon.transform;
            rect.GetWorldCorners(corners);
            bottomLeft = parent.InverseTransformPoint(corners[0]);
            topRight = parent.InverseTransformPoint(corners[2]);
        }

        private GameObject lastTarget;
        private CharacterBody targetBody;
        private FormDefinition definition;
        private SkillIcon source;
        private Image picture;
        private RawImage sweep;
        private TextMeshProUGUI cooldownText;
        private TextMeshProUGUI keyText;
        private GameObject readyPanel;
        private GameObject flashPanel;
        private TooltipProvider tooltip;
        private Image glow;
        private bool wasUsable;
        private bool primed;
        private string key;

        public static void Init()
        {
            On.RoR2.UI.HUD.Awake += HUD_Awake;
        }

        private static void HUD_Awake(On.RoR2.UI.HUD.orig_Awake orig, HUD self)
        {
            // The original Awake runs first so the HUD's fields exist before this component is
            // attached.
            orig.Invoke(self);
            self.gameObject.AddComponent<FormHud>().hud = self;
        }

        private bool built;
        private Transform panel;
        private HUD hud;

        private static readonly Color unusableColor = new Color(0.45f, 0.45f, 0.45f);
        private const float slotGap = 0.75f;
        private const float glowMargin = 0.12f;
    }
}
