// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public partial class Object
{
    static int lastId;
    // NonSerialized fields are not copied by Instantiate: the copy keeps its own.
    [NonSerialized] internal int id = ++lastId;
    [NonSerialized] internal bool dying, destroyed;
    string objectName = "";
    public string name
    {
        get => this is Component c ? c.gameObject.name : objectName;
        set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
    }
    public int GetInstanceID() => id;
    public override string ToString() => name;
    public static implicit operator bool(Object o) => o is object && !o.destroyed;
    public static T Instantiate<T>(T original) where T : Object => Engine.Copy(original, null, false);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Copy(original, parent, false);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        T copy = Engine.Copy(original, null, true);
        GameObject root = Engine.GameObjectOf(copy);
        root.transform.SetPositionAndRotation(position, rotation);
        Engine.Wake(root);
        return copy;
    }
    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t)
    {
        if (obj) Engine.doomed.Add((obj, Time.time + t));
    }
    public static T[] FindObjectsOfType<T>() where T : Object => Engine.behaviours.Where(c => c && c.gameObject.activeInHierarchy).OfType<T>().ToArray();
    public static void DestroyImmediate(Object obj) => Engine.Kill(obj);
    /// <summary>
    /// The allowDestroyingAssets argument is ignored and the object is always killed at once. Unity
    /// refuses to destroy an asset unless that flag is true.
    /// </summary>
    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.Kill(obj);
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject g = Engine.GameObjectOf(target);
        if (g is object) g.transform.root.gameObject.keep = true;
    }
}

public sealed partial class GameObject : Object
{
    [NonSerialized] internal readonly List<Component> parts = new List<Component>();
    // prefab: parked in the inactive prefab holder; keep: survives Engine.ClearScene.
    [NonSerialized] internal bool prefab, keep;
    bool self = true;
    public Transform transform { get; private set; }
    public int layer { get; set; }
    public bool activeSelf => self;
    public bool activeInHierarchy => self && (transform.above is null ? !prefab : transform.above.gameObject.activeInHierarchy);
    // Active for searches: as activeInHierarchy, but a prefab's own parking does not count.
    internal bool Live => self && (transform.above is null || transform.above.gameObject.Live);

    public GameObject(string name) : this(name, new Transform(), false) { }
    public GameObject(string name, params Type[] components) : this(name)
    {
        foreach (Type type in components) AddComponent(type);
    }
    internal GameObject(string name, Transform t, bool parked)
    {
        this.name = name;
        prefab = parked;
        Attach(t);
        Engine.objects.Add(this);
    }
    void Attach(Transform t)
    {
        t.go = this;
        transform = t;
        parts.Insert(0, t);
    }
    internal GameObject Copy(Transform t)
    {
        return new GameObject(name, t, true) { layer = layer, self = self };
    }

    public void SetActive(bool value)
    {
        if (self == value) return;
        self = value;
        Engine.RefreshTree(this);
    }

    public Component AddComponent(Type componentType)
    {
        foreach (RequireComponent need in componentType.GetCustomAttributes(typeof(RequireComponent), true))
        {
            foreach (Type type in new[] { need.m_Type0, need.m_Type1, need.m_Type2 })
            {
                if (type != null && Find(type) == null) AddComponent(type);
            }
        }
        if (componentType == typeof(RectTransform)) return transform as RectTransform ?? ToRect();
        Component c = (Component)Activator.CreateInstance(componentType, true);
        c.go = this;
        parts.Add(c);
        c.Refresh();
        return c;
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // A UI object's Transform becomes a RectTransform, as in Unity.
    RectTransform ToRect()
    {
        Transform old = transform;
        RectTransform r = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
        parts.Remove(old);
        Attach(r);
        r.above = old.above;
        if (r.above is object) r.above.children[r.above.children.IndexOf(old)] = r;
        r.children.AddRange(old.children);
        foreach (Transform child in r.children) child.above = r;
        old.destroyed = true;
        return r;
    }

    internal Component Find(Type type) => parts.Find(type.IsInstanceOfType);
    public T GetComponent<T>() => parts.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => parts.OfType<T>().ToArray();
    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) => Below<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) => Below<T>(includeInactive).ToArray();
    internal IEnumerable<T> Below<T>(bool inactive)
    {
        if (!inactive && !Live) yield break;
        foreach (T c in parts.OfType<T>().ToList()) yield return c;
        foreach (Transform child in transform.children.ToList())
        {
            foreach (T c in child.gameObject.Below<T>(inactive)) yield return c;
        }
    }
}

public partial class Component : Object
{
    [NonSerialized] internal GameObject go;
    [NonSerialized] internal bool awoken, started, running;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
    /// <summary>
    /// The climb starts at this object and ignores whether each GameObject is active. Unity's
    /// overload without includeInactive skips components on inactive GameObjects.
    /// </summary>
    public T GetComponentInParent<T>()
    {
        for (Transform t = transform; t is object; t = t.above)
        {
            T c = t.gameObject.GetComponent<T>();
            if (c != null) return c;
        }
        return default;
    }
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

    // Awake on the first activation, then OnEnable / OnDisable as active-and-enabled changes.
    internal void Refresh()
    {
        if (dying || destroyed) return;
        if (!awoken && go.activeInHierarchy)
        {
            awoken = true;
            if (this is MonoBehaviour) Engine.behaviours.Add(this);
            Engine.Call(this, "Awake");
        }
        bool want = awoken && !dying && !destroyed && go.activeInHierarchy && (!(this is Behaviour b) || b.enabled);
        if (want == running) return;
        running = want;
        Engine.Call(this, want ? "OnEnable" : "OnDisable");
    }
}

public partial class Behaviour : Component
{
    bool on = true;
    public bool enabled
    {
        get => on;
        set { if (on != value) { on = value; Refresh(); } }
    }
    public bool isActiveAndEnabled => on && go.activeInHierarchy;
}

public partial class MonoBehaviour : Behaviour { }

public partial class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type)
    {
        ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
        Engine.Call(o, "Awake");
        Engine.Call(o, "OnEnable");
        return o;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed partial class DefaultExecutionOrder : Attribute
{
    public int order { get; }
    public DefaultExecutionOrder(int order) { this.order = order; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed partial class RequireComponent : Attribute
{
    public Type m_Type0;
    public Type m_Type1;
    public Type m_Type2;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
}
