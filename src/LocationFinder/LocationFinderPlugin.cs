using BepInEx;
using HarmonyLib;

namespace LocationFinder;

[BepInPlugin(ModGUID, ModName, ModVersion)]
public class LocationFinderPlugin : BaseUnityPlugin
{
    internal const string ModName = "RingGuides";
    internal const string ModVersion = "1.0.0";
    internal const string ModGUID = "example.ringguides";

    public static LocationFinderPlugin instance = null!;
    public readonly Harmony _harmony = new(ModGUID);

    private void Awake()
    {
        // Set first: the static constructors of EffectListManager and ReadMeBuilder read it.
        instance = this;
        Configs.Init();
        Rings.Setup();
        ReadMeBuilder.Init();
        _harmony.PatchAll(typeof(LocationFinderPlugin).Assembly);
    }

    public static void LogDebug(string message) => instance.Logger.LogDebug(message);
}
