using BepInEx.Configuration;

namespace LocationFinder;

public enum Toggle
{
    Off,
    On
}

public static class ConfigManager
{
    public static ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description) =>
        LocationFinderPlugin.instance.Config.Bind(group, name, value, description);

    public static ConfigEntry<T> config<T>(string group, string name, T value, string description) =>
        config(group, name, value, new ConfigDescription(description));
}
