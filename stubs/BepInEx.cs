// Plain stand-in for the mod loader that hosts the plug-in: settings kept in memory, log to the console.
using BepInEx.Configuration;
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// GUID and Version are ignored here; the real attribute keeps all three.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }

        public string Name { get; }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency,
            SoftDependency
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }

    public class PluginInfo
    {
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        public ConfigFile Config { get; } = new ConfigFile();

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        // The loaded plug-ins by GUID, recorded before any of them wakes.
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName)
        {
            _sourceName = sourceName;
        }

        public void LogInfo(object data)
        {
            Console.WriteLine($"[Info: {_sourceName}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), ConfigEntryBase> _entries = new Dictionary<(string, string), ConfigEntryBase>();

        public ConfigEntryBase this[string section, string key] => _entries[(section, key)];

        /// <summary>
        /// The description is dropped and nothing is written to a file; real BepInEx keeps the
        /// description and saves bound entries to the plug-in's config file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (!_entries.TryGetValue((section, key), out ConfigEntryBase entry))
            {
                entry = new ConfigEntry<T> { Value = defaultValue };
                _entries[(section, key)] = entry;
            }
            return (ConfigEntry<T>)entry;
        }
    }

    public abstract class ConfigEntryBase
    {
        public abstract void SetSerializedValue(string value);
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        /// <summary>
        /// Text that cannot be converted throws here, unlike BepInEx, which logs a warning and
        /// keeps the old value.
        /// </summary>
        public override void SetSerializedValue(string value)
        {
            Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
