/*
 * Turns the character into a selectable survivor. After the base builds and registers the body, it
 * clones the lobby display model from the bundle and registers a SurvivorDef pointing at both body
 * and display. The display is made first because the SurvivorDef records it.
 */
using R2API;
using RoR2;
using UnityEngine;

namespace MinatoMod.Modules.Characters
{
    public abstract class SurvivorBase<T> : CharacterBase<T> where T : SurvivorBase<T>, new()
    {
        public abstract string displayPrefabName { get; }
        public abstract string survivorTokenPrefix { get; }
        public abstract UnlockableDef characterUnlockableDef { get; }
        public abstract GameObject displayPrefab { get; protected set; }

        // A survivor is the body plus the lobby's display model and a SurvivorDef.
        public override void InitializeCharacter()
        {
            base.InitializeCharacter();

            InitializeDisplayPrefab();
            InitializeSurvivor();
        }

        private void InitializeDisplayPrefab()
        {
            GameObject source = assetBundle.LoadAsset<GameObject>(displayPrefabName);
            // A missing display is logged and left unset; the survivor is still registered.
            if (!source)
            {
                Log.ErrorAssetBundle(displayPrefabName, assetBundleName);
                return;
            }
            // The false argument keeps the display clone off the network prefab list.
            displayPrefab = PrefabAPI.InstantiateClone(source, displayPrefabName, false);

            // Its renderers are set by the skin applied to it.
            if (!displayPrefab.GetComponentInChildren<CharacterModel>()) displayPrefab.AddComponent<CharacterModel>();
        }

        private void InitializeSurvivor()
        {
            BodyInfo info = bodyInfo;
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.name = bodyName;
            survivorDef.cachedName = bodyName;
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = info.bodyColor;

            // Tokens are the prefix plus fixed suffixes: a prefix P_ gives P_NAME and
            // P_DESCRIPTION, so the language strings must use those keys.
            survivorDef.displayNameToken = survivorTokenPrefix + "NAME";
            survivorDef.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";

            survivorDef.desiredSortPosition = info.sortPosition;
            survivorDef.unlockableDef = characterUnlockableDef;
            // Not hidden, so it is listed among the survivors.
            survivorDef.hidden = false;

            Content.AddSurvivorDef(survivorDef);
        }
    }
}
