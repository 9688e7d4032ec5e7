// Stand-in for Unity's player loop (host-facing Engine): frames, time, callbacks, copies, destruction, prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static partial class Engine
{
    public static TextWriter Out = Console.Out;
    public static int Frame { get; private set; }
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Component> behaviours = new List<Component>();
    internal static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
    static readonly Dictionary<(Type, string), MethodInfo> calls = new Dictionary<(Type, string), MethodInfo>();
    static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
    static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

    public static void Log(string line) => Out.WriteLine("[" + Time.time.ToString("F2", CultureInfo.InvariantCulture).PadLeft(7) + "] " + line);

    // One frame: Start for new components, then FixedUpdate, Update, LateUpdate; then what was destroyed goes.
    public static void Step()
    {
        Frame++;
        // Time moves exactly one fixed step per frame and each frame runs FixedUpdate exactly
        // once, whereas in Unity frame time varies and FixedUpdate may run zero or several times
        // in one frame.
        Time.time = Frame * Time.fixedDeltaTime;
        Pass("FixedUpdate");
        Pass("Update");
        Pass("LateUpdate");
        Input.EndFrame();
        for (List<Object> due; (due = doomed.Where(d => d.at <= Time.time + 1e-4f).Select(d => d.obj).ToList()).Count > 0;)
        {
            doomed.RemoveAll(d => due.Contains(d.obj));
            due.ForEach(Kill);
        }
    }

    // Destroys every scene root object not marked DontDestroyOnLoad.
    public static void ClearScene()
    {
        objects.Where(g => g.transform.above is null && !g.prefab && !g.keep).ToList().ForEach(Kill);
    }

    internal static GameObject ClonePrefab(GameObject original, string name)
    {
        GameObject g = Copy(original, null, true);
        g.prefab = true;
        g.name = name;
        return g;
    }

    internal static T MakePrefab<T>(T obj) where T : Object
    {
        GameObject g = GameObjectOf(obj).transform.root.gameObject;
        g.prefab = true;
        RefreshTree(g);
        return obj;
    }

    static void Pass(string callback)
    {
        behaviours.RemoveAll(c => c.destroyed);
        List<Component> list = behaviours.OrderBy(c => Order(c.GetType())).ToList();
        foreach (Component c in list.Where(c => c.running && !c.started).ToList())
        {
            c.started = true;
            Call(c, "Start");
        }
        foreach (Component c in list) if (c.running && c.started) Call(c, callback);
    }

    static int Order(Type type)
    {
        if (!orders.TryGetValue(type, out int order)) orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
        return order;
    }

    // Callbacks are found by name, any visibility, as Unity does; an exception is logged and the frame goes on.
    internal static void Call(Object o, string name)
    {
        Type type = o.GetType();
        if (!calls.TryGetValue((type, name), out MethodInfo m))
        {
            for (Type t = type; m == null && t != null; t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            calls[(type, name)] = m;
        }
        try
        {
            m?.Invoke(o, null);
        }
        catch (TargetInvocationException e)
        {
            Log($"exception in {type.Name}.{name}: {e.InnerException}");
        }
    }

    internal static void RefreshTree(GameObject g)
    {
        foreach (Component c in g.parts.ToList()) c.Refresh();
        foreach (Transform child in g.transform.children.ToList()) RefreshTree(child.gameObject);
    }

    internal static void Wake(GameObject g)
    {
        g.prefab = false;
        RefreshTree(g);
    }

    internal static GameObject GameObjectOf(Object o) => o as GameObject ?? (o as Component)?.gameObject;

    // Instantiate: the hierarchy is built asleep, fields are copied with references into it pointed at the copies.
    internal static T Copy<T>(T original, Transform parent, bool hold) where T : Object
    {
        Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        GameObject source = GameObjectOf(original);
        if (source is null)
        {
            Object o = (Object)Activator.CreateInstance(original.GetType(), true);
            Fill(original, o, map);
            return (T)o;
        }
        GameObject root = Tree(source, map);
        root.name = source.name + "(Clone)";
        foreach (KeyValuePair<Object, Object> pair in map) if (pair.Key is Component) Fill(pair.Key, pair.Value, map);
        if (parent is object) root.transform.SetParent(parent, false);
        if (!hold) Wake(root);
        return (T)map[original];
    }

    static GameObject Tree(GameObject source, Dictionary<Object, Object> map)
    {
        GameObject g = source.Copy((Transform)Activator.CreateInstance(source.transform.GetType(), true));
        map[source] = g;
        map[source.transform] = g.transform;
        foreach (Component c in source.parts)
        {
            if (c is Transform) continue;
            Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
            copy.go = g;
            g.parts.Add(copy);
            map[c] = copy;
        }
        foreach (Transform child in source.transform.children)
        {
            GameObject childCopy = Tree(child.gameObject, map);
            childCopy.prefab = false;
            childCopy.transform.above = g.transform;
            g.transform.children.Add(childCopy.transform);
        }
        return g;
    }

    static void Fill(object from, object to, Dictionary<Object, Object> map)
    {
        Type type = from.GetType();
        if (!fields.TryGetValue(type, out FieldInfo[] list))
        {
            List<FieldInfo> found = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                // Private fields are copied along with public ones, whereas Unity's Instantiate
                // copies only public or [SerializeField] fields; here only [NonSerialized],
                // readonly and delegate fields are skipped.
                found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            }
            fields[type] = list = found.ToArray();
        }
        foreach (FieldInfo f in list) f.SetValue(to, Convert(f.GetValue(from), map, f.GetValue(to)));
    }

    // Unity objects inside the copy map to their copies; arrays, lists and structs are copied through;
    // other collections stay the copy's own, as Unity copies only what it serializes.
    static object Convert(object v, Dictionary<Object, Object> map, object own)
    {
        switch (v)
        {
            case null:
                return null;
            case Object o:
                return map.TryGetValue(o, out Object c) ? c : o;
            case string _:
                return v;
            case Array a:
                Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Convert(a.GetValue(i), map, null), i);
                return b;
            case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l) n.Add(Convert(x, map, null));
                return n;
            case IEnumerable _:
                return own;
        }
        Type type = v.GetType();
        if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace != "UnityEngine") Fill(v, v, map);
        // Any other class instance falls through to here and is shared by the original and the
        // copy, where Unity would give the copy its own instance of a [Serializable] class field.
        return v;
    }

    internal static void Kill(Object o)
    {
        if (o is null || o.dying || o.destroyed) return;
        o.dying = true;
        if (o is GameObject g)
        {
            foreach (Component c in g.parts.ToList()) Kill(c);
            foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
            g.transform.above?.children.Remove(g.transform);
            g.transform.destroyed = true;
            objects.Remove(g);
        }
        else if (o is Transform t && !t.gameObject.dying)
        {
            // Destroying a Transform on its own is silently ignored in this stub, whereas Unity
            // refuses it and logs an error.
            o.dying = false;
            return;
        }
        else if (o is Component c)
        {
            if (c.running)
            {
                c.running = false;
                Call(c, "OnDisable");
            }
            if (c.awoken) Call(c, "OnDestroy");
            if (!(c is Transform)) c.go.parts.Remove(c);
            behaviours.Remove(c);
        }
        o.destroyed = true;
    }
}

public static partial class Time
{
    public static float time { get; internal set; }
    /// <summary>
    /// Always 1/60 s because each Step advances time by one fixed step; Unity's deltaTime varies
    /// from frame to frame, and unscaledTime here equals time since this stub has no time scale.
    /// </summary>
    public static float deltaTime => fixedDeltaTime;
    public static float fixedDeltaTime => 1f / 60f;
    public static float fixedTime => time;
    public static float unscaledTime => time;
}
