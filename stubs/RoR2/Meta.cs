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

namespace RoR2
{
    public static partial class BodyCatalog
    {
        public static BodyIndex FindBodyIndex(string bodyName) => throw null;
    }
    public enum BodyIndex : int
    {
        None = -1,
    }
    public partial class CameraRigController : UnityEngine.MonoBehaviour
    {
        public GameObject target;
        public bool enableFading;
        public CameraState currentCameraState { get; set; }
        public NetworkUser viewer { get; set; }
        public static ReadOnlyCollection<CameraRigController> readOnlyInstancesList { get; set; }
        public bool hasOverride { get; set; }
        public bool IsOverrideCam(ICameraStateProvider cameraStateProvider) => throw null;
        public void SetOverrideCam(ICameraStateProvider newOverrideCam, float lerpDuration = 1) => throw null;
    }
    public partial struct CameraState
    {
        public Quaternion rotation;
        public Vector3 position;
        public float fov;
    }
    public partial class CharacterModel : UnityEngine.MonoBehaviour
    {
        public int invisibilityCount { get; set; }
        public partial struct LightInfo
        {
        }
        public partial struct RendererInfo
        {
        }
    }
    public partial class FadeToBlackManager : UnityEngine.MonoBehaviour
    {
        public static int fadeCount;
    }
    public partial interface ICameraStateProvider
    {
        bool IsHudAllowed(CameraRigController cameraRigController);
        bool IsUserControlAllowed(CameraRigController cameraRigController);
        bool IsUserLookAllowed(CameraRigController cameraRigController);
        void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState);
    }
    public static partial class Language
    {
        public static string currentLanguageName { get; set; }
        public static string GetString(string token) => throw null;
    }
    public static partial class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : Object => throw null;
    }
    public partial class NetworkUser : UnityEngine.Networking.NetworkBehaviour
    {
        public bool isLocalPlayer { get; set; }
        public CharacterBody GetCurrentBody() => throw null;
    }
    public sealed partial class RegisterAchievementAttribute : System.Attribute
    {
        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null) { throw null; }
    }
    public partial class RoR2Application : UnityEngine.MonoBehaviour
    {
        public static RoR2Application instance { get; set; }
    }
    public partial class SkinDef : UnityEngine.ScriptableObject
    {
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObject rootObject;
        public SkinDef.GameObjectActivation[] gameObjectActivations;
        public SkinDef.MeshReplacement[] meshReplacements;
        public SkinDef.MinionSkinReplacement[] minionSkinReplacements;
        public SkinDef.ProjectileGhostReplacement[] projectileGhostReplacements;
        public SkinDefParams skinDefParams;
        public SkinDef[] baseSkins;
        public Sprite icon;
        public UnlockableDef unlockableDef;
        public string nameToken;
        public partial struct GameObjectActivation
        {
        }
        public partial struct MeshReplacement
        {
        }
        public partial struct MinionSkinReplacement
        {
        }
        public partial struct ProjectileGhostReplacement
        {
        }
    }
    public partial class SkinDefParams : UnityEngine.ScriptableObject
    {
        public CharacterModel.LightInfo[] lightReplacements;
        public CharacterModel.RendererInfo[] rendererInfos;
        public SkinDefParams.GameObjectActivation[] gameObjectActivations;
        public SkinDefParams.MeshReplacement[] meshReplacements;
        public SkinDefParams.MinionSkinReplacement[] minionSkinReplacements;
        public SkinDefParams.ProjectileGhostReplacement[] projectileGhostReplacements;
        public partial struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }
        public partial struct MeshReplacement
        {
        }
        public partial struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }
        public partial struct ProjectileGhostReplacement
        {
        }
    }
    public partial class Stage : UnityEngine.Networking.NetworkBehaviour
    {
        public static event Action<Stage> onServerStageBegin;
    }
    public partial class UnlockableDef : UnityEngine.ScriptableObject
    {
    }
}
