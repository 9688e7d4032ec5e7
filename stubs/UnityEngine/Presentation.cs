// Stand-in for Unity's rendering, animation, particles and asset bundles: values are kept, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine;

public partial class Renderer : Component
{
    Dictionary<int, object> block = new Dictionary<int, object>();
    public bool enabled { get; set; } = true;
    public Material sharedMaterial { get; set; }
    public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
    public bool forceRenderingOff { get; set; }
    public bool receiveShadows { get; set; } = true;
    public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.values = new Dictionary<int, object>(block);
    public void SetPropertyBlock(MaterialPropertyBlock properties) => block = new Dictionary<int, object>(properties.values);
}

public partial class MeshRenderer : Renderer { }

public partial class SkinnedMeshRenderer : Renderer
{
    public Mesh sharedMesh { get; set; }
    public void BakeMesh(Mesh mesh)
    {
        mesh.Clear();
        if (sharedMesh is null) return;
        mesh.SetVertices(sharedMesh.vertices);
        mesh.SetUVs(0, sharedMesh.uvs);
        mesh.SetTriangles(sharedMesh.triangles, 0);
    }
}

public sealed partial class LineRenderer : Renderer
{
    Vector3[] positions = new Vector3[0];
    public AnimationCurve widthCurve { get; set; }
    public Color startColor { get; set; } = Color.white;
    public Color endColor { get; set; } = Color.white;
    public LineAlignment alignment { get; set; }
    public LineTextureMode textureMode { get; set; }
    public bool useWorldSpace { get; set; } = true;
    public float widthMultiplier { get; set; } = 1f;
    public int positionCount
    {
        get => positions.Length;
        set => Array.Resize(ref positions, value);
    }
    public void SetPosition(int index, Vector3 position) => positions[index] = position;
}

public enum LineAlignment : int { View = 0 }

public enum LineTextureMode : int { Stretch = 0 }

public sealed partial class TrailRenderer : Renderer { }

public partial class Material : Object
{
    Dictionary<int, object> values = new Dictionary<int, object>();
    HashSet<string> keywords = new HashSet<string>();
    Material() { }
    public Texture mainTexture
    {
        get => values.TryGetValue(Shader.PropertyToID("_MainTex"), out object v) ? (Texture)v : null;
        set => SetTexture("_MainTex", value);
    }
    public bool HasProperty(int nameID) => values.ContainsKey(nameID);
    public Color GetColor(int nameID) => values.TryGetValue(nameID, out object v) ? (Color)v : default;
    public float GetFloat(int nameID) => values.TryGetValue(nameID, out object v) ? (float)v : 0f;
    public void EnableKeyword(string keyword) => keywords.Add(keyword);
    public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
    public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
    public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
}

public sealed partial class MaterialPropertyBlock
{
    internal Dictionary<int, object> values = new Dictionary<int, object>();
    public void SetColor(int nameID, Color value) => values[nameID] = value;
    public void SetFloat(int nameID, float value) => values[nameID] = value;
}

public sealed partial class Shader : Object
{
    static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
    public static int PropertyToID(string name)
    {
        if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
        return id;
    }
}

public sealed partial class Mesh : Object
{
    internal List<Vector3> vertices = new List<Vector3>();
    internal List<Vector2> uvs = new List<Vector2>();
    internal List<int> triangles = new List<int>();
    /// <summary>
    /// This is always true here. In Unity it depends on the mesh's import and upload settings.
    /// </summary>
    public bool isReadable => true;
    public void Clear()
    {
        vertices = new List<Vector3>();
        uvs = new List<Vector2>();
        triangles = new List<int>();
    }
    public void MarkDynamic() { }
    public void RecalculateBounds() { }
    public void SetTriangles(List<int> triangles, int submesh) => this.triangles = triangles.ToList();
    public void SetUVs(int channel, List<Vector2> uvs) => this.uvs = uvs.ToList();
    public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToList();
}

public sealed partial class MeshFilter : Component
{
    public Mesh sharedMesh { get; set; }
}

public partial class Texture : Object
{
    public TextureWrapMode wrapMode { get; set; }
}

public sealed partial class Texture2D : Texture
{
    static Texture2D white;
    int width;
    Color[] pixels = new Color[0];
    Texture2D() { }
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
        this.width = width;
        pixels = new Color[width * height];
    }
    public static Texture2D whiteTexture => white ?? (white = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite", pixels = Enumerable.Repeat(Color.white, 16).ToArray() });
    public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
    public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);
    public void Apply() { }
}

public enum TextureFormat : int { RGBA32 = 4 }

public enum TextureWrapMode : int { Clamp = 1 }

public sealed partial class Sprite : Object
{
    /// <summary>
    /// Only the texture's name is kept, and rect and pivot are ignored. Unity builds the sprite
    /// from that region and pivot.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
}

public sealed partial class Light : Behaviour
{
    public float intensity { get; set; } = 1f;
}

public sealed partial class Camera : Behaviour
{
    /// <summary>
    /// The first enabled Camera on an active GameObject is returned, with no tag check. Unity
    /// returns the first enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main => Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
}

public sealed partial class ParticleSystem : Component
{
    bool playing;
    float rate = 10f;
    MinMaxGradient color = Color.white;
    ParticleSystemShapeType shapeType;
    SkinnedMeshRenderer shapeRenderer;
    bool shapeOn = true;
    public EmissionModule emission => new EmissionModule { s = this };
    public MainModule main => new MainModule { s = this };
    public ShapeModule shape => new ShapeModule { s = this };
    public void Play(bool withChildren) => Each(withChildren, true);
    public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Each(withChildren, false);
    void Each(bool withChildren, bool play)
    {
        foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.playing = play;
    }
    public partial struct EmissionModule
    {
        internal ParticleSystem s;
        public float rateOverTimeMultiplier { get => s.rate; set => s.rate = value; }
    }
    public partial struct MainModule
    {
        internal ParticleSystem s;
        public MinMaxGradient startColor { get => s.color; set => s.color = value; }
    }
    public partial struct MinMaxGradient
    {
        public Color color { get; set; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
    }
    public partial struct ShapeModule
    {
        internal ParticleSystem s;
        public ParticleSystemShapeType shapeType { get => s.shapeType; set => s.shapeType = value; }
        public SkinnedMeshRenderer skinnedMeshRenderer { get => s.shapeRenderer; set => s.shapeRenderer = value; }
        public bool enabled { get => s.shapeOn; set => s.shapeOn = value; }
    }
}

public enum ParticleSystemShapeType : int { SkinnedMeshRenderer = 14 }

public enum ParticleSystemStopBehavior : int { StopEmitting = 1 }

// The art is missing: a blank controller with the game's layers, where every state is taken as present.
public sealed partial class Animator : Behaviour
{
    static readonly string[] layers = { "Base Layer", "Body", "Gesture, Additive", "Gesture, Override", "FullBody, Override", "Face" };
    Dictionary<string, float> floats = new Dictionary<string, float>();
    string[] playing = new string[layers.Length];
    public AnimatorCullingMode cullingMode { get; set; }
    // The playback speed, which the form's hit stop pauses: the value is only kept.
    public float speed { get; set; } = 1f;
    public AnimatorControllerParameter[] parameters => floats.Keys.Select(k => new AnimatorControllerParameter { name = k }).ToArray();
    public int GetLayerIndex(string layerName) => Array.IndexOf(layers, layerName);
    public bool HasState(int layerIndex, int stateID) => layerIndex >= 0 && layerIndex < layers.Length;
    public void Play(string stateName, int layer, float normalizedTime) => playing[Math.Max(layer, 0)] = stateName;
    public void SetFloat(string name, float value) => floats[name] = value;
    // Unity's hash: CRC-32 of the name.
    public static int StringToHash(string name)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
        }
        return (int)~crc;
    }
}

public partial class AnimatorControllerParameter
{
    public string name { get; internal set; }
}

public enum AnimatorCullingMode : int { AlwaysAnimate = 0 }

// The art is missing: each asset asked for is a blank of the asked type with that name, the same one each time.
public sealed partial class AssetBundle : Object
{
    readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
    /// <summary>
    /// The file is never opened, so any path gives a bundle named after its file name. Unity reads
    /// the file and returns null when it cannot load it.
    /// </summary>
    public static AssetBundle LoadFromFile(string path) => new AssetBundle { name = Path.GetFileName(path) };
    public T LoadAsset<T>(string name) where T : Object
    {
        if (!loaded.TryGetValue((name, typeof(T)), out Object asset))
        {
            Type type = typeof(T);
            if (type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)))
            {
                GameObject g = Engine.MakePrefab(new GameObject(name));
                asset = type == typeof(GameObject) ? g : (Object)g.AddComponent(type);
            }
            else
            {
                asset = type.IsSubclassOf(typeof(ScriptableObject)) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            loaded[(name, typeof(T))] = asset;
        }
        return (T)asset;
    }
}
