using RoR2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // Minato's cloak sways as he moves.
    //
    // The game ships a DynamicBone engine, so it is looked up by name through reflection rather than referenced: if it is
    // ever missing, this logs a warning and does nothing.
    //
    // Each cloak panel is a chain rooted at its first bone, and the legs carry capsule colliders the panels collide with,
    // so the cloth falls around the legs instead of passing through them.
    public static class CloakPhysics
    {
        /// <summary>
        /// Every bone name in the rig shares this prefix; it is matched exactly, so a changed
        /// prefix leaves every lookup empty and nothing is added.
        /// </summary>
        const string P = "2fou00t0 ";

        /// <summary>
        /// Only the first bone of each panel is listed, since a DynamicBone on a root moves the
        /// whole chain beneath it.
        /// </summary>
        static readonly string[] flaps =
        {
            P + "l frontcape bone1", P + "r frontcape bone1",
            P + "l sidecape bone1", P + "r sidecape bone1",
            P + "l backcape bone1", P + "r backcape bone1"
        };

        // each leg bone, paired with the bone its segment ends at, and the capsule's radius. The collider sits on the first
        // bone and spans to the second.
        static readonly (string root, string end, float radius)[] legs =
        {
            (P + "l thigh", P + "l calf", 0.09f), (P + "r thigh", P + "r calf", 0.09f),
            (P + "l calf", P + "l foot", 0.09f), (P + "r calf", P + "r foot", 0.09f),
            (P + "l foot", P + "l toe0", 0.07f), (P + "r foot", P + "r toe0", 0.07f)
        };

        public static void Setup(GameObject model)
        {
            if (!model)
            {
                return;
            }

            // The collider type is looked up separately: without it the cloak still sways, only
            // without legs to fall around.
            Type cloth = Type.GetType("DynamicBone, Assembly-CSharp");
            Type capsule = Type.GetType("DynamicBoneCollider, Assembly-CSharp");
            if (cloth == null)
            {
                Log.Warning("the game's DynamicBone wasn't found: Minato's cloak won't sway");
                return;
            }

            Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
            // Inactive children are included so hidden bones are still found; on a duplicate name
            // the first transform found is kept.
            foreach (Transform transform in model.GetComponentsInChildren<Transform>(true))
            {
                if (!bones.ContainsKey(transform.name))
                {
                    bones[transform.name] = transform;
                }
            }

            List<Component> bodyColliders = new List<Component>();
            if (capsule != null)
            {
                foreach ((string root, string end, float radius) leg in legs)
                {
                    if (!bones.TryGetValue(leg.root, out Transform root) || !bones.TryGetValue(leg.end, out Transform end))
                    {
                        continue;
                    }

                    // The end bone in the root's local space, so the capsule is sized and centred
                    // in the frame it is attached to.
                    Vector3 along = root.InverseTransformPoint(end.position);
                    int axis = DominantAxis(along);

                    Component collider = root.gameObject.AddComponent(capsule);
                    // Centred halfway along the segment: for an end at (0, 0.4, 0) the centre is
                    // (0, 0.2, 0).
                    Set(collider, "m_Center", along * 0.5f);
                    Set(collider, "m_Radius", leg.radius);
                    // The height includes both rounded caps: a 0.4 segment with radius 0.09 gives
                    // 0.4 + 0.18 = 0.58.
                    Set(collider, "m_Height", Mathf.Abs(along[axis]) + 2f * leg.radius);
                    // The enum is set from its integer, so 0, 1 and 2 must stay x, y and z in the
                    // engine's own enum.
                    SetEnum(collider, "m_Direction", axis);
                    bodyColliders.Add(collider);
                }
            }

            int flap = 0;
            foreach (string name in flaps)
            {
                if (!bones.TryGetValue(name, out Transform root))
                {
                    continue;
                }

                // A panel whose root bone is missing is skipped, so the logged count can fall
                // below six.
                Component panel = root.gameObject.AddComponent(cloth);
                Set(panel, "m_Root", root);
                Set(panel, "m_UpdateRate", 60f);
                Set(panel, "m_Damping", 0.2f);
                Set(panel, "m_Elasticity", 0.08f);
                Set(panel, "m_Stiffness", 0.3f);
                Set(panel, "m_Inert", 0.3f);
                Set(panel, "m_Radius", 0.05f);
                Set(panel, "m_EndLength", 1f);
                // Set per panel after creation; Set silently ignores any field whose type doesn't
                // match the value given.
                Set(panel, "m_Gravity", new Vector3(0f, -0.002f, 0f));
                AddColliders(panel, bodyColliders);
                flap++;
            }

            Log.Info($"Minato's cloak: {flap} flaps swaying, {bodyColliders.Count} leg colliders");
        }

        // The collider list is filled through IList, created as the field's own declared type when it is still empty.
        static void AddColliders(Component panel, List<Component> colliders)
        {
            FieldInfo field = panel.GetType().GetField("m_Colliders", BindingFlags.Public | BindingFlags.Instance);
            // With no leg colliders the panel's own list is left untouched.
            if (field == null || colliders.Count == 0)
            {
                return;
            }

            IList collection = field.GetValue(panel) as IList;
            if (collection == null)
            {
                // Created only if the field held null; a list already there is added to, not
                // replaced.
                collection = Activator.CreateInstance(field.FieldType) as IList;
                field.SetValue(panel, collection);
            }

            if (collection == null)
            {
                return;
            }

            foreach (Component collider in colliders)
            {
                collection.Add(collider);
            }
        }

        static void Set(Component component, string name, object value)
        {
            FieldInfo field = component.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            // A mismatched type is skipped rather than thrown on, so a renamed or retyped field
            // just keeps its default.
            if (field != null && field.FieldType.IsInstanceOfType(value))
            {
                field.SetValue(component, value);
            }
        }

        static void SetEnum(Component component, string name, int value)
        {
            FieldInfo field = component.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null && field.FieldType.IsEnum)
            {
                field.SetValue(component, Enum.ToObject(field.FieldType, value));
            }
        }

        // which way a capsule is drawn, read off the axis it lies along rather than assumed to be y.
        static int DominantAxis(Vector3 vector)
        {
            float x = Mathf.Abs(vector.x), y = Mathf.Abs(vector.y), z = Mathf.Abs(vector.z);
            // Ties go to the earlier axis: (1, 1, 0) reads as x.
            if (x >= y && x >= z)
            {
                return 0;
            }

            return y >= z ? 1 : 2;
        }
    }
}
