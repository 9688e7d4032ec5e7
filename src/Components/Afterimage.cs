/*
 * Builds a still ghost of a body's model and fades it out. It bakes each visible skinned mesh into
 * a new mesh and places copies under a fresh object, which removes itself when its lifetime ends.
 * `Spawn` takes the model's current pose, while `SpawnAt` lets the caller choose where the copy
 * stands. All copies share the ghost material and one property block holding rim, fill and
 * intensity, and `Update` lowers the intensity each frame. The baked meshes are made at runtime,
 * so `OnDestroy` releases them.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MinatoMod.Survivors.Minato.Components
{
    // A frozen, rim-lit, time-fading copy of the body's current pose, pinned in the world.
    public class Afterimage : MonoBehaviour
    {
        private readonly List<MeshRenderer> renderers = new List<MeshRenderer>();
        private readonly List<Mesh> meshes = new List<Mesh>();
        private MaterialPropertyBlock block;
        private Color rim;
        private Color fill;
        private float lifetime;
        private float age;
        private static readonly int intensityId = Shader.PropertyToID("_Intensity");
        private static readonly int rimId = Shader.PropertyToID("_RimColor");
        private static readonly int fillId = Shader.PropertyToID("_FillColor");

        public static void Spawn(GameObject bodyObject, Color rim, Color fill, float lifetime)
        {
            RoR2.ModelLocator modelLocator = bodyObject ? bodyObject.GetComponent<RoR2.ModelLocator>() : null;
            Transform model = modelLocator ? modelLocator.modelTransform : null;
            if (model)
            {
                SpawnAt(bodyObject, model.position, model.rotation, rim, fill, lifetime);
            }
        }

        // The afterimage holds wherever it was spawned, so a caller places it relative to the pose it
        // means it to hold rather than reading the live one off the model.
        public static void SpawnAt(GameObject bodyObject, Vector3 position, Quaternion rotation,
            Color rim, Color fill, float lifetime)
        {
            RoR2.ModelLocator modelLocator = bodyObject ? bodyObject.GetComponent<RoR2.ModelLocator>() : null;
            Transform model = modelLocator ? modelLocator.modelTransform : null;
            // Without a located model or a loaded ghost material, no object is created at all.
            if (!model || !MinatoAssets.ghostMaterial)
            {
                return;
            }

            Afterimage afterimage = new GameObject("MinatoAfterimage").AddComponent<Afterimage>();
            afterimage.rim = rim;
            afterimage.fill = fill;
            afterimage.lifetime = lifetime;
            afterimage.block = new MaterialPropertyBlock();

            // Remap the baked geometry from the model's current world pose to `position`.
            Matrix4x4 placement = Matrix4x4.TRS(position, rotation, Vector3.one) * Matrix4x4.TRS(model.position, model.rotation, Vector3.one).inverse;
            foreach (SkinnedMeshRenderer skinned in model.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                // Disabled or inactive renderers, and any whose name contains "Eyes", are left out
                // of the ghost.
                if (!skinned.enabled || !skinned.gameObject.activeInHierarchy || skinned.name.Contains("Eyes"))
                {
                    continue;
                }
                Mesh mesh = new Mesh { name = "MinatoAfterimage" };
                skinned.BakeMesh(mesh); // The pose right now, in the renderer's local space.

                GameObject copy = new GameObject(skinned.name);
                copy.transform.SetParent(afterimage.transform, false);
                // Inverting the live model pose and then applying the target pose moves every
                // renderer by the same rigid offset. When position and rotation equal the model's
                // own, the matrix is identity and each copy lands exactly on its live renderer.
                copy.transform.SetPositionAndRotation(
                    placement.MultiplyPoint3x4(skinned.transform.position),
                    placement.rotation * skinned.transform.rotation);
                copy.AddComponent<MeshFilter>().sharedMesh = mesh;
                MeshRenderer renderer = copy.AddComponent<MeshRenderer>();
                renderer.sharedMaterial = MinatoAssets.ghostMaterial;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;
                afterimage.renderers.Add(renderer);
                afterimage.meshes.Add(mesh);
            }
            // Full intensity is set at once so the ghost shows correctly before its first Update.
            afterimage.Apply(1f);
        }

        private void Apply(float intensity)
        {
            // All three properties are written on every call, though only intensity changes, and
            // the same block is pushed to every copy.
            block.SetFloat(intensityId, intensity);
            block.SetColor(rimId, rim);
            block.SetColor(fillId, fill);
            foreach (MeshRenderer renderer in renderers)
            {
                renderer.SetPropertyBlock(block);
            }
        }

        private void Update()
        {
            age += Time.deltaTime;
            // Intensity falls as (1 - t)^1.5, so at half the lifetime it is about 0.35. The object
            // is destroyed once age reaches the lifetime.
            float t = age / lifetime;
            if (t >= 1f)
            {
                Destroy(gameObject);
                return;
            }
            Apply(Mathf.Pow(1f - t, 1.5f));
        }

        private void OnDestroy()
        {
            // Meshes made with new Mesh are not freed along with the GameObject, so each baked one
            // is destroyed here.
            foreach (Mesh mesh in meshes)
            {
                if (mesh)
                {
                    Destroy(mesh);
                }
            }
        }
    }
}
