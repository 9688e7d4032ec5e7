/*
 * Fades each light it is attached to, linearly from its intensity at Awake down to zero over
 * `duration`, and starts again on every enable. `AddTo` puts one on every Light in a prefab,
 * including inactive children.
 */
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Dies down over `duration`.
    public class LightFade : MonoBehaviour
    {
        public float duration = 0.3f;
        private Light lightSource;
        private float intensity;
        private float age;

        private void Awake()
        {
            lightSource = GetComponent<Light>();
            intensity = lightSource ? lightSource.intensity : 0f;
        }

        // Effects and their lights are pooled, so the ramp and the age have to begin again on every use.
        private void OnEnable()
        {
            age = 0f;
            if (lightSource)
            {
                lightSource.intensity = intensity;
            }
        }

        private void Update()
        {
            age += Time.deltaTime;
            if (lightSource)
            {
                // The clamp keeps the light at zero once age passes duration; with 0.3 s, the
                // light is at half intensity at 0.15 s.
                lightSource.intensity = intensity * Mathf.Clamp01(1f - age / duration);
            }
        }

        public static void AddTo(GameObject prefab, float duration)
        {
            if (!prefab)
            {
                return;
            }
            foreach (Light lightSource in prefab.GetComponentsInChildren<Light>(true))
            {
                lightSource.gameObject.AddComponent<LightFade>().duration = duration;
            }
        }
    }
}
