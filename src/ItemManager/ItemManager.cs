/*
 * Adds custom items, loaded from asset bundles embedded in the assembly, to the game's prefab
 * registry, item database, recipes and trader stock. Constructing an Item loads its prefab through
 * PrefabManager's bundle cache, queues the prefab for ZNetScene and appends the Item to
 * registeredItems. Two Harmony patches then read that shared state: a ZNetScene.Awake prefix adds
 * the queued prefabs, and an ObjectDB.Awake postfix adds item prefabs, one recipe per crafting
 * station, and trader entries. Items therefore have to be constructed before those Awake calls
 * run, and the ObjectDB patch needs ZNetScene.instance to exist already for station and trader
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ItemManager;

/// <summary>
/// StationName reads this through reflection for every CraftingTable member except Custom, so each
/// such member needs the attribute.
/// </summary>
public class InternalName : Attribute
{
    public readonly string internalName;
    public InternalName(string internalName) => this.internalName = internalName;
}

[PublicAPI]
public class RequiredResourceList
{
    /// <summary>
    /// Each entry becomes a Piece.Requirement when ObjectDB wakes, with its item looked up by
    /// prefab name through ObjectDB.GetItemPrefab.
    /// </summary>
    public readonly List<Requirement> Requirements = new List<Requirement>();
    public bool Free = false;

    public void Add(string itemName, int amount, int quality = 0) =>
        Requirements.Add(new Requirement { itemName = itemName, amount = amount, quality = quality });

    /// <summary>
    /// The config value is read only when recipes are built in ObjectDB.Awake and copied into an
    /// int, so a later config change does not reach recipes that already exist.
    /// </summary>
    public void Add(string itemName, ConfigEntry<int> amountConfig, int quality = 0) =>
        Requirements.Add(new Requirement { itemName = itemName, amountConfig = amountConfig, quality = quality });
}

[PublicAPI]
public class CraftingStationList
{
    /// <summary>
    /// The ObjectDB patch makes a separate Recipe for each entry, so an item with two stations gets
    /// two recipes that share a name.
    /// </summary>
    public readonly List<CraftingStationConfig> Stations = new List<CraftingStationConfig>();

    public void Add(CraftingTable table, int level) =>
        Stations.Add(new CraftingStationConfig { Table = table, level = level });

    /// <summary>
    /// The custom string is passed unchanged to ZNetScene.GetPrefab as the station's prefab name.
    /// </summary>
    public void Add(string customTable, int level) =>
        Stations.Add(new CraftingStationConfig { Table = CraftingTable.Custom, level = level, custom = customTable });
}

[PublicAPI]
public class ItemRecipe
{
    public readonly RequiredResourceList RequiredItems = new RequiredResourceList();
    public readonly RequiredResourceList RequiredUpgradeItems = new RequiredResourceList();
    public readonly CraftingStationList Crafting = new CraftingStationList();
    public int CraftAmount = 1;
    public bool RequireOnlyOneIngredient = false;
    public float QualityResultAmountMultiplier = 1f;
    public ConfigEntryBase? RecipeIsActive = null;
}

[PublicAPI]
public class Trade
{
    public Trader Trader = Trader.None;
    /// <summary>
    /// Price and Stack are cast to int for the trader entry, so a value above int.MaxValue turns
    /// negative.
    /// </summary>
    public uint Price = 0u;
    public uint Stack = 1u;
    /// <summary>
    /// Null is stored on the trader entry as an empty string.
    /// </summary>
    public string? RequiredGlobalKey = null;
    public string BuyKey = "";
    public string Name = "";
    public string Tooltip = "";
}

[PublicAPI]
public class DropTargets
{
    public readonly List<DropTarget> Drops = new List<DropTarget>();

    public void Add(string creatureName, float chance, int min = 1, int? max = null, bool levelMultiplier = true)
    {
        // When max is omitted it equals min, so Add("Troll", 0.5f, 2) stores a fixed drop of 2.
        Drops.Add(new DropTarget
        {
            creature = creatureName,
            chance = chance,
            min = min,
            max = max ?? min,
            levelMultiplier = levelMultiplier
        });
    }
}

public enum CraftingTable
{
    /// <summary>
    /// "forge" is the ZNetScene prefab name used for this table.
    /// </summary>
    [InternalName("forge")] Forge,
    Custom
}

/// <summary>
/// Each trader is named as the game's prefab of that trader.
/// </summary>
public enum Trader
{
    /// <summary>
    /// None makes the ObjectDB patch skip trading; any other member's ToString() is looked up as a
    /// ZNetScene prefab.
    /// </summary>
    None,
    Hildir
}

public class Requirement
{
    public string itemName = "";
    public int amount = 1;
    public int quality;
    /// <summary>
    /// When set, its value overrides amount in the built recipe.
    /// </summary>
    public ConfigEntry<int>? amountConfig;
}

public struct CraftingStationConfig
{
    public CraftingTable Table;
    public int level;
    public string? custom;
}

public class DropTarget
{
    public string creature = "";
    public int min;
    public int max;
    public float chance;
    public bool levelMultiplier;
}

[PublicAPI]
public class LocalizeKey
{
    /// <summary>
    /// The key without its "$".
    /// </summary>
    public readonly string Key;

    /// <summary>
    /// Every "$" is removed, not only a leading one, so "$item_axe" becomes "item_axe".
    /// </summary>
    public LocalizeKey(string key) => Key = key.Replace("$", "");

    public LocalizeKey English(string text)
    {
        // Localization.instance must already exist when this is called; returning this lets calls
        // chain.
        Localization.instance.AddWord(Key, text);
        return this;
    }
}

[PublicAPI]
public static class PrefabManager
{
    /// <summary>
    /// Keyed by the full manifest resource name, so requests that resolve to the same embedded
    /// resource share one loaded bundle.
    /// </summary>
    private static readonly Dictionary<string, AssetBundle> bundleCache = new();
    private static readonly List<GameObject> prefabs = new();

    /// <summary>
    /// Loads a bundle embedded in this assembly under folderName, once per file.
    /// </summary>
    public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets")
    {
        Assembly assembly = typeof(PrefabManager).Assembly;
        // Manifest resource names use dots as separators, so "assets" and "mybundle" match a
        // resource such as "Root.assets.mybundle"; Single throws when zero or several resources
        // match.
        string resource = assembly.GetManifestResourceNames().Single(name => name.EndsWith($"{folderName}.{assetBundleFileName}"));
        if (!bundleCache.TryGetValue(resource, out AssetBundle? assets))
        {
            bundleCache[resource] = assets = AssetBundle.LoadFromStream(assembly.GetManifestResourceStream(resource)!);
        }
        return assets;
    }

    /// <summary>
    /// The prefab joins the game's ZNetScene prefabs when ZNetScene wakes.
    /// </summary>
    public static void RegisterPrefab(GameObject prefab) => prefabs.Add(prefab);

    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    private static class Patch_ZNetScene_Awake
    {
        /// <summary>
        /// As a prefix, this adds the prefabs before the original Awake body processes m_prefabs.
        /// </summary>
        private static void Prefix(ZNetScene __instance) => __instance.m_prefabs.AddRange(prefabs);
    }
}

[PublicAPI]
public class Item
{
    /// <summary>
    /// Filled by the constructor and read by the ObjectDB patch on every ObjectDB.Awake; no entries
    /// are removed in this code.
    /// </summary>
    public static readonly List<Item> registeredItems = new();

    public readonly GameObject Prefab;
    public readonly LocalizeKey Name;
    public readonly LocalizeKey Description;
    public readonly Trade Trade = new();
    private readonly ItemRecipe recipe = new();
    public RequiredResourceList RequiredItems => recipe.RequiredItems;
    public CraftingStationList Crafting => recipe.Crafting;

    public Item(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        Prefab = PrefabManager.RegisterAssetBundle(assetBundleFileName, folderName).LoadAsset<GameObject>(prefabName);
        PrefabManager.RegisterPrefab(Prefab);
        registeredItems.Add(this);

        ItemDrop.ItemData.SharedData shared = Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        // The name key comes from the lower-cased prefab name, so prefab "MyAxe" gives
        // "$item_myaxe" and "$item_myaxe_description".
        shared.m_name = "$item_" + prefabName.ToLower();
        shared.m_description = shared.m_name + "_description";
        Name = new LocalizeKey(shared.m_name);
        Description = new LocalizeKey(shared.m_description);
    }

    /// <summary>
    /// Renders the prefab with a camera at that distance and rotation into a new icon, used by the
    /// item and by its equip status effect.
    /// </summary>
    public void Snapshot(float cameraDistance, Quaternion rotation)
    {
        const int size = 64;
        Camera camera = new GameObject("Snapshot Camera").AddComponent<Camera>();
        camera.transform.rotation = rotation;
        // The camera is moved back along the rotation's forward axis by cameraDistance, so it
        // looks straight at the prefab's position.
        camera.transform.position = Prefab.transform.position - rotation * Vector3.forward * cameraDistance;
        camera.targetTexture = new RenderTexture(size, size, 24);
        camera.Render();

        // ReadPixels copies from the active render texture, so the camera's target is made active
        // only while reading.
        RenderTexture.active = camera.targetTexture;
        Texture2D texture = new(size, size);
        texture.ReadPixels(new Rect(0, 0, size, size), 0, 0);
        texture.Apply();
        RenderTexture.active = null;
        Object.Destroy(camera.gameObject);

        Sprite icon = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
        icon.name = Prefab.name;
        ItemDrop.ItemData.SharedData shared = Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        // Replaces the whole icon array with this one sprite.
        shared.m_icons = new[] { icon };
        if (shared.m_equipStatusEffect != null)
        {
            shared.m_equipStatusEffect.m_icon = icon;
        }
    }

    /// <summary>
    /// Custom stations use their stored string; other tables take the InternalName attribute of the
    /// matching enum member.
    /// </summary>
    private static string StationName(CraftingStationConfig station) => station.Table == CraftingTable.Custom
        ? station.custom!
        : typeof(CraftingTable).GetMember(station.Table.ToString())[0].GetCustomAttribute<InternalName>()!.internalName;

    /// <summary>
    /// The items join ObjectDB with their recipes, and the traders that sell them get them once.
    /// </summary>
    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
    private static class Patch_ObjectDB_Awake
    {
        private static void Postfix(ObjectDB __instance)
        {
            foreach (Item item in registeredItems)
            {
                ItemDrop drop = item.Prefab.GetComponent<ItemDrop>();
                // Runs as a postfix, after ObjectDB's own Awake has filled its lists.
                __instance.m_items.Add(item.Prefab);
                foreach (CraftingStationConfig station in item.Crafting.Stations)
                {
                    Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
                    recipe.name = "Recipe_" + item.Prefab.name;
                    recipe.m_item = drop;
                    recipe.m_amount = item.recipe.CraftAmount;
                    // The station prefab is found in ZNetScene, which has to be initialised before
                    // ObjectDB wakes.
                    recipe.m_craftingStation = ZNetScene.instance.GetPrefab(StationName(station)).GetComponent<CraftingStation>();
                    recipe.m_minStationLevel = station.level;
                    recipe.m_resources = item.RequiredItems.Requirements.Select(r => new Piece.Requirement
                    {
                        m_resItem = __instance.GetItemPrefab(r.itemName).GetComponent<ItemDrop>(),
                        m_amount = r.amountConfig?.Value ?? r.amount
                    }).ToArray();
                    __instance.m_recipes.Add(recipe);
                }

                if (item.Trade.Trader == Trader.None) continue;
                List<global::Trader.TradeItem> tradeItems = ZNetScene.instance.GetPrefab(item.Trade.Trader.ToString()).GetComponent<global::Trader>().m_items;
                // The trader's list lives on the ZNetScene prefab, so without this check each
                // ObjectDB.Awake would add another copy of the entry.
                if (tradeItems.Any(t => t.m_prefab == drop)) continue;
                tradeItems.Add(new global::Trader.TradeItem
                {
                    m_prefab = drop,
                    m_price = (int)item.Trade.Price,
                    m_stack = (int)item.Trade.Stack,
                    m_requiredGlobalKey = item.Trade.RequiredGlobalKey ?? ""
                });
            }
        }
    }
}
