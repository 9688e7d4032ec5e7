// Stand-in for Unity's math types: vectors, quaternions, matrices, Mathf, Color, Random, rays, rects, curves, layer masks.
using System;
using System.Globalization;

namespace UnityEngine;

public partial struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
}

public partial struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 down => new Vector3(0f, -1f, 0f);
    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public static Vector3 right => new Vector3(1f, 0f, 0f);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => Mathf.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public void Normalize() => this = normalized;
    public float this[int index]
    {
        // Any index other than 0 or 1 reads or writes z here, whereas Unity's Vector3 indexer
        // throws for an index outside 0 to 2; for example, v[5] = 1 sets z.
        get => index == 0 ? x : index == 1 ? y : z;
        set { if (index == 0) x = value; else if (index == 1) y = value; else z = value; }
    }
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static float Angle(Vector3 from, Vector3 to)
    {
        float d = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
        return d < 1e-15f ? 0f : Mathf.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
    }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 d = target - current;
        float m = d.magnitude;
        return m <= maxDistanceDelta || m == 0f ? target : current + d / m * maxDistanceDelta;
    }
    public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
    {
        float s = Dot(planeNormal, planeNormal);
        return s < 1e-15f ? vector : vector - planeNormal * (Dot(vector, planeNormal) / s);
    }
    // Turns the direction by its share of the angle and blends the lengths.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp01(t);
        float ma = a.magnitude, mb = b.magnitude;
        Vector3 axis = Cross(a, b);
        if (ma < 1e-5f || mb < 1e-5f || (axis.sqrMagnitude <= 1e-10f && Dot(a, b) > 0f)) return Lerp(a, b, t);
        // Opposite vectors turn about any axis square to them, as in Unity.
        if (axis.sqrMagnitude <= 1e-10f) axis = Cross(a, Mathf.Abs(a.y) < 0.9f * ma ? Vector3.up : Vector3.right);
        return Quaternion.AngleAxis(Angle(a, b) * t, axis) * (a / ma) * Mathf.Lerp(ma, mb, t);
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public partial struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        axis = axis.normalized;
        float h = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
        return axis == Vector3.zero ? identity : new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
    }
    // Unity's order: around z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        Vector3 f = forward.normalized;
        if (f == Vector3.zero) return identity;
        Vector3 r = Vector3.Cross(upwards, f);
        if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(Mathf.Abs(f.z) < 0.9f ? Vector3.forward : Vector3.right, f);
        r.Normalize();
        return FromBasis(r, Vector3.Cross(f, r), f);
    }
    // The rotation whose axes are the given orthonormal right, up and forward.
    internal static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
    {
        float s;
        if (r.x + u.y + f.z > 0f)
        {
            s = Mathf.Sqrt(r.x + u.y + f.z + 1f) * 2f;
            return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
        }
        if (r.x > u.y && r.x > f.z)
        {
            s = Mathf.Sqrt(1f + r.x - u.y - f.z) * 2f;
            return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
        }
        if (u.y > f.z)
        {
            s = Mathf.Sqrt(1f + u.y - r.x - f.z) * 2f;
            return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
        }
        s = Mathf.Sqrt(1f + f.z - r.x - u.y) * 2f;
        return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
    }
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        float cos = Dot(a, b), sign = cos < 0f ? -1f : 1f;
        cos *= sign;
        float wa = 1f - t, wb = t * sign;
        if (cos < 0.9995f)
        {
            float angle = Mathf.Acos(cos), sin = Mathf.Sin(angle);
            wa = Mathf.Sin(wa * angle) / sin;
            wb = Mathf.Sin(t * angle) / sin * sign;
        }
        Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        float m = Mathf.Sqrt(Dot(q, q));
        return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
    }
    public static float Angle(Quaternion a, Quaternion b)
    {
        float d = Math.Min(Mathf.Abs(Dot(a, b)), 1f);
        return d > 0.999999f ? 0f : Mathf.Acos(d) * 2f * Mathf.Rad2Deg;
    }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
        Vector3 t = 2f * Vector3.Cross(q, point);
        return point + rotation.w * t + Vector3.Cross(q, t);
    }
}

// An affine matrix kept as its three axis columns and its translation.
public partial struct Matrix4x4
{
    Vector3 c0, c1, c2, t;
    Matrix4x4(Vector3 c0, Vector3 c1, Vector3 c2, Vector3 t) { this.c0 = c0; this.c1 = c1; this.c2 = c2; this.t = t; }
    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4(q * Vector3.right * s.x, q * Vector3.up * s.y, q * Vector3.forward * s.z, pos);
    Vector3 MultiplyVector(Vector3 v) => c0 * v.x + c1 * v.y + c2 * v.z;
    public Vector3 MultiplyPoint3x4(Vector3 point) => MultiplyVector(point) + t;
    public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs) => new Matrix4x4(lhs.MultiplyVector(rhs.c0), lhs.MultiplyVector(rhs.c1), lhs.MultiplyVector(rhs.c2), lhs.MultiplyPoint3x4(rhs.t));
    public Matrix4x4 inverse
    {
        get
        {
            float det = Vector3.Dot(c0, Vector3.Cross(c1, c2));
            Vector3 r0 = Vector3.Cross(c1, c2) / det, r1 = Vector3.Cross(c2, c0) / det, r2 = Vector3.Cross(c0, c1) / det;
            return new Matrix4x4(new Vector3(r0.x, r1.x, r2.x), new Vector3(r0.y, r1.y, r2.y), new Vector3(r0.z, r1.z, r2.z),
                -new Vector3(Vector3.Dot(r0, t), Vector3.Dot(r1, t), Vector3.Dot(r2, t)));
        }
    }
    public Quaternion rotation => Quaternion.FromBasis(c0.normalized, c1.normalized, c2.normalized);
}

public static partial class Mathf
{
    public const float Deg2Rad = 0.017453292f;
    public const float Rad2Deg = 57.29578f;
    public static float Abs(float f) => Math.Abs(f);
    public static float Asin(float f) => (float)Math.Asin(f);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Acos(float f) => (float)Math.Acos(f);
    public static float Sqrt(float f) => (float)Math.Sqrt(f);
    public static float Exp(float power) => (float)Math.Exp(power);
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    public static float Sign(float f) => f >= 0f ? 1f : -1f;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
    public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
    public static float SmoothStep(float from, float to, float t)
    {
        t = Clamp01(t);
        t = -2f * t * t * t + 3f * t * t;
        return to * t + from * (1f - t);
    }
    public static float DeltaAngle(float current, float target)
    {
        float d = (target - current) % 360f;
        if (d < 0f) d += 360f;
        return d > 180f ? d - 360f : d;
    }
    public static float MoveTowardsAngle(float current, float target, float maxDelta)
    {
        float d = DeltaAngle(current, target);
        // Inside the step this returns current + d rather than target, unlike Unity, which returns
        // target; for example, current 350, target 10 and maxDelta 30 give 350 + 20 = 370 here,
        // where Unity gives 10.
        return -maxDelta < d && d < maxDelta ? current + d : current + Sign(d) * maxDelta;
    }
}

public partial struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color black => new Color(0f, 0f, 0f);
    public static Color white => new Color(1f, 1f, 1f);
    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
    public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
    public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
}

// Seeded, so runs repeat; Random.InitState picks another seed.
public static partial class Random
{
    static System.Random rng = new System.Random(1);
    public static void InitState(int seed) => rng = new System.Random(seed);
    /// <summary>
    /// NextDouble stays below 1, so this never returns 1, whereas Unity's Random.value may return
    /// 1; as a result, Range(float) here never returns max.
    /// </summary>
    public static float value => (float)rng.NextDouble();
    public static float Range(float min, float max) => min + (max - min) * value;
    public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
    public static Vector3 insideUnitSphere
    {
        get
        {
            Vector3 v;
            do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
            return v;
        }
    }
    // Shoemake's uniform rotation.
    public static Quaternion rotationUniform
    {
        get
        {
            float u = value, v = value * 2f * (float)Math.PI, w = value * 2f * (float)Math.PI;
            float a = Mathf.Sqrt(1f - u), b = Mathf.Sqrt(u);
            return new Quaternion(a * Mathf.Sin(v), a * Mathf.Cos(v), b * Mathf.Sin(w), b * Mathf.Cos(w));
        }
    }
}

public partial struct Ray
{
    Vector3 o, d;
    public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
    public Vector3 origin { get => o; set => o = value; }
    public Vector3 direction { get => d; set => d = value.normalized; }
    public Vector3 GetPoint(float distance) => o + d * distance;
}

public partial struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public partial struct Keyframe
{
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
}

public partial class AnimationCurve
{
    public Keyframe[] keys;
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
}

public partial struct LayerMask
{
    public int value;
    public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    public static implicit operator int(LayerMask mask) => mask.value;
}
