// Stand-in for BepInEx, the plugin loader: the members RRRCore calls, with a ConfigFile that reads and writes a real .cfg file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;

        /// <summary>
        /// Version is dropped here; BepInEx's attribute keeps it as its Version property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; }
    }

    public static class Utility
    {
        public static bool IsNullOrWhiteSpace(this string self) => string.IsNullOrWhiteSpace(self);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public string Section { get; internal set; }
        public string Key { get; internal set; }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; internal set; }
        public string Description { get; internal set; }
        internal abstract string Text { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile file;
        private T value;

        internal ConfigEntry(ConfigFile file, T value)
        {
            this.file = file;
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                this.value = value;
                // Saves on every set here; BepInEx saves only when the file's SaveOnConfigSet is
                // true, and it also raises SettingChanged.
                file.Save();
            }
        }

        internal override string Text
        {
            get => Convert.ToString(value, CultureInfo.InvariantCulture);
            set => this.value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ConfigFile
    {
        private readonly string path;
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        private readonly Dictionary<(string, string), string> saved = new Dictionary<(string, string), string>();

        public ConfigFile(string path)
        {
            this.path = path;
            Reload();
        }

        /// <summary>
        /// Each call adds a new entry here, even for a section and key that are already bound;
        /// BepInEx returns the entry already bound for that definition.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T>(this, defaultValue) { Definition = new ConfigDefinition { Section = section, Key = key }, Description = description };
            entries.Add(entry);
            Apply(entry);
            Save();
            return entry;
        }

        /// <summary>Re-reads the file into the bound entries.</summary>
        public void Reload()
        {
            saved.Clear();
            string section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string text = line.Trim();
                if (text.StartsWith("["))
                    section = text.Trim('[', ']');
                else if (!text.StartsWith("#") && text.Contains('='))
                    saved[(section, text.Substring(0, text.IndexOf('=')).Trim())] = text.Substring(text.IndexOf('=') + 1).Trim();
            }
            entries.ForEach(Apply);
        }

        private void Apply(ConfigEntryBase entry)
        {
            if (saved.TryGetValue((entry.Definition.Section, entry.Definition.Key), out string text))
                entry.Text = text;
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, entries.GroupBy(e => e.Definition.Section).SelectMany(section =>
                new[] { $"[{section.Key}]", "" }.Concat(section.SelectMany(e => new[] { "## " + e.Description, $"{e.Definition.Key} = {e.Text}", "" }))));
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

        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName,10}] {data}");
    }
}
