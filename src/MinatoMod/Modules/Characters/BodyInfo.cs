/*
 * Build settings that CharacterBase copies onto the body prefab; the defaults give 100 health, 1
 * regen, no armor, 12 damage, speed 7 and one jump.
 */
using UnityEngine;

namespace MinatoMod.Modules.Characters
{
    // What the body prefab is built with.
    public class BodyInfo
    {
        public string bodyName = "";
        public string bodyNameToken = "";
        public string subtitleNameToken = "";

        public Texture characterPortrait = null;
        public Color bodyColor = Color.white;
        /// <summary>
        /// Passed on to the SurvivorDef's desired sort position.
        /// </summary>
        public int sortPosition = 100;

        public GameObject crosshair = null;
        public GameObject podPrefab = null;

        public float maxHealth = 100f;
        public float healthRegen = 1f;
        public float armor = 0f;
        public float damage = 12f;
        public float moveSpeed = 7f;
        public int jumpCount = 1;
    }
}
