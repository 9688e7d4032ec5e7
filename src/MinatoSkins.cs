/*
 * Gives the Minato model three skins, Jonin, Mastery and Suit, each showing its own subset of the
 * five named objects and hiding the rest. Init builds the SkinDefs in the same order as the shown
 * table, puts them on the model's ModelSkinController, and puts the same array on the lobby
 * display model. The Mastery and Suit skins are tied to unlockables whose names and icons are made
 * here. Worn maps a live body back to its list through the controller's current index, so the
 * table's order and the skins array's order must stay the same.
 */
using System;
using System.Collections.Generic;
using MinatoMod.Modules;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato
{
    // The skins: each shows its own set of the model's renderers; the KCM renderers belong to the form.
    public static class MinatoSkins
    {
        /// <summary>
        /// Only objects with these names are shown or hidden by a skin; any other child of the
        /// model is left as it is.
        /// </summary>
        public static string[] all = { "MinatoBody", "MinatoCloak", "MinatoEyes", "MinatoKunai", "MinatoSkinBody" };

        // Indexed like the skin controller's skins: Jonin, Mastery, Suit.
        private static readonly string[][] shown =
        {
            new[] { "MinatoBody", "MinatoCloak", "MinatoEyes", "MinatoKunai" },
            new[] { "MinatoSkinBody", "MinatoCloak", "MinatoEyes", "MinatoKunai" },
            new[] { "MinatoSkinBody", "MinatoEyes", "MinatoKunai" },
        };

        /// <summary>
        /// Safe on a null body, a missing model or a missing controller, all of which give the
        /// Jonin list; an index of 5 is clamped to 2, the Suit list.
        /// </summary>
        public static Func<CharacterBody, string[]> Worn = body =>
        {
            Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            ModelSkinController skins = model ? model.GetComponent<ModelSkinController>() : null;
            return shown[skins ? Mathf.Clamp(skins.currentSkinIndex, 0, shown.Length - 1) : 0];
        };

        public static void Init(CharacterModel prefabCharacterModel, GameObject displayPrefab, Sprite defaultSkinIcon)
        {
            GameObject model = prefabCharacterModel.gameObject;
            string prefix = MinatoSurvivor.MINATO_PREFIX;

            string masteryToken = prefix + "SKIN_MASTERY_NAME";
            // Both icons are drawn from four colours rather than loaded, and the same icon goes to
            // the skin and to its unlockable.
            Sprite masteryIcon = Skins.CreateSkinIcon(new Color(1f, 0.85f, 0.35f), Color.white, new Color(1f, 0.85f, 0.35f), new Color(0.2f, 0.3f, 0.6f));
            string suitToken = prefix + "SKIN_SUIT_NAME";
            Sprite suitIcon = Skins.CreateSkinIcon(new Color(0.25f, 0.25f, 0.3f), Color.white, new Color(0.25f, 0.25f, 0.3f), new Color(0.6f, 0.1f, 0.1f));
            // The unlockable skins are named as their achievements name them.
            Modules.Language.Add(masteryToken, "Mastery");
            Modules.Language.Add(suitToken, "Suit");
            // Both Spanish locales get the same words, so either one shows translated skin names.
            foreach (string language in new[] { "es-419", "es-ES" })
            {
                Modules.Language.Add(masteryToken, "Maestría", language);
                Modules.Language.Add(suitToken, "Traje", language);
            }

            // The position in this array is the skin index that Worn reads, so it follows the
            // order of shown.
            SkinDef[] skins =
            {
                Skin(model, prefix + "SKIN_JONIN_NAME", defaultSkinIcon, shown[0], null),
                Skin(model, masteryToken, masteryIcon, shown[1], MinatoMastery.Unlockable(masteryToken, masteryIcon)),
                Skin(model, suitToken, suitIcon, shown[2], MinatoFalseSon.Unlockable(suitToken, suitIcon)),
            };

            // The controller goes on the model the CharacterModel belongs to, where Worn looks for
            // it.
            model.AddComponent<ModelSkinController>().skins = skins;

            // The lobby's model wears the same skins.
            CharacterModel displayModel = displayPrefab ? displayPrefab.GetComponentInChildren<CharacterModel>() : null;
            // The lobby model shares the same SkinDef array, so a skin chosen in the lobby and in
            // the run has the same index.
            if (displayModel) displayModel.gameObject.AddComponent<ModelSkinController>().skins = skins;
        }

        private static SkinDef Skin(GameObject model, string nameToken, Sprite icon, string[] names, UnlockableDef unlockableDef)
        {
            List<GameObject> shownObjects = new List<GameObject>();
            List<GameObject> hiddenObjects = new List<GameObject>();
            // true includes inactive children, so objects hidden in the prefab can still be sorted
            // into a skin.
            foreach (Transform child in model.GetComponentsInChildren<Transform>(true))
            {
                // For the Suit skin, MinatoCloak and MinatoBody are in all but not in its list, so
                // they are hidden.
                if (Array.IndexOf(all, child.name) < 0) continue;
                (Array.IndexOf(names, child.name) >= 0 ? shownObjects : hiddenObjects).Add(child.gameObject);
            }

            // The model's current baseRendererInfos are passed in, so the skin is built from the
            // renderers as they stand when Init runs.
            return Skins.CreateSkinDef(nameToken, icon, model.GetComponent<CharacterModel>().baseRendererInfos, model, shownObjects, hiddenObjects, unlockableDef);
        }
    }
}
