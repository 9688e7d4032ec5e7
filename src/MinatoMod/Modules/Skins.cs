/*
 * Builds skin assets in code. CreateSkinDef packs renderer infos and object toggles into a new
 * SkinDefParams and attaches it to a new SkinDef. AddMinionSkin appends a minion replacement to an
 * existing skin's params, and CreateSkinIcon draws a 128-pixel icon.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RoR2;

namespace MinatoMod.Modules
{
    internal static class Skins
    {
        internal static SkinDef CreateSkinDef(string nameToken, Sprite icon, CharacterModel.RendererInfo[] rendererInfos, GameObject root, IEnumerable<GameObject> shown = null, IEnumerable<GameObject> hidden = null, UnlockableDef unlockableDef = null)
        {
            // Renderer infos and shown/hidden objects go into the skin's params.
            var gameObjectActivations = new List<SkinDefParams.GameObjectActivation>();

            // Shown objects are listed first, then hidden ones; a null sequence adds nothing, and
            // an object in both lists gets two entries.
            foreach (var go in shown ?? Enumerable.Empty<GameObject>())
                gameObjectActivations.Add(new SkinDefParams.GameObjectActivation { gameObject = go, shouldActivate = true });

            foreach (var go in hidden ?? Enumerable.Empty<GameObject>())
                gameObjectActivations.Add(new SkinDefParams.GameObjectActivation { gameObject = go, shouldActivate = false });

            var skinDefParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skinDefParams.name = nameToken + "_PARAMS";
            // rendererInfos must not be null; ToArray copies it, so later changes to the caller's
            // array do not reach the params.
            skinDefParams.rendererInfos = rendererInfos.ToArray();
            skinDefParams.gameObjectActivations = gameObjectActivations.ToArray();
            // The other replacement lists start empty rather than null.
            skinDefParams.meshReplacements = new SkinDefParams.MeshReplacement[0];
            skinDefParams.projectileGhostReplacements = new SkinDefParams.ProjectileGhostReplacement[0];
            skinDefParams.minionSkinReplacements = new SkinDefParams.MinionSkinReplacement[0];
            skinDefParams.lightReplacements = new CharacterModel.LightInfo[0];

            // SkinDef.Awake is skipped while the skin is created.
            On.RoR2.SkinDef.Awake += DoNothing;

            // The hook is attached just before CreateInstance and removed right after it, so only
            // SkinDefs created here skip Awake.
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.baseSkins = Array.Empty<SkinDef>();
            skin.icon = icon;
            skin.unlockableDef = unlockableDef;
            skin.rootObject = root;
            skin.skinDefParams = skinDefParams;

            // The SkinDef's own arrays are set empty; renderer infos and activations live only in
            // skinDefParams.
            skin.rendererInfos = new CharacterModel.RendererInfo[0];
            skin.gameObjectActivations = new SkinDef.GameObjectActivation[0];
            skin.meshReplacements = new SkinDef.MeshReplacement[0];
            skin.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0];
            skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[0];

            skin.nameToken = nameToken;
            skin.name = nameToken;

            On.RoR2.SkinDef.Awake -= DoNothing;

            return skin;
        }

        // Adds a minion skin replacement to the skin's params.
        internal static void AddMinionSkin(SkinDef skinDef, GameObject minionBodyPrefab, SkinDef minionSkin)
        {
            // Returns without change if the skin, its params, the prefab or the minion skin is
            // missing.
            SkinDefParams skinDefParams = skinDef ? skinDef.skinDefParams : null;
            if (!skinDefParams || !minionBodyPrefab || !minionSkin) return;

            // Existing replacements are copied, with a null list counting as empty, and the new
            // one is appended; duplicates are not checked.
            List<SkinDefParams.MinionSkinReplacement> replacements =
                new List<SkinDefParams.MinionSkinReplacement>(
                    skinDefParams.minionSkinReplacements ?? new SkinDefParams.MinionSkinReplacement[0])
                {
                    new SkinDefParams.MinionSkinReplacement { minionBodyPrefab = minionBodyPrefab, minionSkin = minionSkin }
                };
            skinDefParams.minionSkinReplacements = replacements.ToArray();
        }

        // Four colored triangles divided by two crossing diagonal lines.
        internal static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left)
        {
            Color line = new Color(0.12f, 0.12f, 0.14f);
            int size = 128;
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp };
            Color[] pixels = new Color[size * size];

            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // Offsets run from the pixel center to the image center (64 is size / 2), and
                    // y grows upward. E.g. pixel (100, 70): dx 36.5, dy 6.5, so neither the top
                    // nor the bottom test holds and dx > 0 picks right.
                    float dx = x + 0.5f - 64f, dy = y + 0.5f - 64f;
                    Color color = dy >= Mathf.Abs(dx) ? top
                        : -dy >= Mathf.Abs(dx) ? bottom
                        : dx > 0f ? right : left;
                    // Pixels within 2.5 of |dx| = |dy| take the line color, drawing both diagonals
                    // about 5 pixels wide.
                    if (Mathf.Abs(Mathf.Abs(dx) - Mathf.Abs(dy)) < 2.5f) color = line;
                    pixels[y * size + x] = color;
                }
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Takes the place of SkinDef.Awake without calling orig, so the hooked Awake does nothing.
        /// </summary>
        private static void DoNothing(On.RoR2.SkinDef.orig_Awake orig, RoR2.SkinDef self)
        {
        }
    }
}
