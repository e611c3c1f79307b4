using BepInEx;
using BepInEx.Configuration;
using LocationFinder;
using Stubs;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// The plug-in loads once per process, as in the game, after the user has edited its config file;
/// each test then starts a world through the host's start-up.
/// </summary>
internal static class Game
{
    private static readonly Lazy<LocationFinderPlugin> s_plugin = new(() =>
    {
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "ringguides-tests-" + Guid.NewGuid(), "config");
        Directory.CreateDirectory(Paths.ConfigPath);
        File.WriteAllText(Path.Combine(Paths.ConfigPath, "example.ringguides.cfg"), "[2 - Settings]\nShow Bird = On\nSpeed = 25\n");
        return (LocationFinderPlugin)Host.LoadPlugin(typeof(LocationFinderPlugin).Assembly);
    });

    public static LocationFinderPlugin Plugin => s_plugin.Value;

    public static ConfigEntry<T> Setting<T>(string key, T value) => Plugin.Config.Bind("2 - Settings", key, value);

    /// <summary>Starts a world with the toggles at their defaults but for the ones given.</summary>
    public static Character Start(string world, params (string key, Toggle value)[] settings)
    {
        _ = Plugin;
        foreach (GuideOrb orb in Resources.FindObjectsOfTypeAll<GuideOrb>()) UnityEngine.Object.Destroy(orb.gameObject);
        foreach (string key in new[] { "Use Location Icon", "Required Known", "Spawn Sfx" }) Setting(key, Toggle.Off).Value = Toggle.Off;
        Setting("Display Distance", Toggle.On).Value = Toggle.On;
        foreach (var (key, value) in settings) Setting(key, value).Value = value;
        return Host.StartWorld(world);
    }

    /// <summary>Starts the world, equips the ring and steps one frame.</summary>
    public static (Character, StatusEffect) Wear(string ring, string world, params (string, Toggle)[] settings)
    {
        Character player = Start(world, settings);
        StatusEffect effect = Host.Equip(player, ring)!;
        Host.Step(effect, 0.05f);
        return (player, effect);
    }

    public static GuideOrb? Orb => Resources.FindObjectsOfTypeAll<GuideOrb>().SingleOrDefault();

    public static void Run(StatusEffect effect, float seconds, Action? eachFrame = null)
    {
        for (int frame = 0; frame < Math.Round(seconds / 0.05f); frame++)
        {
            Host.Step(effect, 0.05f);
            eachFrame?.Invoke();
        }
    }
}
