using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using RoR2.SurvivorMannequins;
using UnityEngine;

namespace MinatoHost
{
    // What BepInEx and the game do for the mod: load the plugin, load content, run a stage with a
    // player, and feed the player's input.
    public class Host
    {
        public Run run;
        public CharacterBody player;
        public Vector3? aimPoint;
        public Vector3 move;

        public static Host Boot(string configPath = "BepInEx/config")
        {
            Paths.ConfigPath = configPath;
            // As BepInEx does: the [BepInPlugin] class of the mod's assembly, on a new GameObject.
            Assembly mod = Assembly.Load("MinatoMod");
            Type pluginType = mod.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
            var manager = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(manager);
            manager.AddComponent(pluginType);
            ContentManager.Load();
            // The ring's art is missing: one blank particle system lets the tint each ring is given be read.
            MinatoMod.Survivors.Minato.MinatoAssets.targetRingPrefab.AddComponent<ParticleSystem>();
            return new Host { run = Run.Begin(DifficultyIndex.Normal) };
        }

        // The first MinatoBody on the player's team is the player's own; any other player is another
        // player's survivor, played from that player's machine.
        public CharacterBody Spawn(string bodyName, Vector3 feet, TeamIndex team, bool otherPlayer = false)
        {
            bool own = !player && bodyName == "MinatoBody" && team == TeamIndex.Player;
            CharacterBody body = run.Spawn(bodyName, feet, team, own || otherPlayer, own);
            if (own) player = body;
            return body;
        }

        // A clone of the living partner of that name, on its team. The partner's own mod marks its
        // clones for the bonds; that mod isn't here, so the host marks them as it would.
        public CharacterBody SpawnClone(string partnerName, Vector3 feet)
        {
            CharacterBody partner = Nearest(partnerName);
            CharacterBody clone = run.Spawn(partnerName, feet, partner.teamComponent.teamIndex, false);
            clone.master.minionOwnership.ownerMaster = partner.master;
            Mark(partnerName.Replace("Body", "") + ".Clone", clone);
            return clone;
        }

        private readonly Dictionary<string, HashSet<CharacterBody>> marked = new Dictionary<string, HashSet<CharacterBody>>();

        // A partner mod's check (the partner mods aren't here) answers true for the body from now on.
        public void Mark(string check, CharacterBody body)
        {
            if (!marked.TryGetValue(check, out HashSet<CharacterBody> bodies))
            {
                marked[check] = bodies = new HashSet<CharacterBody>();
                KizunaMod.Kizuna.RegisterCheck(check, bodies.Contains);
            }
            bodies.Add(body);
        }

        // The living body of that name nearest the player.
        public CharacterBody Nearest(string bodyName)
        {
            Vector3 from = player ? player.footPosition : Vector3.zero;
            CharacterBody body = KizunaMod.Kizuna.Living(bodyName).OrderBy(b => (b.footPosition - from).sqrMagnitude).FirstOrDefault();
            return body ? body : throw new ArgumentException("no living " + bodyName);
        }

        private GameObject lobby;

        // The character select: Minato's display prefab on the local user's mannequin slot, shown or hidden.
        public void Lobby(bool shown)
        {
            if (!lobby && shown)
            {
                lobby = new GameObject("SurvivorMannequinSlot");
                lobby.AddComponent<SurvivorMannequinSlotController>().networkUser = NetworkUser.Local();
                UnityEngine.Object.Instantiate(SurvivorCatalog.allSurvivorDefs.First().displayPrefab, lobby.transform);
            }
            else if (lobby) lobby.SetActive(shown);
        }

        // One frame, with the player looking at the aimed point and pushing the move input.
        public void Step()
        {
            if (player && player.inputBank)
            {
                if (aimPoint.HasValue) player.inputBank.aimDirection = aimPoint.Value - player.inputBank.aimOrigin;
                player.inputBank.moveVector = move;
            }
            Engine.Step();
        }

        public void Wait(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60f); i > 0; i--) Step();
        }

        public InputBankTest.ButtonState Button(string name) => ButtonRef(name);

        public void SetButton(string name, bool down)
        {
            ButtonRef(name).down = down;
        }

        private ref InputBankTest.ButtonState ButtonRef(string name)
        {
            InputBankTest bank = player.inputBank;
            switch (name)
            {
                case "primary": return ref bank.skill1;
                case "secondary": return ref bank.skill2;
                case "utility": return ref bank.skill3;
                case "special": return ref bank.skill4;
                case "jump": return ref bank.jump;
                case "sprint": return ref bank.sprint;
                default: throw new ArgumentException("no button " + name);
            }
        }

        public void Press(string name)
        {
            SetButton(name, true);
            Step();
            SetButton(name, false);
        }

        public static GameObject Box(Vector3 center, Vector3 size)
        {
            var box = new GameObject("Box") { layer = LayerIndex.world.intVal };
            box.transform.position = center;
            box.AddComponent<BoxCollider>().size = size;
            return box;
        }
    }
}
