using System;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoSkins
    {
        public static string[] all;
        public static Func<CharacterBody, string[]> Worn;

        public static void Init(CharacterModel prefabCharacterModel, GameObject displayPrefab, Sprite defaultSkinIcon) { throw null; }
    }
}
