// Stand-in for BepInEx.Configuration: a .cfg file of [Section] / "Key = Value" entries, bound to typed entries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration;

public partial class ConfigFile
{
    readonly string path;
    readonly Dictionary<(string, string), string> stored = new Dictionary<(string, string), string>();
    readonly Dictionary<(string section, string key), (object entry, string description, Func<string> text)> bound = new Dictionary<(string, string), (object, string, Func<string>)>();

    public ConfigFile(string configPath, bool saveOnInit)
    {
        path = configPath;
        string section = "";
        foreach (string line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : new string[0])
        {
            int eq = line.IndexOf('=');
            if (line.StartsWith("[")) section = line.Trim('[', ']');
            else if (!line.StartsWith("#") && eq > 0) stored[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
        }
        if (saveOnInit) Save();
    }

    // The value in the file if there is one, else the default, which is written to the file.
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
    {
        if (bound.TryGetValue((section, key), out var old)) return (ConfigEntry<T>)old.entry;
        ConfigEntry<T> entry = new ConfigEntry<T>(defaultValue);
        if (stored.TryGetValue((section, key), out string text)) entry.value = (T)Parse(text, typeof(T));
        bound[(section, key)] = (entry, $"## {description}\n# Default value: {Text(defaultValue)}\n", () => Text(entry.Value));
        Save();
        return entry;
    }

    internal void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        // The saved entry has no "# Setting type:" line, which BepInEx writes between the
        // description and the default value.
        File.WriteAllText(path, string.Concat(bound.GroupBy(e => e.Key.section).Select(g =>
            $"[{g.Key}]\n\n" + string.Concat(g.Select(e => $"{e.Value.description}{e.Key.key} = {e.Value.text()}\n\n")))));
    }

    static string Text(object value) => value is bool b ? (b ? "true" : "false") : value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();

    static object Parse(string text, Type type)
    {
        if (type == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(text);
        return type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}

public sealed partial class ConfigEntry<T>
{
    internal T value;
    internal ConfigEntry(T defaultValue) { value = defaultValue; }
    public T Value => value;
}

public partial struct KeyboardShortcut
{
    readonly KeyCode[] keys;
    public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers) { keys = new[] { mainKey }.Concat(modifiers).ToArray(); }
    public KeyCode MainKey => keys?[0] ?? KeyCode.None;
    public IEnumerable<KeyCode> Modifiers => keys?.Skip(1) ?? Enumerable.Empty<KeyCode>();
    public override string ToString() => MainKey == KeyCode.None ? "Not set" : string.Join(" + ", Modifiers.Concat(new[] { MainKey }));
    public static KeyboardShortcut Deserialize(string str)
    {
        KeyCode[] parts = str.Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(s => Enum.TryParse(s, true, out KeyCode k) ? k : KeyCode.None).ToArray();
        return parts.Length == 0 || parts.Contains(KeyCode.None) ? default : new KeyboardShortcut(parts.Last(), parts.Take(parts.Length - 1).ToArray());
    }
    // The main key went down this frame while every modifier is held.
    public bool IsDown() => MainKey != KeyCode.None && Input.GetKeyDown(MainKey) && Modifiers.All(Input.GetKey);
}
