/*
 * Loads a world holding only a player, then reads what the mod wrote under LocationFinder in the
 * config path: English.yml translation lines, one README table row per ring ending in its name,
 * description and recipe, and sixteen image files sharing one eight-byte header.
 */
using BepInEx;
using Xunit;

namespace Tests;

public class ExportTests
{
    [Fact]
    public void WorldLoadWritesEnglishReadmeAndIcons()
    {
        Game.Start("player 0 0 0");
        string folder = Path.Combine(Paths.ConfigPath, "LocationFinder");

        string[] english = File.ReadAllLines(Path.Combine(folder, "English.yml"));
        Assert.Contains("item_memorialring_rs: Memorial Ring", english);
        Assert.Contains("item_memorialring_rs_description: A tribute to warriors lost to time.", english);

        string[] readme = File.ReadAllLines(Path.Combine(folder, "README.md"));
        // The backtick after Ring_RS picks out lines where a ring prefab closes a code span, one
        // row per ring.
        Assert.Equal(16, readme.Count(l => l.Contains("Ring_RS`")));
        Assert.Contains(readme, l => l.EndsWith("| `MemorialRing_RS` | Memorial Ring | A tribute to warriors lost to time. | AncientCoin x 20, Ruby x 5 |"));

        string[] icons = Directory.GetFiles(folder, "*.png");
        Assert.Equal(16, icons.Length);
        Assert.All(icons, icon => Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, File.ReadAllBytes(icon)[..8]));
    }
}
