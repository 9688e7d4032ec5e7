/*
 * Boots the host once, prints every catalogued survivor, then plays one command per line, each
 * split on whitespace and dispatched by its first word in Play. All commands share the static
 * host, so each acts on whatever earlier lines spawned, held or pressed. Show and Rings report the
 * resulting bodies, skills, rings and HUD text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using EntityStates;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace MinatoHost
{
    // Loads the mod as the game does, prints the registered survivor, then plays the commands of the
    // file named on the command line (or of standard input), one a line.
    public static class Program
    {
        /// <summary>
        /// Set by Main before the first command; Play and Show read it.
        /// </summary>
        private static Host host;

        public static int Main(string[] args)
        {
            host = Host.Boot();
            PrintSurvivor();
            // With no argument, commands are read from standard input until it ends.
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Engine.Log("> " + line);
                try
                {
                    // A null separator splits on any whitespace and empty entries are dropped, so
                    // "aim  1 2 3" gives four words.
                    Play(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
                {
                    // Only these three exception types are logged as a bad command, such as a
                    // missing word, a bad number or an unknown command; any other exception ends
                    // the program.
                    Engine.Log("bad command: " + e.Message);
                }
            }
            return 0;
        }

        private static void PrintSurvivor()
        {
            // Assumes each prefab carries a CharacterBody, a ModelLocator whose model has a
            // ModelSkinController, and skill families with at least one variant.
            foreach (SurvivorDef survivor in SurvivorCatalog.allSurvivorDefs)
            {
                CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
                Console.WriteLine($"survivor {body.name}: {Language.GetString(body.baseNameToken)}, {Language.GetString(body.subtitleNameToken)}");
                // The same tokens again, looked up in the es-419 language.
                Console.WriteLine($"  es-419: {Language.GetString(body.baseNameToken, "es-419")}, {Language.GetString(body.subtitleNameToken, "es-419")}");
                Console.WriteLine($"  health {body.baseMaxHealth}, regen {body.baseRegen}, armor {body.baseArmor}, damage {body.baseDamage}, speed {body.baseMoveSpeed}, jumps {body.baseJumpCount}");
                foreach (GenericSkill skill in survivor.bodyPrefab.GetComponents<GenericSkill>())
                {
                    SkillDef def = skill.skillFamily.variants[0].skillDef;
                    Console.WriteLine($"  skill: {Language.GetString(def.skillNameToken)} ({def.activationState.stateType.Name} on {def.activationStateMachineName})");
                }
                // Prints the form key's current config value and the file it is stored in.
                Console.WriteLine($"  form key: {MinatoMod.Survivors.Minato.KyuubiMode.KyuubiContent.key.Value} (from {BepInEx.Paths.ConfigPath}/{MinatoMod.MinatoPlugin.MODUID}.cfg)");
                ModelSkinController skins = body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
                foreach (SkinDef skin in skins.skins)
                {
                    Console.WriteLine($"  skin: {Language.GetString(skin.nameToken)}" + (skin.unlockableDef ? $" (unlocked by {skin.unlockableDef.cachedName})" : ""));
                }
            }
        }

        /// <summary>
        /// Takes three words from index i as x, y, z: in "spawn X 1 2 3", V(a, 2) gives (1, 2, 3).
        /// </summary>
        private static Vector3 V(string[] a, int i) => new Vector3(F(a[i]), F(a[i + 1]), F(a[i + 2]));

        /// <summary>
        /// Invariant culture keeps the dot as the decimal separator on any machine locale.
        /// </summary>
        private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private static void Play(string[] a)
        {
            // Cases are matched top to bottom, so the guarded spawn clone case must stay above
            // plain spawn.
            switch (a[0])
            {
                case "spawn" when a.Length > 5 && a[5] == "clone": host.SpawnClone(a[1], V(a, 2)); break;
                case "spawn":
                    // A sixth word of player picks the player team and any other sixth word the
                    // monster team. Without one, a MinatoBody joins the players only while there
                    // is no player yet, and other bodies join the monsters.
                    bool onPlayers = a.Length > 5 ? a[5] == "player" : a[1] == "MinatoBody" && !host.player;
                    // The last argument is true only for an explicit player word, so a default
                    // MinatoBody on the player team still passes false.
                    host.Spawn(a[1], V(a, 2), onPlayers ? TeamIndex.Player : TeamIndex.Monster, a.Length > 5 && a[5] == "player");
                    break;
                case "aim": host.aimPoint = V(a, 1); break;
                case "move": host.move = new Vector3(F(a[1]), 0f, F(a[2])); break;
                case "hold": host.SetButton(a[1], true); break;
                case "release": host.SetButton(a[1], false); break;
                case "press": host.Press(a[1]); break;
                // The key name must match a KeyCode member exactly, case included, or Enum.Parse
                // throws an ArgumentException that Main logs.
                case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); break;
                case "wait": host.Wait(F(a[1])); break;
                case "box": Host.Box(V(a, 1), V(a, 4)); break;
                case "bond":
                    if (!KizunaMod.Kizuna.StartBond(a[1], host.player, a[2])) Engine.Log("bond: no " + a[1] + " with a living " + a[2] + " and an enemy");
                    break;
                case "raise": KizunaMod.Kizuna.RaiseBy(a[1], a[2], a.Length > 3 ? F(a[3]) : 1f); break;
                case "ask": Engine.Log($"{a[1]} of {a[2]}: {KizunaMod.Kizuna.Ask(a[1], host.Nearest(a[2]))}"); break;
                case "mark": host.Mark(a[1], host.Nearest(a[2])); break;
                case "stage": Stage.Begin(); break;
                // Only lobby off passes false; lobby alone or with any other word passes true.
                case "lobby": host.Lobby(a.Length < 2 || a[1] != "off"); break;
                case "gameover":
                    // Set before the game over begins, so code that reads the run's difficulty at
                    // game over, like the mastery check, sees this value.
                    host.run.selectedDifficulty = Difficulty(a[1]);
                    host.run.BeginGameOver(RoR2Content.GameEndings.MainEnding);
                    break;
                case "show": Show(); break;
                default: throw new ArgumentException("unknown command " + a[0]);
            }
        }

        // A scaling value (1 Drizzle, 2 Rainstorm, 3 Monsoon) or a difficulty's name.
        private static DifficultyIndex Difficulty(string s)
        {
            // Numbers shift down by one, so 3 gives index 2.
            if (int.TryParse(s, out int scaling)) return (DifficultyIndex)(scaling - 1);
            // Otherwise a name, matched ignoring case; an unknown name throws ArgumentException.
            return (DifficultyIndex)Enum.Parse(typeof(DifficultyIndex), s, true);
        }

        private static void Show()
        {
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                HealthComponent health = body.healthComponent;
                // Every buff index is checked; a count is appended only above one, as in "name
                // x3".
                string buffs = string.Join(", ", Enumerable.Range(0, BuffCatalog.buffCount)
                    .Select(i => BuffCatalog.GetBuffDef((BuffIndex)i))
                    .Where(def => body.GetBuffCount(def) > 0)
                    .Select(def => def.name + (body.GetBuffCount(def) > 1 ? " x" + body.GetBuffCount(def) : "")));
                Engine.Log($"{body.name.Replace("(Clone)", "")} [{body.teamComponent.teamIndex}] at {body.footPosition}: health {health.health:0.0}/{health.fullCombinedHealth:0}"
                    + (health.barrier > 0f ? $" + barrier {health.barrier:0.0}" : "") + (buffs.Length > 0 ? "; buffs " + buffs : "")
                    + ((body.bodyFlags & CharacterBody.BodyFlags.IgnoreFallDamage) != 0 ? "; ignores fall damage" : ""));
                foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>())
                {
                    Engine.Log($"  {machine.customName}: {machine.state?.GetType().Name}");
                }
                if (body.skillLocator)
                {
                    foreach (GenericSkill skill in new[] { body.skillLocator.primary, body.skillLocator.secondary, body.skillLocator.utility, body.skillLocator.special })
                    {
                        if (skill) Engine.Log($"  {skill.skillDef.skillName}: {skill.stock}/{skill.maxStock}" + (skill.stock < skill.maxStock ? $", {skill.cooldownRemaining:0.0} s" : ""));
                    }
                }
                HiraishinIndicator indicator = body.GetComponent<HiraishinIndicator>();
                if (indicator) Rings(indicator);
            }
            int afterimages = UnityEngine.Object.FindObjectsOfType<Afterimage>().Length;
            if (afterimages > 0) Engine.Log($"afterimages: {afterimages}");
            foreach (RoR2.UI.HUD hud in RoR2.UI.HUD.readOnlyInstanceList)
            {
                // Only active, non-empty texts are joined, each as its object name and text.
                string texts = string.Join(" | ", hud.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)
                    .Where(t => !string.IsNullOrEmpty(t.text) && t.gameObject.activeInHierarchy)
                    .Select(t => t.name + ": " + t.text));
                Engine.Log("HUD: " + texts);
            }
        }

        // The indicator keeps its rings to itself: the main ring on the aimed target, and a small ring
        // on each other target, full within reach and sight, dimmed beyond.
        private static void Rings(HiraishinIndicator indicator)
        {
            // These are private fields read by reflection, so renaming ring, markers, or the
            // marker's particles and colors fields breaks the report at runtime.
            const BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
            var ring = (GameObject)typeof(HiraishinIndicator).GetField("ring", own).GetValue(indicator);
            if (ring && ring.activeSelf) Engine.Log($"  main ring ({indicator.aim}, {indicator.distance:0} m) on {At(ring.transform.position)}");
            var markers = (IDictionary)typeof(HiraishinIndicator).GetField("markers", own).GetValue(indicator);
            foreach (DictionaryEntry marker in markers)
            {
                Type type = marker.Value.GetType();
                Color tint = ((ParticleSystem[])type.GetField("particles").GetValue(marker.Value))[0].main.startColor.color;
                Color color = ((Color[])type.GetField("colors").GetValue(marker.Value))[0];
                // Dimmed when the tint's alpha is under 70% of the stored alpha: with stored 1, a
                // tint of 0.5 is dimmed and 0.8 full.
                Engine.Log($"  small ring on {((UnityEngine.Object)marker.Key).name.Replace("(Clone)", "")}" + (tint.a < color.a * 0.7f ? " (dimmed)" : " (full)"));
            }
        }

        // What stands at the point: a kunai or a body's core, or the point itself.
        private static string At(Vector3 point)
        {
            // A match is within 0.01 units, as a squared distance under 0.0001. Kunai are tried
            // before bodies, and destroyed kunai are skipped.
            var kunai = HiraishinKunai.all.FirstOrDefault(k => k && (k.transform.position - point).sqrMagnitude < 0.0001f);
            if (kunai) return "a kunai";
            var body = CharacterBody.readOnlyInstancesList.FirstOrDefault(b => (b.corePosition - point).sqrMagnitude < 0.0001f);
            return body ? body.name.Replace("(Clone)", "") : point.ToString();
        }
    }
}
