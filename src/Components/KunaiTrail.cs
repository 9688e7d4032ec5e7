/*
 * Keeps a short history of the kunai's base and tip positions on the model and turns it into a
 * ribbon mesh behind the blade. `Emit` and `Stop` find the component on a body's model and open or
 * close an emission window. `LateUpdate` takes samples while the window is open, drops those older
 * than the lifetime, and rebuilds the mesh through `Rebuild`, which smooths the samples with
 * Catmull-Rom curves. The ribbon lives on its own unparented object, so its world-space vertices
 * are used as they are. It is hidden whenever fewer than two samples remain.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MinatoMod.Survivors.Minato.Components
{
    // The ribbon trails from the thrown kunai's tip. It is built in world space as a smooth triangle
    // strip through the recent base and tip positions.
    public class KunaiTrail : MonoBehaviour
    {
        /// <summary>
        /// One snapshot of the ribbon edge: `bottom` is at the kunai base, `top` is past the tip,
        /// and `time` is the Time.time when it was taken.
        /// </summary>
        private struct Sample
        {
            public Vector3 bottom;
            public Vector3 top;
            public float time;
        }

        /// <summary>
        /// Samples older than this many seconds are dropped, and the same value scales the U age
        /// coordinate from 0 to 1.
        /// </summary>
        private const float lifetime = 0.14f;
        private const int maxSamples = 24;
        private const int subdivisions = 4;
        private const float minLength = 0.12f;

        private Transform kunaiBase;
        private Transform kunaiTip;
        /// <summary>
        /// The newest sample is at index 0 and the oldest at the end; both expiry and the cap trim
        /// from the end.
        /// </summary>
        private readonly List<Sample> samples = new List<Sample>();
        private readonly List<Vector3> vertices = new List<Vector3>();
        private readonly List<Vector2> uvs = new List<Vector2>();
        private readonly List<int> triangles = new List<int>();

        private GameObject ribbon;
        private Mesh mesh;
        private MeshRenderer meshRenderer;
        private float emitUntil;
        private bool golden;

        /// <summary>
        /// Each call resets the window to end `seconds` from now and replaces the golden flag. If
        /// the body's model has no trail, the call does nothing.
        /// </summary>
        public static void Emit(GameObject bodyObject, float seconds, bool golden = false)
        {
            KunaiTrail trail = Find(bodyObject);
            if (!trail)
            {
                return;
            }
            trail.emitUntil = Time.time + seconds;
            trail.golden = golden;
        }

        public static void Stop(GameObject bodyObject)
        {
            KunaiTrail trail = Find(bodyObject);
            if (trail)
            {
                trail.emitUntil = 0f;
            }
        }

        private static KunaiTrail Find(GameObject bodyObject)
        {
            RoR2.ModelLocator modelLocator = bodyObject ? bodyObject.GetComponent<RoR2.ModelLocator>() : null;
            return modelLocator && modelLocator.modelTransform
                ? modelLocator.modelTransform.GetComponent<KunaiTrail>()
                : null;
        }

        /// <summary>
        /// The component must sit on the model next to a ChildLocator that exposes KunaiBase and
        /// KunaiTip. Otherwise both stay null and no sample is ever taken.
        /// </summary>
        private void Awake()
        {
            ChildLocator childLocator = GetComponent<ChildLocator>();
            if (!childLocator)
            {
                return;
            }
            kunaiBase = childLocator.FindChild("KunaiBase");
            kunaiTip = childLocator.FindChild("KunaiTip");
        }

        private void LateUpdate()
        {
            // Sampling in LateUpdate reads the kunai bones after this frame's animation has posed
            // them.
            float now = Time.time;
            // Trimming runs even when not emitting, so after Stop the ribbon shrinks away over the
            // lifetime instead of vanishing at once.
            while (samples.Count > 0 && now - samples[samples.Count - 1].time > lifetime)
            {
                samples.RemoveAt(samples.Count - 1);
            }

            if (now < emitUntil && kunaiBase && kunaiTip)
            {
                Vector3 bottom = kunaiBase.position;
                // The top edge reaches 0.8 of the blade length past the tip: a base at 0 and a tip
                // at 0.3 put the top at 0.54.
                Vector3 top = kunaiTip.position + (kunaiTip.position - kunaiBase.position) * 0.8f;
                // Frames where the tip is within 0.12 units of the base add no sample.
                if ((kunaiTip.position - bottom).sqrMagnitude > minLength * minLength)
                {
                    samples.Insert(0, new Sample { bottom = bottom, top = top, time = now });
                    if (samples.Count > maxSamples)
                    {
                        samples.RemoveAt(samples.Count - 1);
                    }
                }
            }

            if (samples.Count < 2)
            {
                if (ribbon)
                {
                    ribbon.SetActive(false);
                }
                return;
            }

            Material material = golden && MinatoAssets.goldTrailMaterial
                ? MinatoAssets.goldTrailMaterial
                : MinatoAssets.kunaiTrailMaterial;
            // With neither material loaded, this returns before showing or rebuilding the ribbon.
            if (!material)
            {
                return;
            }
            if (!ribbon)
            {
                CreateRibbon();
            }
            ribbon.SetActive(true);
            meshRenderer.sharedMaterial = material;
            Rebuild(now);
        }

        private void CreateRibbon()
        {
            ribbon = new GameObject("MinatoKunaiTrail");
            mesh = new Mesh { name = "MinatoKunaiTrail" };
            mesh.MarkDynamic();
            ribbon.AddComponent<MeshFilter>().sharedMesh = mesh;
            meshRenderer = ribbon.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
        }

        private void Rebuild(float now)
        {
            vertices.Clear();
            uvs.Clear();
            triangles.Clear();

            // Each pair of neighbouring samples gives four interpolated edges, at t = 0, 0.25, 0.5
            // and 0.75. The neighbour indices are clamped so the first and last segments reuse
            // their own endpoints, and the final sample is added after the loop. Three samples
            // therefore give 9 edge pairs, 18 vertices and 8 quads.
            for (int i = 0; i < samples.Count - 1; i++)
            {
                Sample p0 = samples[Mathf.Max(i - 1, 0)];
                Sample p1 = samples[i];
                Sample p2 = samples[i + 1];
                Sample p3 = samples[Mathf.Min(i + 2, samples.Count - 1)];
                for (int s = 0; s < subdivisions; s++)
                {
                    float t = (float)s / subdivisions;
                    AddPair(
                        CatmullRom(p0.bottom, p1.bottom, p2.bottom, p3.bottom, t),
                        CatmullRom(p0.top, p1.top, p2.top, p3.top, t),
                        Mathf.Lerp(p1.time, p2.time, t),
                        now);
                }
            }
            Sample last = samples[samples.Count - 1];
            AddPair(last.bottom, last.top, last.time, now);

            // Vertices come in bottom/top pairs, so each step of two joins one edge to the next
            // with two triangles.
            for (int i = 0; i + 3 < vertices.Count; i += 2)
            {
                triangles.Add(i);
                triangles.Add(i + 1);
                triangles.Add(i + 2);
                triangles.Add(i + 1);
                triangles.Add(i + 3);
                triangles.Add(i + 2);
            }
            mesh.Clear();
            mesh.SetVertices(vertices);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(triangles, 0);
            mesh.RecalculateBounds();
        }

        private void AddPair(Vector3 bottom, Vector3 top, float time, float now)
        {
            // U runs from 0 at the newest edge to 1 at an edge a full lifetime old. V is 0 along
            // the bottom and 1 along the top.
            float t = Mathf.Clamp01((now - time) / lifetime);
            vertices.Add(bottom);
            vertices.Add(top);
            uvs.Add(new Vector2(t, 0f));
            uvs.Add(new Vector2(t, 1f));
        }

        /// <summary>
        /// This is uniform Catmull-Rom: at t = 0 it returns p1 exactly, so the curve passes through
        /// every sample.
        /// </summary>
        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f
                * ((2f * p1)
                    + (p2 - p0) * t
                    + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2
                    + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        private void OnDisable()
        {
            // Clearing here means that, when the model is enabled again, the ribbon does not
            // stretch across the gap from stale samples.
            samples.Clear();
            if (ribbon)
            {
                ribbon.SetActive(false);
            }
        }

        /// <summary>
        /// The ribbon object and its mesh are not children of this component, so they have to be
        /// destroyed explicitly along with it.
        /// </summary>
        private void OnDestroy()
        {
            if (ribbon)
            {
                Destroy(ribbon);
            }
            if (mesh)
            {
                Destroy(mesh);
            }
        }
    }
}
