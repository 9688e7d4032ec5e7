/*
 * Rescales a light each frame by a random factor. `AddTo` puts one on every Light in a prefab,
 * including inactive ones, using the default range of 0.7 to 1.2.
 */
using System;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Randomly scales a light's intensity every frame between `min` and `max` of its starting value.
    public class LightFlicker : MonoBehaviour
    {
        public float min = 0.7f;

        public float max = 1.2f;

        private Light lightSource;
        private float intensity;

        private void Awake()
        {
            lightSource = GetComponent<Light>();
            intensity = lightSource ? lightSource.intensity : 0f;
        }

        private void Update()
        {
            if (lightSource)
            {
                // The factor is always applied to the intensity stored at Awake, so the flicker
                // never compounds from frame to frame.
                lightSource.intensity = intensity * UnityEngine.Random.Range(min, max);
            }
        }

        public static void AddTo(GameObject prefab)
        {
            if (!prefab)
            {
                return;
            }
            foreach (Light lightSource in prefab.GetComponentsInChildren<Light>(true))
            {
                lightSource.gameObject.AddComponent<LightFlicker>();
            }
        }
    }
}
