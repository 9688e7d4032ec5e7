/*
 * Visual-only kunai that flies from a start point to an end point along a parabolic arc over a set
 * flight time. It turns to face its direction of travel and spawns a hit effect once when it
 * lands.
 */
using MinatoMod.Modules;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Bonds
{
    public class PlantedKunai : MonoBehaviour
    {
        private const float arcHeight = 0.6f;

        private Vector3 from;
        private Vector3 to;
        private float flight;
        private float age;
        private bool landed;

        public static GameObject Throw(Vector3 from, Vector3 to, float flight)
        {
            if (!MinatoAssets.kunaiVisualPrefab)
            {
                return null;
            }

            // When from equals to, it faces forward, so LookRotation never gets a zero vector.
            GameObject visual = Object.Instantiate(MinatoAssets.kunaiVisualPrefab, from, Quaternion.LookRotation(to - from == Vector3.zero ? Vector3.forward : to - from));
            PlantedKunai kunai = visual.AddComponent<PlantedKunai>();
            kunai.from = from;
            kunai.to = to;
            // Flight time has a floor of 0.05 seconds, so the age / flight division never divides
            // by zero.
            kunai.flight = Mathf.Max(0.05f, flight);
            return visual;
        }

        private Vector3 At(float t)
        {
            // The lift 4·h·t·(1−t) is zero at both ends and peaks at t = 0.5, where 4·0.6·0.25 =
            // 0.6, the full arcHeight.
            return Vector3.Lerp(from, to, t) + Vector3.up * (4f * arcHeight * t * (1f - t));
        }

        private void Update()
        {
            if (landed)
            {
                return;
            }
            age += Time.deltaTime;
            float t = Mathf.Clamp01(age / flight);
            Vector3 point = At(t);
            // Aims along the path a small step ahead. The rotation is skipped when that step is
            // nearly zero, as it is at the end of the flight.
            Vector3 ahead = At(Mathf.Min(1f, t + 0.05f)) - point;
            if (ahead.sqrMagnitude > 0.000001f)
            {
                transform.rotation = Quaternion.LookRotation(ahead);
            }
            transform.position = point;
            if (t >= 1f)
            {
                landed = true;
                if (MinatoAssets.kunaiHitEffect)
                {
                    // Spawned at the end point with the transmit flag false, and only once,
                    // because landed stops further updates.
                    EffectManager.SpawnEffect(MinatoAssets.kunaiHitEffect, new EffectData { origin = to, scale = 1f }, false);
                }
            }
        }
    }
}
