// Stand-in for Unity's physics queries: a flat ground at y = 0 on the world layer plus sphere, capsule and box colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public static partial class Physics
{
    static BoxCollider ground;
    // Touching counts as outside, so a ray from a point on the ground still finds it.
    internal const float Skin = 1e-3f;
    // RoR2's gravity.
    public static Vector3 gravity { get; set; } = new Vector3(0f, -30f, 0f);

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q) => Raycast(origin, direction, out _, maxDistance, layerMask, q);
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) => SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, q);
    public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction q) => Linecast(start, end, out _, layerMask, q);
    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask, QueryTriggerInteraction q) => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, q);

    // The nearest collider the swept sphere enters; colliders it starts inside are not hit.
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        direction = direction.normalized;
        foreach (Collider c in Live(layerMask, q))
        {
            if (c.Dist(origin, out _) > radius - Skin && c.Cast(origin, direction, radius, out float t, out Vector3 n) && t <= hitInfo.distance)
            {
                hitInfo = new RaycastHit { point = origin + direction * t - n * radius, normal = n, distance = t, collider = c };
            }
        }
        return hitInfo.collider is object;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q) => Touching(position, position, radius, layerMask, q).ToArray();
    public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask, QueryTriggerInteraction q) => Touching(start, end, radius, layerMask, q).Any();
    public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask, QueryTriggerInteraction q)
    {
        int n = 0;
        foreach (Collider c in Touching(point0, point1, radius, layerMask, q).Take(results.Length)) results[n++] = c;
        return n;
    }
    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction q)
    {
        // Overlap is judged only at sample points: the collider's points are tested against the
        // box, and the box's center and corners against the collider. A shape that crosses the box
        // between those points is not reported, while Unity tests the shapes exactly.
        return Live(layerMask, q).Where(c => c.Points(out float r).Any(p => Box(p, center, orientation, halfExtents, out _) <= r)
            || Corners(center, orientation, halfExtents).Any(p => c.Dist(p, out _) <= 0f)).ToArray();
    }

    // The deepest point of A's core inside B, and B's outward normal there.
    public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
    {
        direction = Vector3.zero;
        distance = 0f;
        // A BoxCollider as A gives only its center and r = 0. Such a box counts as penetrating
        // only when its center lies inside B, and the depth is measured from that point, while
        // Unity uses the whole box.
        colliderA.Shape(positionA, rotationA, out Vector3 a, out Vector3 b, out float r);
        foreach (Vector3 p in Along(a, b, r))
        {
            float depth = r - colliderB.Dist(p, positionB, rotationB, out Vector3 n);
            if (depth > distance)
            {
                distance = depth;
                direction = n;
            }
        }
        return distance > 0f;
    }

    static List<Collider> Live(int mask, QueryTriggerInteraction q)
    {
        if (!ground)
        {
            // The first query creates a ground box that Unity never makes. It is 1000 units tall
            // with its center at y = -500, so its top face lies at y = 0. It is marked to survive
            // scene clearing.
            GameObject g = new GameObject("Ground") { layer = RoR2.LayerIndex.world.intVal, keep = true };
            ground = g.AddComponent<BoxCollider>();
            ground.center = new Vector3(0f, -500f, 0f);
            ground.size = new Vector3(1e6f, 1000f, 1e6f);
        }
        Collider.all.RemoveAll(c => c.destroyed);
        return Collider.all.Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0 && c.gameObject.activeInHierarchy
            && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)).ToList();
    }

    static IEnumerable<Collider> Touching(Vector3 a, Vector3 b, float r, int mask, QueryTriggerInteraction q)
    {
        return Live(mask, q).Where(c => Along(a, b, r).Any(p => c.Dist(p, out _) <= r));
    }

    // Points along a segment, close enough that spheres of radius r around them cover its capsule.
    internal static IEnumerable<Vector3> Along(Vector3 a, Vector3 b, float r)
    {
        int n = Mathf.CeilToInt((b - a).magnitude / Mathf.Max(r * 0.5f, 0.02f));
        for (int i = 0; i <= n; i++) yield return n == 0 ? a : Vector3.Lerp(a, b, (float)i / n);
    }

    internal static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
    {
        Vector3 ab = b - a;
        float s = ab.sqrMagnitude;
        return s < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / s);
    }

    // Signed distance from p to a box (negative inside) and the outward normal.
    internal static float Box(Vector3 p, Vector3 center, Quaternion rotation, Vector3 half, out Vector3 normal)
    {
        Vector3 q = Quaternion.Inverse(rotation) * (p - center), n = Vector3.zero;
        Vector3 d = new Vector3(Math.Abs(q.x) - half.x, Math.Abs(q.y) - half.y, Math.Abs(q.z) - half.z);
        float inside = Mathf.Max(d.x, Mathf.Max(d.y, d.z));
        if (inside < 0f)
        {
            int i = d.x == inside ? 0 : d.y == inside ? 1 : 2;
            n[i] = Mathf.Sign(q[i]);
            normal = rotation * n;
            return inside;
        }
        Vector3 v = new Vector3(Mathf.Max(d.x, 0f) * Mathf.Sign(q.x), Mathf.Max(d.y, 0f) * Mathf.Sign(q.y), Mathf.Max(d.z, 0f) * Mathf.Sign(q.z));
        normal = rotation * v.normalized;
        return v.magnitude;
    }

    internal static IEnumerable<Vector3> Corners(Vector3 center, Quaternion rotation, Vector3 half)
    {
        yield return center;
        for (int i = 0; i < 8; i++)
        {
            yield return center + rotation * Vector3.Scale(half, new Vector3((i & 1) * 2 - 1, (i >> 1 & 1) * 2 - 1, (i >> 2 & 1) * 2 - 1));
        }
    }
}

public enum QueryTriggerInteraction : int { Ignore = 1, Collide = 2 }

public partial struct RaycastHit
{
    public Collider collider { get; set; }
    public Vector3 normal { get; set; }
    public Vector3 point { get; set; }
    public float distance { get; set; }
}

public partial class Collider : Component
{
    internal static readonly List<Collider> all = new List<Collider>();
    public Collider() { all.Add(this); }
    public bool enabled { get; set; } = true;
    public bool isTrigger { get; set; }
    public PhysicMaterial sharedMaterial { get; set; }

    // Sphere and capsule: a core segment (a point for a sphere) and a radius, at a given pose.
    internal virtual void Shape(Vector3 pos, Quaternion rot, out Vector3 a, out Vector3 b, out float r)
    {
        a = b = pos;
        r = 0f;
    }
    internal float Dist(Vector3 p, out Vector3 normal) => Dist(p, transform.position, transform.rotation, out normal);
    internal virtual float Dist(Vector3 p, Vector3 pos, Quaternion rot, out Vector3 normal)
    {
        Shape(pos, rot, out Vector3 a, out Vector3 b, out float r);
        Vector3 d = p - Physics.OnSegment(p, a, b);
        normal = d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
        return d.magnitude - r;
    }
    internal virtual IEnumerable<Vector3> Points(out float r)
    {
        Shape(transform.position, transform.rotation, out Vector3 a, out Vector3 b, out r);
        return Physics.Along(a, b, r);
    }
    // A ray (r = 0) or swept sphere entering the capsule: its body, or the sphere at either end.
    internal virtual bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
    {
        Shape(transform.position, transform.rotation, out Vector3 a, out Vector3 b, out float ra);
        ra += r;
        t = Mathf.Min(Sphere(o, d, a, ra), Sphere(o, d, b, ra));
        Vector3 ba = b - a, oa = o - a;
        float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
        float k2 = baba - bard * bard, k1 = baba * Vector3.Dot(oa, d) - baoa * bard, k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - ra * ra * baba;
        float h = k1 * k1 - k2 * k0;
        if (k2 > 1e-8f && h >= 0f)
        {
            float s = (-k1 - (float)Math.Sqrt(h)) / k2, y = baoa + s * bard;
            if (s >= -Physics.Skin && y > 0f && y < baba) t = Mathf.Min(t, Mathf.Max(s, 0f));
        }
        Vector3 p = o + d * t;
        normal = (p - Physics.OnSegment(p, a, b)).normalized;
        return t < float.MaxValue;
    }
    static float Sphere(Vector3 o, Vector3 d, Vector3 c, float r)
    {
        Vector3 oc = o - c;
        float b = Vector3.Dot(d, oc), h = b * b - (Vector3.Dot(oc, oc) - r * r);
        float t = -b - (float)Math.Sqrt(h);
        return h < 0f || t < -Physics.Skin ? float.MaxValue : Mathf.Max(t, 0f);
    }
    internal static float MaxAbs(float a, float b) => Mathf.Max(Math.Abs(a), Math.Abs(b));
}

public partial class SphereCollider : Collider
{
    public Vector3 center { get; set; }
    public float radius { get; set; } = 0.5f;
    internal override void Shape(Vector3 pos, Quaternion rot, out Vector3 a, out Vector3 b, out float r)
    {
        Vector3 s = transform.lossyScale;
        a = b = pos + rot * Vector3.Scale(center, s);
        r = radius * MaxAbs(s.x, MaxAbs(s.y, s.z));
    }
}

public partial class CapsuleCollider : Collider
{
    public Vector3 center { get; set; }
    public float height { get; set; } = 2f;
    public float radius { get; set; } = 0.5f;
    // 0, 1, 2: along x, y, z.
    public int direction { get; set; } = 1;
    internal override void Shape(Vector3 pos, Quaternion rot, out Vector3 a, out Vector3 b, out float r)
    {
        Vector3 s = transform.lossyScale;
        r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
        Vector3 axis = Vector3.zero;
        axis[direction] = 1f;
        Vector3 c = pos + rot * Vector3.Scale(center, s), w = rot * axis * Mathf.Max(height * Math.Abs(s[direction]) * 0.5f - r, 0f);
        a = c - w;
        b = c + w;
    }
}

public partial class BoxCollider : Collider
{
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;
    Vector3 Half
    {
        get
        {
            Vector3 h = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            return new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
        }
    }
    Vector3 Center(Vector3 pos, Quaternion rot) => pos + rot * Vector3.Scale(center, transform.lossyScale);
    internal override void Shape(Vector3 pos, Quaternion rot, out Vector3 a, out Vector3 b, out float r)
    {
        a = b = Center(pos, rot);
        r = 0f;
    }
    internal override float Dist(Vector3 p, Vector3 pos, Quaternion rot, out Vector3 normal) => Physics.Box(p, Center(pos, rot), rot, Half, out normal);
    internal override IEnumerable<Vector3> Points(out float r)
    {
        r = 0f;
        return Physics.Corners(Center(transform.position, transform.rotation), transform.rotation, Half);
    }
    // Slabs of the box grown by the sweep radius, in the box's own frame.
    internal override bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
    {
        Quaternion rot = transform.rotation, inv = Quaternion.Inverse(rot);
        Vector3 q = inv * (o - Center(transform.position, rot)), v = inv * d, h = Half, n = Vector3.zero;
        float near = float.MinValue, far = float.MaxValue;
        int axis = 0;
        for (int i = 0; i < 3; i++)
        {
            // Each slab grows by r, which treats the swept sphere as a cube. Near the box's edges
            // and corners, a sweep hits sooner than in Unity, whose swept shape rounds them off.
            float e = h[i] + r;
            if (Math.Abs(v[i]) < 1e-8f)
            {
                if (Math.Abs(q[i]) > e) far = -1f;
                continue;
            }
            float t1 = (-e - q[i]) / v[i], t2 = (e - q[i]) / v[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > near) { near = t1; axis = i; }
            far = Mathf.Min(far, t2);
        }
        t = Mathf.Max(near, 0f);
        n[axis] = -Mathf.Sign(v[axis]);
        normal = rot * n;
        return near <= far && near >= -Physics.Skin;
    }
}

public sealed partial class Rigidbody : Component
{
    /// <summary>
    /// No simulation runs: velocity, gravity use and mass are only stored, and joints add no
    /// constraints. In Unity, the physics step moves the body and applies them.
    /// </summary>
    public Vector3 velocity { get; set; }
    public bool isKinematic { get; set; }
    public bool useGravity { get; set; } = true;
    public float mass { get; set; } = 1f;
}

public partial class Joint : Component
{
    public Rigidbody connectedBody { get; set; }
    public Vector3 axis { get; set; }
}

public partial class CharacterJoint : Joint
{
    public SoftJointLimit highTwistLimit { get; set; }
    public SoftJointLimit lowTwistLimit { get; set; }
    public SoftJointLimit swing1Limit { get; set; }
    public SoftJointLimit swing2Limit { get; set; }
    public Vector3 swingAxis { get; set; }
    public bool enableProjection { get; set; }
}

public partial struct SoftJointLimit
{
    public float limit { get; set; }
}

public sealed partial class PhysicMaterial : Object { }
