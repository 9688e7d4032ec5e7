// Stand-in for UnityEngine.Input: keys the host presses, holds and releases (host-facing Press / Hold / Release).
using System.Collections.Generic;

namespace UnityEngine;

public static partial class Input
{
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    // Down for the next frame, released after it.
    public static void Press(KeyCode key)
    {
        Hold(key);
        tapped.Add(key);
    }
    public static void Hold(KeyCode key)
    {
        if (held.Add(key)) down.Add(key);
    }
    public static void Release(KeyCode key)
    {
        held.Remove(key);
    }

    internal static void EndFrame()
    {
        down.Clear();
        foreach (KeyCode key in tapped) Release(key);
        tapped.Clear();
    }
}

public enum KeyCode : int
{
    None = 0,
    F = 102,
    X = 120,
}
