using RoR2;
using UnityEngine;

namespace MinatoMod.Forms
{
    // A body's form gauge. The value is kept on the server; the gauge buff's
    // stack count carries it to every peer, so the HUD and the key read that.
    public class FormGauge : MonoBehaviour
    {
        public float value;

        public static FormGauge Of(CharacterBody body)
        {
            if (!body) return null;
            FormGauge gauge = body.GetComponent<FormGauge>();
            if (!gauge) gauge = body.gameObject.AddComponent<FormGauge>();
            return gauge;
        }

        // Server only. Mastery makes every gain count for more.
        public static void Add(CharacterBody body, float amount)
        {
            FormDefinition definition = FormController.DefinitionOf(body);
            if (definition == null) return;
            FormGauge gauge = Of(body);
            gauge.Set(body, definition, gauge.value + amount * FormMastery.FillScale(body));
        }

        internal void Set(CharacterBody body, FormDefinition definition, float amount)
        {
            value = Mathf.Clamp(amount, 0f, definition.gaugeMax);
            // Rounded up, so no stacks means the gauge is truly empty.
            int count = Mathf.CeilToInt(value);
            if (body.GetBuffCount(definition.gaugeBuff) != count) body.SetBuffCount(definition.gaugeBuff.buffIndex, count);
        }
    }
}
