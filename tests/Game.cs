using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinatoHost;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MinatoMod.Tests
{
    // The game, loaded once for all tests the way the example host loads it, with a fresh scene and a
    // fresh log for each test.
    public static class Game
    {
        // The config file that the plugin reads at start: the form key is rebound to F.
        public const KeyCode FormKey = KeyCode.F;
        private static Host host;
        private static StringWriter log;
        // What the plugin and content loading printed.
        public static string BootLog;
        // What the server dealt during the current test.
        public static readonly List<DamageReport> Hits = new List<DamageReport>();

        public static Host Start()
        {
            if (host == null)
            {
                string config = Path.Combine(Path.GetTempPath(), "minato-tests-" + System.Environment.ProcessId);
                Directory.CreateDirectory(config);
                File.WriteAllText(Path.Combine(config, "com.MinatoMod.Minato.cfg"), "[Nine-Tails Chakra Mode]\nForm key = F\n");
                Engine.Out = log = new StringWriter();
                host = Host.Boot(config);
                BootLog = log.ToString();
                GlobalEventManager.onServerDamageDealt += Hits.Add;
            }
            Hits.Clear();
            UnityEngine.Random.InitState(1);
            Engine.ClearScene();
            host.player = null;
            host.aimPoint = null;
            host.move = Vector3.zero;
            log = new StringWriter();
            Engine.Out = log;
            return host;
        }

        public static IEnumerable<string> Lines => log.ToString().Split('\n').Select(l => l.StartsWith("[") ? l.Substring(10).TrimEnd() : l.TrimEnd());

        public static bool Logged(string text) => Lines.Any(l => l.Contains(text));

        // Minato, past his intro, facing +z, and an enemy in front of him.
        public static (Host host, CharacterBody minato, CharacterBody enemy) Duel(float distance = 6f, string enemyName = "LemurianBody")
        {
            Host h = Start();
            CharacterBody minato = h.Spawn("MinatoBody", Vector3.zero, TeamIndex.Player);
            CharacterBody enemy = enemyName == null ? null : h.Spawn(enemyName, new Vector3(0f, 0f, distance), TeamIndex.Monster);
            h.aimPoint = new Vector3(0f, 1f, distance);
            h.Wait(4f);
            return (h, minato, enemy);
        }

        // Other base health and damage, at full health: a sprint toggle refreshes the stats.
        public static void Restat(CharacterBody body, float maxHealth, float damage)
        {
            body.baseMaxHealth = maxHealth;
            body.baseDamage = damage;
            body.isSprinting = !body.isSprinting;
            body.healthComponent.health = maxHealth;
        }

        // Hiraishin seals on a body, 8 s each, as Minato's hits write them.
        public static void Seal(CharacterBody body, int seals)
        {
            for (int i = 0; i < seals; i++) body.AddTimedBuff(Survivors.Minato.MinatoBuffs.markBuff, 8f);
        }
    }
}
