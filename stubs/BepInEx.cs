/*
 * Stand-in for the BepInEx plug-in loader: the plug-in attribute, the plug-in base class with its
 * logger (console lines with the level and the plug-in's name) and its config file at
 * BepInEx/config/<GUID>.cfg under the working folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;
        /// <summary>
        /// The version is dropped here; BepInEx keeps it as the plug-in's Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) => (this.GUID, this.Name) = (GUID, Name);
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;
        public ManualLogSource(string sourceName) => _name = sourceName;
        public void LogInfo(object data) => Console.WriteLine($"[Info:{_name}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error:{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T _min, _max;
        public AcceptableValueRange(T minValue, T maxValue) => (_min, _max) = (minValue, maxValue);
        public override object Clamp(object value) => _min.CompareTo(value) > 0 ? _min : _max.CompareTo(value) < 0 ? _max : value;
        public override string ToDescriptionString() => FormattableString.Invariant($"# Acceptable value range: From {_min} to {_max}");
    }

    public class ConfigDescription
    {
        public readonly string Description;
        public readonly AcceptableValueBase AcceptableValues;
        public ConfigDescription(string description, AcceptableValueBase acceptableValues) => (Description, AcceptableValues) = (description, acceptableValues);
    }

    public sealed class ConfigEntry<T>
    {
        private readonly AcceptableValueBase _range;
        private T _value;
        internal ConfigEntry(AcceptableValueBase range) => _range = range;

        public T Value
        {
            get => _value;
            // Setting a value only stores it here; BepInEx also raises SettingChanged and, by
            // default, saves the file.
            set => _value = (T)_range.Clamp(value);
        }
    }

    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string, string), string> _inFile = new();
        private readonly Dictionary<string, string> _sections = new();

        /// <summary>Reads the values already in the file, for Bind to pick up.</summary>
        public ConfigFile(string configPath)
        {
            _path = configPath;
            if (!File.Exists(_path)) return;
            string section = string.Empty;
            foreach (string line in File.ReadAllLines(_path).Select(l => l.Trim()))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && eq > 0) _inFile[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        /// <summary>Makes the entry, kept within its range, takes its value from the file where it is
        /// there, and writes the file with every entry bound so far under its section.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Binding the same section and key twice makes a second entry and a second block in
            // the file here; BepInEx returns the entry already bound.
            ConfigEntry<T> entry = new ConfigEntry<T>(configDescription.AcceptableValues) { Value = defaultValue };
            if (_inFile.TryGetValue((section, key), out string text))
            {
                // A file value that does not parse is dropped without a word here; BepInEx logs a
                // warning.
                try { entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            }
            _sections.TryGetValue(section, out string entries);
            _sections[section] = entries + $"## {configDescription.Description}\n{configDescription.AcceptableValues.ToDescriptionString()}\n"
                + $"{key} = {Convert.ToString(entry.Value, CultureInfo.InvariantCulture)}\n\n";
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, string.Concat(_sections.Select(s => $"[{s.Key}]\n\n{s.Value}")));
            return entry;
        }
    }
}
