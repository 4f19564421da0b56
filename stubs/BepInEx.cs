// A plain stand-in for BepInEx, the mod loader that hosts the plug-in, with only the members that the plug-in calls.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public readonly string Name;

        /// <summary>
        /// The real BepInPlugin keeps GUID and Version as properties; this stub drops both and
        /// stores only Name.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }
    }

    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName) { }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }
    }

    public static class Utility
    {
        public static string ParentDirectory(string path, int levels)
        {
            for (int i = 0; i < levels; i++)
                path = Path.GetDirectoryName(path);
            return path;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
    }
}
