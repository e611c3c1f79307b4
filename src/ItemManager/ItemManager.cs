using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using JetBrains.Annotations;

namespace ItemManager;

/// <summary>
/// Attribute holding an internal name string.
/// </summary>
public class InternalName : Attribute
{
    public readonly string internalName;
    public InternalName(string internalName) => this.internalName = internalName;
}

[PublicAPI]
public class RequiredResourceList
{
    public readonly List<Requirement> Requirements = new List<Requirement>();
    public bool Free = false;

    /// <summary>
    /// Each call appends, so adding the same item twice creates two entries.
    /// </summary>
    public void Add(string itemName, int amount, int quality = 0) =>
        Requirements.Add(new Requirement { itemName = itemName, amount = amount, quality = quality });

    /// <summary>
    /// The amount comes from the config entry instead of a fixed number.
    /// </summary>
    public void Add(string itemName, ConfigEntry<int> amountConfig, int quality = 0) =>
        Requirements.Add(new Requirement { itemName = itemName, amountConfig = amountConfig, quality = quality });
}

[PublicAPI]
public class CraftingStationList
{
    public readonly List<CraftingStationConfig> Stations = new List<CraftingStationConfig>();

    public void Add(CraftingTable table, int level) =>
        Stations.Add(new CraftingStationConfig { Table = table, level = level });

    /// <summary>
    /// A string station is stored as CraftingTable.Custom with its name kept separately.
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
    /// Defaults to a price of 0 and a stack of 1.
    /// </summary>
    public uint Price = 0u;
    public uint Stack = 1u;
    public string? RequiredGlobalKey = null;
    public string BuyKey = "";
    public string Name = "";
    public string Tooltip = "";
}

[PublicAPI]
public class DropTargets
{
    public readonly List<DropTarget> Drops = new List<DropTarget>();

    /// <summary>
    /// If max is null it equals min, so Add("X", 0.5f, 2) always drops exactly 2.
    /// </summary>
    public void Add(string creatureName, float chance, int min = 1, int? max = null, bool levelMultiplier = true)
    {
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
