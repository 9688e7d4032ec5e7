/*
 * Builds a character's body prefab from the game's Commando. Initialize stores the singleton and
 * runs InitializeCharacter, which loads the asset bundle, clones and sets up the body, swaps in
 * the bundle's model, then registers the prefab with the content pack. The model step needs the
 * bundle and the clone, so that order must hold. Subclasses supply names, stats and renderer lists
 * through abstract members, and declare the other Initialize methods, which nothing here calls.
 */
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;

namespace MinatoMod.Modules.Characters
{
    /// <summary>
    /// The constraint on T lets each concrete character keep its own static instance, typed as
    /// itself.
    /// </summary>
    public abstract class CharacterBase<T> where T : CharacterBase<T>, new()
    {
        /// <summary>
        /// Set by Initialize; null before it runs.
        /// </summary>
        public static T instance;

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string masterName { get; }
        public abstract string modelPrefabName { get; }

        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        /// <summary>
        /// Abstract so a subclass supplies the storage; InitializeCharacter and InitializeModel
        /// fill these in.
        /// </summary>
        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        public virtual void Initialize()
        {
            instance = this as T;
            InitializeCharacter();
        }

        // The body is a clone of the game's Commando with this character's stats and model.
        public virtual void InitializeCharacter()
        {
            // A missing bundle is logged and left null, and the model load then fails.
            assetBundle = Asset.LoadAssetBundle(assetBundleName);

            GameObject commando = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            // A separate prefab named bodyName, so changes below leave the game's Commando as it
            // was.
            bodyPrefab = PrefabAPI.InstantiateClone(commando, bodyName);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            SetupCharacterBody(bodyInfo);

            InitializeModel();

            Content.AddCharacterBodyPrefab(bodyPrefab);
        }

        private void SetupCharacterBody(BodyInfo info)
        {
            CharacterBody body = prefabCharacterBody;
            body.baseNameToken = info.bodyNameToken;
            body.subtitleNameToken = info.subtitleNameToken;
            body.portraitIcon = info.characterPortrait;
            body.bodyColor = info.bodyColor;
            body.defaultCrosshairPrefab = info.crosshair;
            body.preferredPodPrefab = info.podPrefab;

            body.baseMaxHealth = info.maxHealth;
            body.baseRegen = info.healthRegen;
            body.baseArmor = info.armor;
            body.baseDamage = info.damage;
            body.baseMoveSpeed = info.moveSpeed;
            body.baseJumpCount = info.jumpCount;

            // The game's usual growth per level: 30% of base health, 20% of base regen and damage.
            body.levelMaxHealth = Mathf.Round(info.maxHealth * 0.3f);
            // With the defaults, health 100 gains 30 a level, regen 1 gains 0.2 and damage 12
            // gains 2.4.
            body.levelRegen = info.healthRegen * 0.2f;
            body.levelDamage = info.damage * 0.2f;
        }

        // The bundle's model takes the place of the Commando's, keeping the Commando's hurtboxes.
        private void InitializeModel()
        {
            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            // Kept so its parent, placement and hurtboxes can be taken over before it is
            // destroyed.
            Transform oldModel = modelLocator.modelTransform;

            // The false argument keeps this model clone from being registered as a network prefab.
            characterModelObject = PrefabAPI.InstantiateClone(assetBundle.LoadAsset<GameObject>(modelPrefabName), modelPrefabName, false);
            Transform model = characterModelObject.transform;
            // With worldPositionStays false, the local values set next are relative to the old
            // model's parent.
            model.SetParent(oldModel.parent, false);
            model.localPosition = oldModel.localPosition;
            model.localRotation = oldModel.localRotation;
            modelLocator.modelTransform = model;

            HurtBoxGroup hurtBoxGroup = characterModelObject.AddComponent<HurtBoxGroup>();
            HurtBoxGroup oldGroup = oldModel.GetComponent<HurtBoxGroup>();
            foreach (HurtBox hurtBox in oldGroup.hurtBoxes)
            {
                // Hurtboxes move to the new model first; left on the old one, they would be
                // destroyed with it.
                hurtBox.transform.SetParent(model, false);
                hurtBox.hurtBoxGroup = hurtBoxGroup;
            }
            // The old group's array and main hurtbox are reused as they are.
            hurtBoxGroup.hurtBoxes = oldGroup.hurtBoxes;
            hurtBoxGroup.mainHurtBox = oldGroup.mainHurtBox;
            Object.DestroyImmediate(oldModel.gameObject);

            // Added when missing, so lookups by child name always have a locator.
            if (!characterModelObject.GetComponent<ChildLocator>()) characterModelObject.AddComponent<ChildLocator>();

            prefabCharacterModel = characterModelObject.GetComponent<CharacterModel>();
            if (!prefabCharacterModel) prefabCharacterModel = characterModelObject.AddComponent<CharacterModel>();
            prefabCharacterModel.body = prefabCharacterBody;
            prefabCharacterModel.baseRendererInfos = RendererInfos(characterModelObject, customRendererInfos);
        }

        // Each listed child's renderer, drawn with the listed material.
        internal static CharacterModel.RendererInfo[] RendererInfos(GameObject model, CustomRendererInfo[] infos)
        {
            Dictionary<string, Renderer> renderers = new Dictionary<string, Renderer>();
            // Keyed by name, inactive renderers included; when two share a name, the last one
            // found wins.
            foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
            {
                renderers[renderer.name] = renderer;
            }

            List<CharacterModel.RendererInfo> rendererInfos = new List<CharacterModel.RendererInfo>();
            foreach (CustomRendererInfo info in infos)
            {
                // Unmatched entries are logged and skipped, so the result may be shorter than the
                // list.
                if (!renderers.TryGetValue(info.childName, out Renderer renderer))
                {
                    Log.Error("no renderer " + info.childName + " on " + model.name);
                    continue;
                }
                rendererInfos.Add(new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = info.material ? info.material : renderer.sharedMaterial,
                    ignoreOverlays = info.ignoreOverlays,
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                });
            }
            return rendererInfos.ToArray();
        }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();
    }
}
