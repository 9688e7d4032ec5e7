/*
 * Setup makes one pass over the parts table. It indexes the model's transforms by name and borrows
 * a physics material from the Commando prefab. Each bone it finds gets a body, a collider and,
 * where its parent's body already exists, a joint. The bones it handled then go to the model's
 * RagdollController, and the helpers below pick the collider direction and the joint axes.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace MinatoMod.Modules
{
    // Turns a character model into a death ragdoll by bone name: each listed bone gets a
    // rigidbody, a collider toward its end bone, and a character joint to its parent's body,
    // with a cone about the bone direction up to the swing limit and a twist about it.
    public static class Ragdoll
    {
        /// <summary>
        /// Shared prefix of every bone name in the table below.
        /// </summary>
        const string P = "2fou00t0 ";

        /// <summary>
        /// Order matters: each entry's parent sits above it, since joints only connect to bodies
        /// made earlier in the loop. The pelvis has no parent, so its zero limits are never used.
        /// </summary>
        static readonly Part[] parts =
        {
            new Part(P + "pelvis", null, P + "spine", .13f, 12, 0, 0),
            new Part(P + "spine1", P + "pelvis", P + "neck", .14f, 10, 25, 20),
            new Part(P + "head", P + "spine1", null, .11f, 4, 35, 30),
            new Part(P + "l upperarm", P + "spine1", P + "l forearm", .05f, 2.5f, 70, 30),
            new Part(P + "l forearm", P + "l upperarm", P + "l hand", .045f, 1.5f, 60, 15),
            new Part(P + "r upperarm", P + "spine1", P + "r forearm", .05f, 2.5f, 70, 30),
            new Part(P + "r forearm", P + "r upperarm", P + "r hand", .045f, 1.5f, 60, 15),
            new Part(P + "l thigh", P + "pelvis", P + "l calf", .075f, 6, 50, 20),
            new Part(P + "l calf", P + "l thigh", P + "l foot", .06f, 3.5f, 60, 10),
            new Part(P + "r thigh", P + "pelvis", P + "r calf", .075f, 6, 50, 20),
            new Part(P + "r calf", P + "r thigh", P + "r foot", .06f, 3.5f, 60, 10)
        };

        struct Part
        {
            public Part(string bone, string parent, string end, float radius, float mass, float swing, float twist)
                => (this.bone, this.parent, this.end, this.radius, this.mass, this.swing, this.twist)
                 = (bone, parent, end, radius, mass, swing, twist);

            public string bone;
            public string parent;   // null for the root, which gets no joint
            public string end;      // collider spans to this bone; null: a sphere off the bone
            public float radius;    // collider radius in world meters
            public float mass;

            // Joint limits in degrees: swing is the cone about the bone direction, twist the
            // rotation about it.
            public float swing, twist;
        }

        public static void Setup(GameObject model)
        {
            Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
            // Each name maps to the first transform found, inactive ones included; a later
            // duplicate name is ignored.
            foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
                if (!bones.ContainsKey(t.name)) bones[t.name] = t;

            // Borrow the Commando's ragdoll physics material.
            PhysicMaterial material = null;
            GameObject commando = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            RagdollController sample = commando ? commando.GetComponentInChildren<RagdollController>() : null;
            // If the prefab, its controller or the collider on its bones[1] is missing, the
            // material stays null and the colliders keep Unity's default.
            if (sample && sample.bones != null && sample.bones.Length > 1 && sample.bones[1])
            {
                Collider sampleCollider = sample.bones[1].GetComponent<Collider>();
                if (sampleCollider) material = sampleCollider.sharedMaterial;
            }

            List<Transform> rigidified = new List<Transform>();
            Dictionary<string, Rigidbody> bodies = new Dictionary<string, Rigidbody>();

            foreach (Part part in parts)
            {
                // A missing bone is logged and skipped; a part naming it as parent still gets a
                // body but no joint.
                if (!bones.TryGetValue(part.bone, out Transform bone))
                {
                    Log.Error("no " + part.bone + " bone on " + model.name + ": the ragdoll will be missing it");
                    continue;
                }

                bone.gameObject.layer = LayerIndex.ragdoll.intVal;
                Rigidbody body = bone.gameObject.AddComponent<Rigidbody>();
                body.mass = part.mass;
                // Bodies start kinematic and colliders start disabled, so the bones keep following
                // the animation and collide with nothing until the ragdoll is switched on.
                body.isKinematic = true;
                bodies[part.bone] = body;

                // The radius is given in world meters; convert it to bone-local space.
                float localRadius = part.radius / Mathf.Max(1e-4f, bone.lossyScale.x);

                // localRadius divides by the x scale only, floored at 1e-4 so a zero scale cannot
                // divide by zero; e.g. radius .05 with lossyScale.x 0.01 gives 5 local units.
                Collider collider;
                Vector3 jointAxis;   // the swing cone's axis, in this bone's space
                if (part.end != null && bones.TryGetValue(part.end, out Transform end))
                {
                    // The end bone's position in this bone's space sets the capsule's direction
                    // and length; e.g. local (0.02, 0.3, -0.01): y dominates, so axis 1, jointAxis
                    // +up, center (0.01, 0.15, -0.005).
                    Vector3 local = bone.InverseTransformPoint(end.position);
                    int axis = DominantAxis(local);
                    jointAxis = AxisVector(axis) * Mathf.Sign(local[axis]);

                    CapsuleCollider capsule = bone.gameObject.AddComponent<CapsuleCollider>();
                    capsule.direction = axis;
                    capsule.center = local * 0.5f;
                    capsule.radius = localRadius;
                    // One radius is added at each end so the rounded caps reach past both bones;
                    // with scale 1, radius .05 and the 0.3 above, the height is 0.4.
                    capsule.height = Mathf.Abs(local[axis]) + 2f * localRadius;
                    collider = capsule;
                }
                else
                {
                    SphereCollider sphere = bone.gameObject.AddComponent<SphereCollider>();
                    // With no end bone, the center sits one radius above the bone in world up at
                    // the current pose, stored in bone space, and the joint axis is world up in
                    // that space.
                    sphere.center = bone.InverseTransformPoint(bone.position + Vector3.up * part.radius);
                    sphere.radius = localRadius;
                    jointAxis = bone.InverseTransformDirection(Vector3.up).normalized;
                    collider = sphere;
                }
                collider.sharedMaterial = material;

                collider.enabled = false;

                // Only when the parent's body already exists; the root and any part whose parent
                // is missing stay unjointed.
                if (part.parent != null && bodies.TryGetValue(part.parent, out Rigidbody parent))
                {
                    CharacterJoint joint = bone.gameObject.AddComponent<CharacterJoint>();
                    joint.connectedBody = parent;
                    joint.axis = jointAxis;
                    joint.swingAxis = Perpendicular(jointAxis);
                    // Twist is symmetric about zero and both swing limits are equal, giving a
                    // round cone; e.g. an upper arm gets ±30° twist and a 70° swing.
                    joint.lowTwistLimit = new SoftJointLimit { limit = -part.twist };
                    joint.highTwistLimit = new SoftJointLimit { limit = part.twist };
                    joint.swing1Limit = new SoftJointLimit { limit = part.swing };
                    joint.swing2Limit = new SoftJointLimit { limit = part.swing };

                    // Projection snaps bodies back when a joint drifts too far apart.
                    joint.enableProjection = true;
                }

                rigidified.Add(bone);
            }

            // An existing controller is reused, but its bones list is replaced outright.
            RagdollController controller = model.GetComponent<RagdollController>();
            if (!controller) controller = model.AddComponent<RagdollController>();
            controller.bones = rigidified.ToArray();

            // The aim animator is disabled when the ragdoll takes over.
            AimAnimator animator = model.GetComponent<AimAnimator>();
            // An empty array, not null, when there is no AimAnimator.
            controller.componentsToDisableOnRagdoll = animator ? new MonoBehaviour[] { animator } : new MonoBehaviour[0];
        }

        static int DominantAxis(Vector3 vector)
        {
            // Ties go to the earlier axis: (1, 1, 0) gives 0 and (0, 2, 2) gives 1. The indices 0,
            // 1, 2 match CapsuleCollider.direction's X, Y, Z.
            float x = Mathf.Abs(vector.x), y = Mathf.Abs(vector.y), z = Mathf.Abs(vector.z);
            if (x >= y && x >= z) return 0;
            if (y >= z) return 1;
            return 2;
        }

        static Vector3 AxisVector(int index)
        {
            switch (index)
            {
                case 0: return Vector3.right;
                case 1: return Vector3.up;
                default: return Vector3.forward;
            }
        }

        static Vector3 Perpendicular(Vector3 axis)
        {
            // Up is the reference unless the axis lies within about 26° of up or down (|dot| ≥
            // 0.9), where the cross product would be near zero; then right is used. E.g. axis up
            // gives Cross(up, right) = (0, 0, -1).
            Vector3 reference = Mathf.Abs(Vector3.Dot(axis, Vector3.up)) < 0.9f ? Vector3.up : Vector3.right;
            return Vector3.Cross(axis, reference).normalized;
        }
    }
}
