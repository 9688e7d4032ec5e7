using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Forms
{
    // Runs the form registered for its body: the key, the gauge drain, and
    // the look and kit the form states switch on and off.
    public class FormController : MonoBehaviour
    {
        private static readonly Dictionary<string, FormDefinition> definitions = new Dictionary<string, FormDefinition>();

        private CharacterBody body;
        private bool shown;
        private GameObject aura;

        public static void Register(FormDefinition definition)
        {
            definitions[definition.bodyName] = definition;
        }

        // Bodies are matched by the name of the prefab they were cloned from.
        public static FormDefinition DefinitionOf(CharacterBody body)
        {
            if (!body) return null;
            definitions.TryGetValue(body.name.Replace("(Clone)", ""), out FormDefinition definition);
            return definition;
        }

        // Whether this peer shows the form on the body.
        public static bool Shown(CharacterBody body)
        {
            FormController controller = body ? body.GetComponent<FormController>() : null;
            return controller && controller.shown;
        }

        // Runs on every peer: swaps the skin's renderers for the form's, and
        // sets the aura and the animator.
        public static void ShowNow(GameObject bodyObject, bool shown)
        {
            FormController controller = bodyObject ? bodyObject.GetComponent<FormController>() : null;
            FormDefinition definition = controller ? DefinitionOf(controller.body) : null;
            if (definition == null) return;
            controller.shown = shown;
            if (controller.aura) Destroy(controller.aura);

            CharacterBody body = controller.body;
            Transform model = body.modelLocator ? body.modelLocator.modelTransform : null;
            if (!model) return;
            ChildLocator locator = model.GetComponent<ChildLocator>();
            if (locator)
            {
                // Leaving the form brings back only what the current skin wears.
                string[] worn = definition.skinRenderers(body);
                foreach (string name in definition.normalRenderers) Activate(locator, name, !shown && worn.Contains(name));
                foreach (string name in definition.formRenderers) Activate(locator, name, shown);
                Transform child = shown && definition.auraPrefab ? locator.FindChild(definition.auraChild) : null;
                if (child) controller.aura = Instantiate(definition.auraPrefab, child);
            }
            Animator animator = model.GetComponent<Animator>();
            if (animator) animator.SetFloat(definition.animatorParameter, shown ? 1f : 0f);
        }

        private static void Activate(ChildLocator locator, string name, bool active)
        {
            Transform child = locator.FindChild(name);
            if (child) child.gameObject.SetActive(active);
        }

        public static void ServerEnter(CharacterBody body)
        {
            FormDefinition definition = DefinitionOf(body);
            if (definition == null) return;
            body.AddBuff(definition.formBuff);
            Override(body.skillLocator, definition, true);
        }

        // The form's skills over the four slots, or taken off them.
        private static void Override(SkillLocator skills, FormDefinition definition, bool set)
        {
            var slots = new[] { (skills.primary, definition.primary), (skills.secondary, definition.secondary),
                                (skills.utility, definition.utility), (skills.special, definition.special) };
            foreach (var (slot, skill) in slots)
            {
                if (set) slot.SetSkillOverride(definition, skill, GenericSkill.SkillOverridePriority.Upgrade);
                else slot.UnsetSkillOverride(definition, skill, GenericSkill.SkillOverridePriority.Upgrade);
            }
        }

        public static void ServerExit(CharacterBody body)
        {
            FormDefinition definition = DefinitionOf(body);
            if (definition == null) return;
            body.RemoveBuff(definition.formBuff);
            Override(body.skillLocator, definition, false);

            // The exit callback reads the gauge as the form left it; what is left
            // over is then spent through the leftover callback.
            FormGauge gauge = FormGauge.Of(body);
            definition.onServerExit?.Invoke(body);
            if (gauge.value <= 0f) return;
            float left = gauge.value / definition.gaugeMax;
            gauge.Set(body, definition, 0f);
            definition.onServerLeftover?.Invoke(body, left);
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        private void FixedUpdate()
        {
            FormDefinition definition = DefinitionOf(body);
            if (definition == null || !body.HasBuff(definition.formBuff)) return;
            if (NetworkServer.active)
            {
                FormGauge gauge = FormGauge.Of(body);
                gauge.Set(body, definition, gauge.value - definition.drainPerSecond * Time.fixedDeltaTime);
            }
            // An empty gauge ends the form; asked again each frame until the
            // Body machine lets it in.
            if (body.hasEffectiveAuthority && body.GetBuffCount(definition.gaugeBuff) <= 0) Request(definition.exitState());
        }

        private void Update()
        {
            FormDefinition definition = DefinitionOf(body);
            // The key is the local player's: a body the AI drives never reads it.
            if (definition == null || !body.hasEffectiveAuthority || !body.isPlayerControlled || !definition.key.Value.IsDown()) return;
            // The same test the HUD shows as ready.
            if (body.HasBuff(definition.formBuff)) Request(definition.exitState());
            else if (body.GetBuffCount(definition.gaugeBuff) >= definition.enterThreshold) Request(definition.enterState());
        }

        // The form states take the Body machine the way a skill would.
        private void Request(EntityState state)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            if (machine) machine.SetInterruptState(state, InterruptPriority.Skill);
        }
    }
}
