/*
 * Draws a short-lived, camera-facing line between two points, fades it out and then destroys its
 * own object. `Create` builds a two-point LineRenderer, and `Update` drives `Apply` to narrow the
 * line and lower its alpha over time.
 */
using UnityEngine;
namespace MinatoMod.Survivors.Minato.Components
{
    public class FlashStreak : MonoBehaviour
    {
        private Color color;
        private float width;
        private float lifetime;
        private float age;
        private LineRenderer line;

        public static void Create(Vector3 from, Vector3 to, float width, float lifetime, bool golden = false)
        {
            Material material = MinatoAssets.streakMaterial;
            // The check compares squared lengths, so any segment shorter than 0.2 units is
            // dropped.
            if (!material || (to - from).sqrMagnitude < 0.2f * 0.2f)
            {
                return; // No material, or so short a straight line would render as a dot.
            }
            FlashStreak streak = new GameObject("MinatoFlashStreak").AddComponent<FlashStreak>();
            streak.width = width;
            streak.lifetime = lifetime;
            streak.color = golden
                ? new Color(1.0f, 0.72f, 0.2f, 1.0f)
                : new Color(1.0f, 0.93f, 0.55f, 1.0f); // Bright yellow-white.
            LineRenderer line = streak.gameObject.AddComponent<LineRenderer>();
            line.useWorldSpace = true;
            line.positionCount = 2;
            line.SetPosition(0, from);
            line.SetPosition(1, to);
            line.sharedMaterial = material;
            // The width is greatest in the middle, and both ends are a quarter as wide.
            line.widthCurve = new AnimationCurve(new Keyframe(0f, 0.25f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0.25f));
            line.textureMode = LineTextureMode.Stretch;
            line.alignment = LineAlignment.View; // Camera-facing, so it reads from any angle.
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
            streak.line = line;
            streak.Apply(1f);
        }

        private void Apply(float alpha)
        {
            // Width shrinks only to 40% when alpha reaches zero, so the streak thins as it fades
            // but never narrows away entirely.
            line.widthMultiplier = width * (0.4f + 0.6f * alpha);
            line.startColor = new Color(color.r, color.g, color.b, alpha);
            line.endColor = new Color(color.r, color.g, color.b, alpha);
        }

        private void Update()
        {
            age += Time.deltaTime;
            // Alpha is the square of the remaining fraction: halfway through, t is 0.5, alpha is
            // 0.25 and width is 0.55 of the base.
            float t = 1f - age / lifetime;
            if (t <= 0f)
            {
                Destroy(gameObject);
                return;
            }
            Apply(t * t);
        }
    }
}
