using MinatoMod.Modules;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    /// <summary>
    /// A visual kunai that flies along a low arc and stays where it lands.
    /// </summary>
    public class PlantedKunai : MonoBehaviour
    {
        private const float arcHeight = 0.6f;

        private Vector3 from;
        private Vector3 to;
        private float flight;
        private float age;
        private bool landed;

        /// <summary>Throws a kunai from one point to another over the given flight time.</summary>
        public static GameObject Throw(Vector3 from, Vector3 to, float flight)
        {
            if (!MinatoAssets.kunaiVisualPrefab) return null;
            var k = Instantiate(MinatoAssets.kunaiVisualPrefab, from,
                Quaternion.LookRotation(to - from == Vector3.zero ? Vector3.forward : to - from));
            var flown = k.AddComponent<PlantedKunai>();
            flown.from = from;
            flown.to = to;
            // Flight of at least 0.05 avoids dividing by zero and makes very short throws still
            // take a few frames.
            flown.flight = Mathf.Max(0.05f, flight);
            return k;
        }

        /// <summary>
        /// Parabolic lift peaking at arcHeight in the middle: 4·t·(1−t) is 1 at t = 0.5, so the
        /// peak is 0.6 above the straight line.
        /// </summary>
        private Vector3 At(float t) { return Vector3.Lerp(from, to, t) + Vector3.up * (arcHeight * 4f * t * (1f - t)); }

        private void Update()
        {
            if (landed) return;
            age += Time.deltaTime;
            float t = Mathf.Clamp01(age / flight);
            Vector3 p = At(t), ahead = At(Mathf.Min(1f, t + 0.05f));
            // Points along the path by sampling a little ahead; at the end the two samples match,
            // so the last rotation is kept.
            if ((ahead - p).sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(ahead - p);
            transform.position = p;
            if (t < 1f) return;
            landed = true;
            if (MinatoAssets.kunaiHitEffect)
                EffectManager.SpawnEffect(MinatoAssets.kunaiHitEffect, new EffectData { origin = to, scale = 1f }, false);
        }
    }
}
