/*
 * Tallies damage per stage from bodies that tracks accepts, keyed by the tag callback or else the
 * damage source, and logs a largest-first breakdown as the next stage begins. Init must run before
 * any damage is counted, as it stores the label and predicate and subscribes both server handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RoR2;

namespace MinatoMod.Forms
{
    // Tallies the damage the tracked bodies deal in a stage, by tag or by
    // skill source, and logs it when the next stage begins.
    public static class DamageMeter
    {
        /// <summary>
        /// Optional; a null result falls back to the damage source.
        /// </summary>
        public static Func<DamageInfo, string> tag;
        public static Func<string> stageNote;

        private static string label;
        private static Func<CharacterBody, bool> tracks;
        private static readonly Dictionary<string, float> tally = new Dictionary<string, float>();

        public static void Init(string label, Func<CharacterBody, bool> tracks)
        {
            DamageMeter.label = label;
            DamageMeter.tracks = tracks;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            Stage.onServerStageBegin += OnServerStageBegin;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            if (report.damageDealt <= 0f || !tracks(report.attackerBody)) return;
            DamageSource source = report.damageInfo.damageType.damageSource;
            // A source of 0 is tallied as Other.
            string key = tag?.Invoke(report.damageInfo) ?? (source == 0 ? "Other" : source.ToString());
            tally.TryGetValue(key, out float sum);
            tally[key] = sum + report.damageDealt;
        }

        private static void OnServerStageBegin(Stage stage)
        {
            if (tally.Count == 0) return;
            float total = tally.Values.Sum();
            StringBuilder text = new StringBuilder(label).Append(" damage last stage: ").Append(total.ToString("0"));
            foreach (KeyValuePair<string, float> kvp in tally.OrderByDescending(k => k.Value))
            {
                // Each line shows a key's sum and its share: 30 of a total of 120 prints 25%.
                text.Append("\n    ").Append(kvp.Key).Append(' ').Append(kvp.Value.ToString("0"))
                    .Append(" (").Append((100f * kvp.Value / total).ToString("0")).Append("%)");
            }
            // The note resets its own tallies, so it too covers only the last stage.
            if (stageNote != null) text.Append(stageNote());
            // Cleared after the text is built, so each stage starts at zero; a stage with nothing
            // tallied logs nothing.
            tally.Clear();
            Log.Info(text.ToString());
        }
    }
}
