// Stand-in for RoR2's character model, skins and survivor defs: renderers, invisibility, skins applied to any copy of the model.
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public partial class CharacterModel : MonoBehaviour
    {
        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        int invisibility;

        // While above zero, the model's renderers are not drawn.
        public int invisibilityCount
        {
            get => invisibility;
            set
            {
                invisibility = value;
                foreach (var info in baseRendererInfos) if (info.renderer) info.renderer.forceRenderingOff = value > 0;
            }
        }

        void Awake()
        {
            foreach (var info in baseRendererInfos) if (info.renderer && info.defaultMaterial) info.renderer.sharedMaterial = info.defaultMaterial;
        }

        public partial struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public bool ignoreOverlays;
            public ShadowCastingMode defaultShadowCastingMode;
        }
        public partial struct LightInfo { }
    }

    public partial class SkinDef : ScriptableObject
    {
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObject rootObject;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public SkinDefParams skinDefParams;
        public SkinDef[] baseSkins;
        public Sprite icon;
        public UnlockableDef unlockableDef;
        public string nameToken;

        // Runs through On.RoR2.SkinDef.Awake's hooks; the game's own part has nothing to bake here.
        void Awake() => On.RoR2.SkinDef.Run(self => { }, this);

        // The skin's renderers, materials and shown objects, found by path under a copy of rootObject.
        public void Apply(GameObject modelObject)
        {
            // Only skinDefParams is read, and only its renderer materials and object activations
            // are applied here; its mesh and light replacements are left untouched, unlike the
            // game's SkinDef, whose Apply also swaps meshes and lights on the model.
            var infos = (CharacterModel.RendererInfo[])skinDefParams.rendererInfos.Clone();
            for (int i = 0; i < infos.Length; i++)
            {
                var renderer = Find(infos[i].renderer, modelObject)?.GetComponent<Renderer>();
                infos[i].renderer = renderer;
                if (renderer && infos[i].defaultMaterial) renderer.sharedMaterial = infos[i].defaultMaterial;
            }
            foreach (var activation in skinDefParams.gameObjectActivations)
            {
                Find(activation.gameObject, modelObject)?.gameObject.SetActive(activation.shouldActivate);
            }
            var model = modelObject.GetComponent<CharacterModel>();
            if (model) model.baseRendererInfos = infos;
        }

        Transform Find(Object part, GameObject modelObject)
        {
            var t = part is GameObject g ? g.transform : (part as Component)?.transform;
            if (!t) return null;
            string path = null;
            for (; t && t != rootObject.transform; t = t.parent) path = path == null ? t.name : t.name + "/" + path;
            return !t ? null : path == null ? modelObject.transform : modelObject.transform.Find(path);
        }

        public partial struct GameObjectActivation { }
        public partial struct MeshReplacement { }
        public partial struct MinionSkinReplacement { }
        public partial struct ProjectileGhostReplacement { }
    }

    public partial class SkinDefParams : ScriptableObject
    {
        public CharacterModel.LightInfo[] lightReplacements;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        public partial struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }
        public partial struct MeshReplacement { }
        public partial struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }
        public partial struct ProjectileGhostReplacement { }
    }

    public partial class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
        public int currentSkinIndex = -1;

        // The first skin unless one was picked.
        void Start()
        {
            if (currentSkinIndex < 0) ApplySkin(0);
        }

        public void ApplySkin(int skinIndex)
        {
            if (skinIndex < 0 || skinIndex >= skins.Length) return;
            currentSkinIndex = skinIndex;
            skins[skinIndex].Apply(gameObject);
        }
    }

    public partial class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
        public Color primaryColor;
        public float desiredSortPosition;
        public UnlockableDef unlockableDef;
        public bool hidden;
    }
}
