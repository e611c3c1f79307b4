/*
 * Binds the mod's "2 - Settings" options through ConfigManager.config and exposes them as static
 * read-only properties, turning each Toggle into a bool by testing for Toggle.On. Init must run
 * before any property is read, because the backing entries start out as null and are only assigned
 * there.
 */
using BepInEx.Configuration;

namespace LocationFinder;

public static class Configs
{
  private static ConfigEntry<Toggle> displayDistance = null!;
  private static ConfigEntry<Toggle> displayLocationIcon = null!;
  private static ConfigEntry<Toggle> displayBird = null!;
  private static ConfigEntry<Toggle> requiredPlacedIcon = null!;
  private static ConfigEntry<float> orbSpeed = null!;
  private static ConfigEntry<Toggle> spawnSfx = null!;
  

  /// <summary>
  /// Each property reads the entry's current Value on every access, so a setting changed while the
  /// game runs is seen on the next read.
  /// </summary>
  public static bool DisplayDistance => displayDistance.Value is Toggle.On;
  public static bool DisplayLocationIcon => displayLocationIcon.Value is Toggle.On;
  public static bool DisplayBird => displayBird.Value is Toggle.On;
  public static bool RequiredPlacedIcon => requiredPlacedIcon.Value is Toggle.On;
  public static float OrbSpeed => orbSpeed.Value;
  public static bool UseSpawnSfx => spawnSfx.Value is Toggle.On;

  
  
  public static void Init()
  {
    displayDistance = ConfigManager.config("2 - Settings", "Display Distance", Toggle.On,
      "If on, Status Effect will show distance to location");
    
    displayLocationIcon = ConfigManager.config("2 - Settings", "Use Location Icon", Toggle.Off,
      "If on, Status Effect icon will use location icon instead of item icon");
    
    displayBird = ConfigManager.config("2 - Settings", "Show Bird", Toggle.Off,
      "If on, bird is visible, else only trails appear");

    requiredPlacedIcon = ConfigManager.config("2 - Settings", "Required Known", Toggle.Off,
      "If on, location icon must be known");
    
    spawnSfx = ConfigManager.config("2 - Settings", "Spawn Sfx", Toggle.Off,
      "If on, sound effect plays when guide spawns");

    // The range limits the speed to 1 through 10; the default 4.5 falls inside it.
    orbSpeed = ConfigManager.config("2 - Settings", "Speed", 4.5f,
      new ConfigDescription("Speed of guide trails", new AcceptableValueRange<float>(1f, 10f)));
  }
}
