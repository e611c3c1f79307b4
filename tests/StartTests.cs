using LocationFinder;
using Xunit;

namespace Tests;

public class StartTests
{
    [Fact]
    public void PluginStartsWithTheSettingsTheUserEdited()
    {
        Assert.Same(Game.Plugin, LocationFinderPlugin.instance);

        // The file said Show Bird = On and Speed = 25: the speed is clamped to its range of 1 to 10.
        Assert.True(Configs.DisplayBird);
        Assert.Equal(10f, Configs.OrbSpeed);
        string file = File.ReadAllText(Game.Plugin.Config.ConfigFilePath);
        Assert.Contains("[2 - Settings]", file);
        Assert.Contains("## Speed of guide trails\n# Setting type: Single\n# Default value: 4.5\n# Acceptable value range: From 1 to 10\nSpeed = 10\n", file);
        foreach (string key in new[] { "Display Distance = On", "Use Location Icon = Off", "Show Bird = On", "Required Known = Off", "Spawn Sfx = Off" })
            Assert.Contains(key, file);
    }
}
