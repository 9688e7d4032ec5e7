// Stand-in for BepInEx: the plugin base with its logger and config file, the plugin attributes, and paths.
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public abstract partial class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
        }
        public ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class BepInPlugin : Attribute
    {
        /// <summary>
        /// The version is ignored in this stub, unlike BepInEx, which keeps it as the plugin's
        /// Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
        public string GUID { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class BepInDependency : Attribute
    {
        /// <summary>
        /// The dependency GUID is dropped here, whereas BepInEx records it and checks it when
        /// loading plugins.
        /// </summary>
        public BepInDependency(string DependencyGUID) { }
    }

    // Host-settable.
    public static partial class Paths
    {
        public static string ConfigPath { get; set; } = "BepInEx/config";
    }
}

namespace BepInEx.Logging
{
    public partial class ManualLogSource
    {
        readonly string source;
        public ManualLogSource(string sourceName) { source = sourceName; }
        public void LogInfo(object data) => Write("Info   ", data);
        public void LogWarning(object data) => Write("Warning", data);
        public void LogError(object data) => Write("Error  ", data);
        void Write(string level, object data) => Engine.Log($"[{level}: {source}] {data}");
    }
}
