// Stand-in for UnityEngine.Transform and RectTransform: a hierarchy of local position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public partial class Transform : Component, IEnumerable
{
    [System.NonSerialized] internal Transform above;
    [System.NonSerialized] internal List<Transform> children = new List<Transform>();
    Vector3 lp;
    Quaternion lr = Quaternion.identity;
    Vector3 ls = Vector3.one;

    public Transform parent { get => above; set => SetParent(value, true); }
    public Transform root => above is null ? this : above.root;
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 position
    {
        get => above is null ? lp : above.TransformPoint(lp);
        set => lp = above is null ? value : above.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => above is null ? lr : above.rotation * lr;
        set => lr = above is null ? value : Quaternion.Inverse(above.rotation) * value;
    }
    public Vector3 lossyScale => above is null ? ls : Vector3.Scale(above.lossyScale, ls);
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

    public Vector3 TransformPoint(Vector3 position)
    {
        Vector3 v = lp + lr * Vector3.Scale(ls, position);
        return above is null ? v : above.TransformPoint(v);
    }
    public Vector3 InverseTransformPoint(Vector3 position)
    {
        Vector3 v = Quaternion.Inverse(lr) * ((above is null ? position : above.InverseTransformPoint(position)) - lp);
        return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
    }
    public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

    // A direct child by name, or a path of names joined by '/'.
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
        {
            t = t.children.Find(c => c.name == part);
            if (t is null) break;
        }
        return t;
    }
    public bool IsChildOf(Transform parent) => this == parent || (above is object && above.IsChildOf(parent));
    public int GetSiblingIndex() => above is null ? 0 : above.children.IndexOf(this);
    public void SetSiblingIndex(int index)
    {
        if (above is null) return;
        above.children.Remove(this);
        above.children.Insert(Mathf.Clamp(index, 0, above.children.Count), this);
    }
    public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation)
    {
        position = this.position;
        rotation = this.rotation;
    }
    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        this.position = position;
        this.rotation = rotation;
    }
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        Vector3 p = position, s = lossyScale;
        Quaternion r = rotation;
        above?.children.Remove(this);
        above = parent;
        parent?.children.Add(this);
        if (worldPositionStays)
        {
            position = p;
            rotation = r;
            Vector3 d = parent is null ? Vector3.one : parent.lossyScale;
            ls = new Vector3(s.x / d.x, s.y / d.y, s.z / d.z);
        }
        Engine.RefreshTree(gameObject);
    }
}

public sealed partial class RectTransform : Transform
{
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// Only stored in this stub, so it never moves the transform, and TransformPoint and
    /// GetWorldCorners ignore it; in Unity, setting anchoredPosition moves the RectTransform within
    /// its parent.
    /// </summary>
    public Vector2 anchoredPosition { get; set; }
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

    // The size grows with the parent's rect between the anchors.
    Vector2 Size
    {
        get
        {
            Vector2 p = above is RectTransform r ? r.Size : default;
            return new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * p.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * p.y);
        }
    }
    public Rect rect
    {
        get
        {
            Vector2 s = Size;
            return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
        }
    }
    public void GetWorldCorners(Vector3[] fourCornersArray)
    {
        Rect r = rect;
        fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
        fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
        fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
        fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
    }
}
