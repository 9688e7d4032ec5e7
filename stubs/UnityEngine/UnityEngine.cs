using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Projectile;
using RoR2.Achievements;
using RoR2.CharacterAI;
using EntityStates;
using KinematicCharacterController;
using R2API;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    public partial class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys) { throw null; }
    }
    public sealed partial class Animator : UnityEngine.Behaviour
    {
        public AnimatorControllerParameter[] parameters { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool HasState(int layerIndex, int stateID) => throw null;
        public int GetLayerIndex(string layerName) => throw null;
        public static int StringToHash(string name) => throw null;
        public void Play(string stateName, int layer, float normalizedTime) => throw null;
        public void SetFloat(string name, float value) => throw null;
    }
    public partial class AnimatorControllerParameter
    {
        public string name { get; set; }
    }
    public enum AnimatorCullingMode : int
    {
        AlwaysAnimate = 0,
    }
    public sealed partial class AssetBundle : UnityEngine.Object
    {
        public T LoadAsset<T>(string name) where T : Object => throw null;
    }
    public partial class Behaviour : UnityEngine.Component
    {
        public bool enabled { get; set; }
        public bool isActiveAndEnabled { get; set; }
    }
    public sealed partial class Camera : UnityEngine.Behaviour
    {
        public static Camera main { get; set; }
    }
    public partial class CapsuleCollider : UnityEngine.Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; }
        public float radius { get; set; }
        public int direction { get; set; }
    }
    public partial class CharacterJoint : UnityEngine.Joint
    {
        public SoftJointLimit highTwistLimit { get; set; }
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
        public Vector3 swingAxis { get; set; }
        public bool enableProjection { get; set; }
    }
    public partial class Collider : UnityEngine.Component
    {
        public PhysicMaterial sharedMaterial { get; set; }
        public bool enabled { get; set; }
    }
    public partial struct Color
    {
        public float a;
        public float b;
        public float g;
        public float r;
        public static Color black { get; set; }
        public static Color white { get; set; }
        public static Color Lerp(Color a, Color b, float t) => throw null;
        public static Color operator *(Color a, Color b) => throw null;
        public static Color operator *(Color a, float b) => throw null;
        public Color(float r, float g, float b) { throw null; }
        public Color(float r, float g, float b, float a) { throw null; }
    }
    public partial class Component : UnityEngine.Object
    {
        public GameObject gameObject { get; set; }
        public Transform transform { get; set; }
        public T GetComponent<T>() => throw null;
        public T GetComponentInChildren<T>(bool includeInactive) => throw null;
        public T GetComponentInParent<T>() => throw null;
        public T[] GetComponents<T>() => throw null;
        public T[] GetComponentsInChildren<T>() => throw null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => throw null;
    }
    public sealed partial class DefaultExecutionOrder : System.Attribute
    {
        public DefaultExecutionOrder(int order) { throw null; }
    }
    public sealed partial class GameObject : UnityEngine.Object
    {
        public Transform transform { get; set; }
        public bool activeInHierarchy { get; set; }
        public bool activeSelf { get; set; }
        public int layer { get; set; }
        public Component AddComponent(Type componentType) => throw null;
        public GameObject(string name) { throw null; }
        public GameObject(string name, params Type[] components) { throw null; }
        public T AddComponent<T>() where T : Component => throw null;
        public T GetComponent<T>() => throw null;
        public T GetComponentInChildren<T>() => throw null;
        public T GetComponentInChildren<T>(bool includeInactive) => throw null;
        public T[] GetComponentsInChildren<T>() => throw null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => throw null;
        public void SetActive(bool value) => throw null;
    }
    public partial class Joint : UnityEngine.Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 axis { get; set; }
    }
    public enum KeyCode : int
    {
        X = 0,
    }
    public partial struct Keyframe
    {
        public Keyframe(float time, float value) { throw null; }
    }
    public partial struct LayerMask
    {
        public static implicit operator LayerMask(int intVal) => throw null;
        public static implicit operator int(LayerMask mask) => throw null;
    }
    public sealed partial class Light : UnityEngine.Behaviour
    {
        public float intensity { get; set; }
    }
    public enum LineAlignment : int
    {
        View = 0,
    }
    public sealed partial class LineRenderer : UnityEngine.Renderer
    {
        public AnimationCurve widthCurve { get; set; }
        public Color endColor { get; set; }
        public Color startColor { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        public bool useWorldSpace { get; set; }
        public float widthMultiplier { get; set; }
        public int positionCount { get; set; }
        public void SetPosition(int index, Vector3 position) => throw null;
    }
    public enum LineTextureMode : int
    {
        Stretch = 0,
    }
    public partial class Material : UnityEngine.Object
    {
        public Texture mainTexture { get; set; }
        public Color GetColor(int nameID) => throw null;
        public bool HasProperty(int nameID) => throw null;
        public float GetFloat(int nameID) => throw null;
        public void EnableKeyword(string keyword) => throw null;
        public void SetColor(string name, Color value) => throw null;
        public void SetFloat(string name, float value) => throw null;
        public void SetTexture(string name, Texture value) => throw null;
    }
    public sealed partial class MaterialPropertyBlock
    {
        public MaterialPropertyBlock() { throw null; }
        public void SetColor(int nameID, Color value) => throw null;
        public void SetFloat(int nameID, float value) => throw null;
    }
    public static partial class Mathf
    {
        public const float Deg2Rad = 0.017453292f;
        public const float Rad2Deg = 57.29578f;
        public static float Abs(float f) => throw null;
        public static float Asin(float f) => throw null;
        public static float Atan2(float y, float x) => throw null;
        public static float Clamp(float value, float min, float max) => throw null;
        public static float Clamp01(float value) => throw null;
        public static float DeltaAngle(float current, float target) => throw null;
        public static float Exp(float power) => throw null;
        public static float InverseLerp(float a, float b, float value) => throw null;
        public static float Lerp(float a, float b, float t) => throw null;
        public static float Max(float a, float b) => throw null;
        public static float Min(float a, float b) => throw null;
        public static float MoveTowardsAngle(float current, float target, float maxDelta) => throw null;
        public static float Pow(float f, float p) => throw null;
        public static float Sign(float f) => throw null;
        public static float Sin(float f) => throw null;
        public static float SmoothStep(float from, float to, float t) => throw null;
        public static int CeilToInt(float f) => throw null;
        public static int Clamp(int value, int min, int max) => throw null;
        public static int Max(int a, int b) => throw null;
        public static int Min(int a, int b) => throw null;
        public static int RoundToInt(float f) => throw null;
    }
    public partial struct Matrix4x4
    {
        public Matrix4x4 inverse { get => throw null; set => throw null; }
        public Quaternion rotation { get => throw null; set => throw null; }
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => throw null;
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs) => throw null;
        public Vector3 MultiplyPoint3x4(Vector3 point) => throw null;
    }
    public sealed partial class Mesh : UnityEngine.Object
    {
        public bool isReadable { get; set; }
        public Mesh() { throw null; }
        public void Clear() => throw null;
        public void MarkDynamic() => throw null;
        public void RecalculateBounds() => throw null;
        public void SetTriangles(List<int> triangles, int submesh) => throw null;
        public void SetUVs(int channel, List<Vector2> uvs) => throw null;
        public void SetVertices(List<Vector3> inVertices) => throw null;
    }
    public sealed partial class MeshFilter : UnityEngine.Component
    {
        public Mesh sharedMesh { get; set; }
    }
    public partial class MeshRenderer : UnityEngine.Renderer
    {
    }
    public partial class MonoBehaviour : UnityEngine.Behaviour
    {
    }
    public partial class Object
    {
        public string name { get; set; }
        public static T Instantiate<T>(T original) where T : Object => throw null;
        public static T Instantiate<T>(T original, Transform parent) where T : Object => throw null;
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => throw null;
        public static implicit operator bool(Object o) => throw null;
        public int GetInstanceID() => throw null;
        public static void Destroy(Object obj) => throw null;
        public static void Destroy(Object obj, float t) => throw null;
        public static void DestroyImmediate(Object obj) => throw null;
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => throw null;
    }
    public sealed partial class ParticleSystem : UnityEngine.Component
    {
        public ParticleSystem.EmissionModule emission { get; set; }
        public ParticleSystem.MainModule main { get; set; }
        public ParticleSystem.ShapeModule shape { get; set; }
        public void Play(bool withChildren) => throw null;
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => throw null;
        public partial struct EmissionModule
        {
            public float rateOverTimeMultiplier { get => throw null; set => throw null; }
        }
        public partial struct MainModule
        {
            public ParticleSystem.MinMaxGradient startColor { get => throw null; set => throw null; }
        }
        public partial struct MinMaxGradient
        {
            public Color color { get => throw null; set => throw null; }
            public static implicit operator ParticleSystem.MinMaxGradient(Color color) => throw null;
        }
        public partial struct ShapeModule
        {
            public ParticleSystemShapeType shapeType { get => throw null; set => throw null; }
            public SkinnedMeshRenderer skinnedMeshRenderer { get => throw null; set => throw null; }
            public bool enabled { get => throw null; set => throw null; }
        }
    }
    public enum ParticleSystemShapeType : int
    {
        SkinnedMeshRenderer = 0,
    }
    public enum ParticleSystemStopBehavior : int
    {
        StopEmitting = 0,
    }
    public sealed partial class PhysicMaterial : UnityEngine.Object
    {
    }
    public static partial class Physics
    {
        public static Vector3 gravity { get; set; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q) => throw null;
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask, QueryTriggerInteraction q) => throw null;
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance) => throw null;
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction q) => throw null;
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask, QueryTriggerInteraction q) => throw null;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q) => throw null;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) => throw null;
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) => throw null;
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask, QueryTriggerInteraction q) => throw null;
    }
    public partial struct Quaternion
    {
        public static Quaternion identity { get; set; }
        public static Quaternion AngleAxis(float angle, Vector3 axis) => throw null;
        public static Quaternion Euler(float x, float y, float z) => throw null;
        public static Quaternion LookRotation(Vector3 forward) => throw null;
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) => throw null;
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => throw null;
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => throw null;
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => throw null;
        public static float Angle(Quaternion a, Quaternion b) => throw null;
    }
    public enum QueryTriggerInteraction : int
    {
        Collide = 1,
        Ignore = 0,
    }
    public static partial class Random
    {
        public static Quaternion rotationUniform { get; set; }
        public static Vector3 insideUnitSphere { get; set; }
        public static float Range(float min, float max) => throw null;
    }
    public partial struct Ray
    {
        public Vector3 direction { get => throw null; set => throw null; }
        public Vector3 origin { get => throw null; set => throw null; }
        public Ray(Vector3 origin, Vector3 direction) { throw null; }
        public Vector3 GetPoint(float distance) => throw null;
    }
    public partial struct RaycastHit
    {
        public Collider collider { get => throw null; set => throw null; }
        public Vector3 normal { get => throw null; set => throw null; }
        public Vector3 point { get => throw null; set => throw null; }
        public float distance { get => throw null; set => throw null; }
    }
    public partial struct Rect
    {
        public float height { get => throw null; set => throw null; }
        public Rect(float x, float y, float width, float height) { throw null; }
    }
    public sealed partial class RectTransform : UnityEngine.Transform
    {
        public Rect rect { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 sizeDelta { get; set; }
        public void GetWorldCorners(Vector3[] fourCornersArray) => throw null;
    }
    public partial class Renderer : UnityEngine.Component
    {
        public Material sharedMaterial { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool enabled { get; set; }
        public bool forceRenderingOff { get; set; }
        public bool receiveShadows { get; set; }
        public void GetPropertyBlock(MaterialPropertyBlock properties) => throw null;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => throw null;
    }
    public sealed partial class RequireComponent : System.Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type requiredComponent) { throw null; }
    }
    public sealed partial class Rigidbody : UnityEngine.Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; }
        public float mass { get; set; }
    }
    public partial class ScriptableObject : UnityEngine.Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => throw null;
    }
    public sealed partial class Shader : UnityEngine.Object
    {
        public static int PropertyToID(string name) => throw null;
    }
    public partial class SkinnedMeshRenderer : UnityEngine.Renderer
    {
        public Mesh sharedMesh { get; set; }
        public void BakeMesh(Mesh mesh) => throw null;
    }
    public partial struct SoftJointLimit
    {
        public float limit { get => throw null; set => throw null; }
    }
    public partial class SphereCollider : UnityEngine.Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; }
    }
    public sealed partial class Sprite : UnityEngine.Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => throw null;
    }
    public partial class Texture : UnityEngine.Object
    {
        public TextureWrapMode wrapMode { get; set; }
    }
    public sealed partial class Texture2D : UnityEngine.Texture
    {
        public static Texture2D whiteTexture { get; set; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { throw null; }
        public void Apply() => throw null;
        public void SetPixel(int x, int y, Color color) => throw null;
        public void SetPixels(Color[] colors) => throw null;
    }
    public enum TextureFormat : int
    {
        RGBA32 = 0,
    }
    public enum TextureWrapMode : int
    {
        Clamp = 0,
    }
    public static partial class Time
    {
        public static float deltaTime { get; set; }
        public static float fixedDeltaTime { get; set; }
        public static float fixedTime { get; set; }
        public static float time { get; set; }
        public static float unscaledTime { get; set; }
    }
    public sealed partial class TrailRenderer : UnityEngine.Renderer
    {
    }
    public partial class Transform : UnityEngine.Component
    {
        public Quaternion localRotation { get; set; }
        public Quaternion rotation { get; set; }
        public Transform parent { get; set; }
        public Vector3 forward { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; }
        public Vector3 lossyScale { get; set; }
        public Vector3 position { get; set; }
        public Transform Find(string n) => throw null;
        public Vector3 InverseTransformDirection(Vector3 direction) => throw null;
        public Vector3 InverseTransformPoint(Vector3 position) => throw null;
        public Vector3 TransformPoint(Vector3 position) => throw null;
        public bool IsChildOf(Transform parent) => throw null;
        public int GetSiblingIndex() => throw null;
        public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation) => throw null;
        public void SetParent(Transform parent, bool worldPositionStays) => throw null;
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => throw null;
        public void SetSiblingIndex(int index) => throw null;
    }
    public partial struct Vector2
    {
        public static Vector2 operator *(Vector2 a, float d) => throw null;
        public static Vector2 operator +(Vector2 a, Vector2 b) => throw null;
        public Vector2(float x, float y) { throw null; }
    }
    public partial struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public static Vector3 down { get; set; }
        public static Vector3 forward { get; set; }
        public Vector3 normalized { get => throw null; set => throw null; }
        public static Vector3 one { get; set; }
        public static Vector3 right { get; set; }
        public static Vector3 up { get; set; }
        public static Vector3 zero { get; set; }
        public float magnitude { get => throw null; set => throw null; }
        public float sqrMagnitude { get => throw null; set => throw null; }
        public float this[int index] { get => throw null; set => throw null; }
        public static Vector3 Cross(Vector3 a, Vector3 b) => throw null;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => throw null;
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) => throw null;
        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) => throw null;
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => throw null;
        public static Vector3 operator *(Vector3 a, float d) => throw null;
        public static Vector3 operator *(float d, Vector3 a) => throw null;
        public static Vector3 operator +(Vector3 a, Vector3 b) => throw null;
        public static Vector3 operator -(Vector3 a) => throw null;
        public static Vector3 operator -(Vector3 a, Vector3 b) => throw null;
        public static Vector3 operator /(Vector3 a, float d) => throw null;
        public Vector3(float x, float y, float z) { throw null; }
        public static bool operator !=(Vector3 a, Vector3 b) => throw null;
        public static bool operator ==(Vector3 a, Vector3 b) => throw null;
        public static float Angle(Vector3 from, Vector3 to) => throw null;
        public static float Distance(Vector3 a, Vector3 b) => throw null;
        public static float Dot(Vector3 a, Vector3 b) => throw null;
        public void Normalize() => throw null;
    }
}
