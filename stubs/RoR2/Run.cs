// Stand-in for RoR2's run and stage: difficulty, stage begin, game over, the local player's user and spawning.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum DifficultyIndex : int { Invalid = -1, Easy = 0, Normal = 1, Hard = 2 }

    public partial class DifficultyDef
    {
        public readonly float scalingValue;
        public readonly string nameToken;
        public DifficultyDef(float scalingValue, string nameToken) { this.scalingValue = scalingValue; this.nameToken = nameToken; }
    }

    public static partial class DifficultyCatalog
    {
        /// <summary>
        /// These defs hold plain names. The game's difficulty defs hold language tokens, along with
        /// further data such as colour and icon.
        /// </summary>
        static readonly DifficultyDef[] defs = { new DifficultyDef(1f, "Drizzle"), new DifficultyDef(2f, "Rainstorm"), new DifficultyDef(3f, "Monsoon") };
        public static DifficultyDef GetDifficultyDef(DifficultyIndex difficultyIndex) => difficultyIndex >= 0 && (int)difficultyIndex < defs.Length ? defs[(int)difficultyIndex] : null;
    }

    public partial class GameEndingDef : ScriptableObject
    {
        public bool isWin;
    }

    public static partial class RoR2Content
    {
        public static partial class GameEndings
        {
            public static readonly GameEndingDef MainEnding = Ending("MainEnding", true);
            public static readonly GameEndingDef ObliterationEnding = Ending("ObliterationEnding", false);
            static GameEndingDef Ending(string name, bool isWin)
            {
                var ending = ScriptableObject.CreateInstance<GameEndingDef>();
                ending.name = name;
                ending.isWin = isWin;
                return ending;
            }
        }
    }

    public partial class RunReport
    {
        public GameEndingDef gameEnding;
    }

    public partial class Run : NetworkBehaviour
    {
        public static Run instance { get; private set; }
        public static event Action<Run, RunReport> onClientGameOverGlobal;
        public DifficultyIndex selectedDifficulty { get; set; }

        // Host: a run at that difficulty starts with its first stage; the screen fades in.
        public static Run Begin(DifficultyIndex difficulty)
        {
            if (instance) Object.Destroy(instance.gameObject);
            instance = new GameObject("Run").AddComponent<Run>();
            Object.DontDestroyOnLoad(instance.gameObject);
            instance.selectedDifficulty = difficulty;
            Engine.Log($"run begins on {DifficultyCatalog.GetDifficultyDef(difficulty).nameToken}");
            FadeToBlackManager.alpha = 0f;
            Stage.Begin();
            return instance;
        }

        // Host: the run ends with that ending (RoR2Content.GameEndings.MainEnding is a win).
        public void BeginGameOver(GameEndingDef gameEndingDef)
        {
            Engine.Log($"game over: {gameEndingDef.name} on {DifficultyCatalog.GetDifficultyDef(selectedDifficulty)?.nameToken}");
            onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = gameEndingDef });
        }

        // Host: a body of that name on a team. A monster gets its registered master (with its AI)
        // or a blank one; a player's master has none. The local user's player gets a camera and a
        // HUD; another player's body is played from that player's machine, not under this one's authority.
        public CharacterBody Spawn(string bodyName, Vector3 position, TeamIndex team, bool player, bool local = true)
        {
            var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            var masterPrefab = player ? null : MasterCatalog.masters.Find(m => m.GetComponent<CharacterMaster>().bodyPrefab == bodyPrefab);
            var masterObject = masterPrefab ? Object.Instantiate(masterPrefab) : new GameObject(bodyName.Replace("Body", "") + "Master");
            var master = masterObject.GetComponent<CharacterMaster>() ?? masterObject.AddComponent<CharacterMaster>();
            if (player && !master.GetComponent<PlayerCharacterMasterController>()) masterObject.AddComponent<PlayerCharacterMasterController>();
            master.bodyPrefab = bodyPrefab;
            master.teamIndex = team;
            var body = master.SpawnBody(position, Quaternion.identity);
            if (player && local) NetworkUser.Local().Possess(master, body);
            body.hasEffectiveAuthority = !player || local;
            return body;
        }
    }

    public partial class Stage : NetworkBehaviour
    {
        public static Stage instance { get; private set; }
        public static event Action<Stage> onServerStageBegin;

        // Host: a new stage begins.
        public static Stage Begin()
        {
            if (instance) Object.Destroy(instance.gameObject);
            instance = new GameObject("Stage").AddComponent<Stage>();
            Engine.Log("stage begins");
            onServerStageBegin?.Invoke(instance);
            return instance;
        }
    }

    public partial class RoR2Application : MonoBehaviour
    {
        static RoR2Application single;
        public static RoR2Application instance
        {
            get
            {
                if (!single)
                {
                    single = new GameObject("RoR2Application").AddComponent<RoR2Application>();
                    DontDestroyOnLoad(single.gameObject);
                }
                return single;
            }
        }

        void Update() => AchievementManager.Update();
    }

    public partial class NetworkUser : NetworkBehaviour
    {
        static readonly List<NetworkUser> localPlayers = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyLocalPlayersList = localPlayers.AsReadOnly();
        public CharacterMaster master { get; private set; }

        public CharacterBody GetCurrentBody() => master ? master.GetBody() : null;

        // Host-facing too.
        public static NetworkUser Local()
        {
            if (localPlayers.Count == 0)
            {
                var user = new GameObject("NetworkUser").AddComponent<NetworkUser>();
                DontDestroyOnLoad(user.gameObject);
                localPlayers.Add(user);
            }
            return localPlayers[0];
        }

        // The user plays this master: the camera follows its body and a HUD shows it.
        internal void Possess(CharacterMaster newMaster, CharacterBody body)
        {
            master = newMaster;
            var rig = CameraRigController.readOnlyInstancesList.Count > 0 ? CameraRigController.readOnlyInstancesList[0] : new GameObject("Main Camera").AddComponent<CameraRigController>();
            rig.viewer = this;
            rig.target = body.gameObject;
            var hud = HUD.readOnlyInstanceList.Count > 0 ? HUD.readOnlyInstanceList[0] : new GameObject("HUD").AddComponent<HUD>();
            hud.targetBodyObject = body.gameObject;
        }
    }
}
