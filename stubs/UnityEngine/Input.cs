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
        // Takes effect at once, so GetKey turns false within the same frame, whereas Unity changes
        // key state only between frames.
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
    Backspace = 8,
    Tab = 9,
    Return = 13,
    Escape = 27,
    Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    Mouse0 = 323, Mouse1, Mouse2,
}
