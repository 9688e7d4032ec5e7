using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Eases an object up from a fraction of its scale.
    public class ScaleIn : MonoBehaviour
    {
        public float duration = 0.2f;
        public float startScale = 0.35f;
        private Vector3 fullScale;
        private float age;

        private void Awake()
        {
            // The authored scale is read once in Awake. OnEnable and Apply rewrite localScale, so
            // it must not be read again later.
            fullScale = transform.localScale;
        }

        // Effects are pooled, so the ramp and the age have to begin again on every use.
        private void OnEnable()
        {
            age = 0f;
            Apply();
        }
        private void Update()
        {
            if (age >= duration)
            {
                return;
            }
            age += Time.deltaTime;
            Apply();
        }

        private void Apply()
        {
            float t = Mathf.Clamp01(age / duration);
            // Ease-out quadratic: at t = 0.5 the scale is lerp(0.35, 1, 0.75), about 0.84 of full.
            transform.localScale = fullScale * Mathf.Lerp(startScale, 1f, 1f - (1f - t) * (1f - t));
        }
    }
}
