// Plain stand-in for the BepInEx mod loader, which can't be had here: the plug-in attribute, the
// plug-in base class with its logger and its config file. Written from the callers; the config
// file is a real file under the current directory (the game's folder).
using BepInEx.Configuration;
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;

            this.Name = Name;
        }

        public string GUID { get; }

        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();

            Logger = new ManualLogSource(info.Name);

            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        public ManualLogSource Logger { get; }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// Prints each line to the console as "[Level  :Source] text".
    /// </summary>
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogWarning(object data) => Log("Warning", data);

        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// An ini-like file of "[section]" headers and "key = value" lines.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;

        private readonly List<string> lines;

        /// <summary>
        /// Reads the file once, if it exists.
        /// </summary>
        public ConfigFile(string path)
        {
            this.path = path;

            lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        /// <summary>
        /// Reads the entry from the file's lines. An entry the file lacks is added with the default
        /// value and saved; a value that doesn't read as a T gives the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            int sectionLine = lines.FindIndex(l => l.Trim() == $"[{section}]");

            for (int i = sectionLine + 1; sectionLine >= 0 && i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
            {
                string[] parts = lines[i].Split(new[] { '=' }, 2);

                if (parts.Length == 2 && parts[0].Trim() == key)
                {
                    try
                    {
                        return new ConfigEntry<T>((T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(parts[1].Trim()));
                    }
                    catch (Exception)
                    {
                        return new ConfigEntry<T>(defaultValue);
                    }
                }
            }

            string text = TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(defaultValue);

            string entry = $"{key} = {(defaultValue is bool ? text.ToLowerInvariant() : text)}";

            if (sectionLine >= 0)
            {
                lines.Insert(sectionLine + 1, entry);
            }
            else
            {
                if (lines.Count > 0)
                    lines.Add("");

                lines.Add($"[{section}]");

                lines.Add(entry);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));

            File.WriteAllLines(path, lines);

            return new ConfigEntry<T>(defaultValue);
        }
    }

    public class ConfigEntry<T>
    {
        public ConfigEntry(T value) => Value = value;

        public T Value { get; }
    }
}
