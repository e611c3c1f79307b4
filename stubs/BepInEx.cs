// Stand-in for the mod loader BepInEx: the plug-in base class, its config file and its log.
using System.Globalization;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public Version Version { get; } = new(Version);
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>()!;
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
            Logger = new ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogDebug(object data) => Console.WriteLine($"[Debug  :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Reads the values in the file when made, and writes every bound entry back to it with its
    /// description and default.
    /// </summary>
    public class ConfigFile
    {
        public string ConfigFilePath { get; }
        private readonly Dictionary<(string, string), ConfigEntryBase> m_entries = new();
        private readonly Dictionary<(string, string), string> m_values = new();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(configPath))
                {
                    string line = raw.Trim();
                    if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                    else if (!line.StartsWith('#') && line.Split('=', 2) is [var key, var value])
                        m_values[(section, key.Trim())] = value.Trim();
                }
            }
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription? configDescription = null)
        {
            if (m_entries.TryGetValue((section, key), out ConfigEntryBase? bound)) return (ConfigEntry<T>)bound;
            var entry = new ConfigEntry<T>(section, key, defaultValue, configDescription ?? new ConfigDescription(""));
            if (m_values.TryGetValue((section, key), out string? text)) entry.SetSerializedValue(text);
            m_entries[(section, key)] = entry;
            Save();
            return entry;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath)!);
            using var writer = new StreamWriter(ConfigFilePath);
            foreach (var section in m_entries.Values.GroupBy(e => e.Section).OrderBy(g => g.Key))
            {
                writer.WriteLine($"[{section.Key}]");
                writer.WriteLine();
                foreach (ConfigEntryBase entry in section.OrderBy(e => e.Key))
                {
                    writer.WriteLine($"## {entry.Description.Description}");
                    writer.WriteLine($"# Setting type: {entry.SettingType.Name}");
                    writer.WriteLine($"# Default value: {ConfigEntryBase.Serialize(entry.DefaultValue)}");
                    if (entry.Description.AcceptableValues != null)
                        writer.WriteLine($"# {entry.Description.AcceptableValues.ToDescriptionString()}");
                    else if (entry.SettingType.IsEnum)
                        writer.WriteLine($"# Acceptable values: {string.Join(", ", Enum.GetNames(entry.SettingType))}");
                    writer.WriteLine($"{entry.Key} = {ConfigEntryBase.Serialize(entry.BoxedValue)}");
                    writer.WriteLine();
                }
            }
        }
    }

    public abstract class ConfigEntryBase(string section, string key, Type settingType, object defaultValue, ConfigDescription description)
    {
        public string Section { get; } = section;
        public string Key { get; } = key;
        public Type SettingType { get; } = settingType;
        public object DefaultValue { get; } = defaultValue;
        public ConfigDescription Description { get; } = description;
        public abstract object BoxedValue { get; set; }

        internal static string Serialize(object value) => Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";

        /// <summary>A value that does not parse leaves the default in place.</summary>
        public void SetSerializedValue(string value)
        {
            try
            {
                BoxedValue = SettingType.IsEnum
                    ? Enum.Parse(SettingType, value, true)
                    : Convert.ChangeType(value, SettingType, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException or ArgumentException or OverflowException)
            {
            }
        }
    }

    public sealed class ConfigEntry<T>(string section, string key, T defaultValue, ConfigDescription description)
        : ConfigEntryBase(section, key, typeof(T), defaultValue!, description)
    {
        private T m_value = defaultValue;

        /// <summary>A value outside the acceptable values is clamped to them.</summary>
        public T Value
        {
            get => m_value;
            set => m_value = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value!);
        }

        public override object BoxedValue { get => Value!; set => Value = (T)value; }
    }

    public class ConfigDescription(string description, AcceptableValueBase? acceptableValues = null)
    {
        public string Description { get; } = description;
        public AcceptableValueBase? AcceptableValues { get; } = acceptableValues;
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase where T : IComparable
    {
        public override object Clamp(object value) =>
            minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;

        public override string ToDescriptionString() => $"Acceptable value range: From {minValue} to {maxValue}";
    }
}
