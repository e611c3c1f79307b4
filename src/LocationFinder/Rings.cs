/*
 * Defines the location-finding rings. Each setup method builds an item from the
 * location_finder_bundle with a Forge recipe and attaches a new SE_LocationFinder as its equip
 * status effect, setting the target location prefab, map sprite and localized name and tooltip.
 * After creating the rings, Setup collects the target name of every registered item carrying such
 * an effect into locationNames. IsLocationTargeted checks that list when LocationTools filters
 * locations, so Setup has to run before any lookup. A postfix on ObjectDB.CopyOtherDB calls
 * Snapshot on every registered item.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using ItemManager;
using UnityEngine;

namespace LocationFinder;

// The game has a Trader class of its own in the global namespace, which would hide ItemManager's.
using Trader = ItemManager.Trader;

public static class Rings
{
    /// <summary>
    /// Empty until Setup runs, so before then no location counts as targeted and LocationTools
    /// sends and finds nothing.
    /// </summary>
    public static List<string> locationNames = new();
    /// <summary>
    /// Order matters: the ring setups come first, then the orb prefab and the shared "No Target"
    /// text, and then the scan. The scan reads the equip effects, so it has to follow the calls
    /// that attach them.
    /// </summary>
    public static void Setup()
    {
        SetupTempleRing();
        SetupTraderRing();
        SetupHildirRing();
        SetupWitchRing();
        SetupElderRing();
        SetupBonemassRing();
        SetupDragonRing();
        SetupGoblinRing();
        SetupQueenRing();
        SetupFaderRing();
        SetupFimbulRing();
        SetupPotentialRing();
        SetupMemorialRing();
        SetupBrennaRing();
        SetupCultistRing();
        SetupTowerRing();
        PrefabManager.RegisterPrefab(SE_LocationFinder.OrbPrefab);

        new LocalizeKey("$se_no_target").English("No Target");
        
        foreach (Item item in Item.registeredItems)
        {
            ItemDrop drop = item.Prefab.GetComponent<ItemDrop>();
            // Items whose equip effect is another type, or absent, are skipped; only
            // SE_LocationFinder effects add a name.
            if (drop.m_itemData.m_shared.m_equipStatusEffect is SE_LocationFinder se_LocationFinder)
            {
                locationNames.Add(se_LocationFinder.m_targetLocationName);
            }
        }
    }

    /// <summary>
    /// Exact, case-sensitive List.Contains over the collected names. LocationTools calls it once
    /// per location instance when filtering.
    /// </summary>
    public static bool IsLocationTargeted(string locationName) => locationNames.Contains(locationName);

    /// <summary>
    /// Pattern shared by every ring below: the prefab name determines the localization keys. For
    /// TempleRing_RS the name key is built from "$se_templering_rs_name" and the tooltip key from
    /// "$se_templering_rs_tooltip". m_name and m_tooltip store "$" plus each LocalizeKey's Key.
    /// This ring's only cost is 50 Coins, and it targets StartTemple.
    /// </summary>
    private static void SetupTempleRing()
    {
        // The first argument is the asset bundle and the second the prefab inside it; every ring
        // loads from the same bundle.
        Item item = new Item("location_finder_bundle", "TempleRing_RS");
        item.Name.English("Forsaken Ring");
        item.Description.English("A forgotten blessing from the dawn of your journey.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Coins", 50);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        // The object name is separate from the display name in m_name. Each of the sixteen rings
        // gives its effect a different one.
        statusEffect.name = "SE_LocationFinder_Temple";
        // Must equal the location prefab name exactly, because TryGetNearestLocation compares it
        // with == and IsLocationTargeted with Contains.
        statusEffect.m_targetLocationName = "StartTemple";
        // Every ring reuses this same effect name for its spawn effects.
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Temple").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja's blessing reveals the way to the Forsaken Altar.").Key;
        // The sprite is picked per ring; several rings share one, so the sprite alone does not
        // identify the target.
        statusEffect.m_spriteId = "mapicon_start";
    
        // Setup reads this field later to collect the target name; a ring that skipped this
        // assignment would never be listed as targeted.
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets NorthMemorialPlace. Its Forge recipe is 20 AncientCoin and 5 Ruby, with no Coins.
    /// </summary>
    private static void SetupMemorialRing()
    {
        Item item = new Item("location_finder_bundle", "MemorialRing_RS");
        item.Name.English("Memorial Ring");
        item.Description.English("A tribute to warriors lost to time.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("AncientCoin", 20);
        item.RequiredItems.Add("Ruby", 5);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Memorial";
        statusEffect.m_targetLocationName = "NorthMemorialPlace";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Memorial").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja guides you to the forgotten warriors' resting place.").Key;
        statusEffect.m_spriteId = "mapicon_memorialplace";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// First of three rings that also carry a Trade entry. Hildir sells it for 1500, gated on the
    /// HildirMap global key, alongside a Forge recipe of 2 Bronze and 5 Ruby. It targets
    /// Hildir_crypt.
    /// </summary>
    private static void SetupBrennaRing()
    {
        Item item = new Item("location_finder_bundle", "BrennaRing_RS");
        item.Name.English("Brenna's Ring");
        item.Description.English("An ember that refuses to perish.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Bronze", 2);
        item.RequiredItems.Add("Ruby", 5);
        // The alias at the top of the file makes this the ItemManager Trader rather than the
        // game's own class.
        item.Trade.Trader = Trader.Hildir;
        item.Trade.Price = 1500;
        item.Trade.RequiredGlobalKey = "HildirMap";
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Brenna";
        statusEffect.m_targetLocationName = "Hildir_crypt";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Brenna").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja's blessing reveals the way to Brenna's crypt.").Key;
        // Brenna, Cultist and Tower all use mapicon_hildir1 but target different locations.
        statusEffect.m_spriteId = "mapicon_hildir1";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Same Hildir trade terms as the Brenna ring. It targets Hildir_cave and is crafted from 2
    /// Silver and 5 Crystal.
    /// </summary>
    private static void SetupCultistRing()
    {
        Item item = new Item("location_finder_bundle", "CultistRing_RS");
        item.Name.English("Crystal Ring");
        item.Description.English("A chilling relic touched by forbidden magic.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Silver", 2);
        item.RequiredItems.Add("Crystal", 5);
        item.Trade.Trader = Trader.Hildir;
        item.Trade.Price = 1500;
        item.Trade.RequiredGlobalKey = "HildirMap";
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_FrostCultist";
        statusEffect.m_targetLocationName = "Hildir_cave";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Geirrhafa").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja's blessing reveals the way to Geirrhafa's lair.").Key;
        statusEffect.m_spriteId = "mapicon_hildir1";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Last of the Hildir-traded rings, with the same price and key. It targets
    /// Hildir_plainsfortress and is crafted from 2 BlackMetal and 5 Ruby, the King's Ring recipe
    /// minus its 100 Coins.
    /// </summary>
    private static void SetupTowerRing()
    {
        Item item = new Item("location_finder_bundle", "TowerRing_RS");
        item.Name.English("Tower's Ring");
        item.Description.English("A crude trophy of the fuling warlords.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("BlackMetal", 2);
        item.RequiredItems.Add("Ruby", 5);
        item.Trade.Trader = Trader.Hildir;
        item.Trade.Price = 1500;
        item.Trade.RequiredGlobalKey = "HildirMap";
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_GoblinTower";
        statusEffect.m_targetLocationName = "Hildir_plainsfortress";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Tower").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja's blessing reveals the way to the goblin fortress.").Key;
        statusEffect.m_spriteId = "mapicon_hildir1";
    
        shared.m_equipStatusEffect = statusEffect;
    }
    
    /// <summary>
    /// Targets GoblinKing with mapicon_boss. Seven rings share that sprite: this one, Fimbul,
    /// Fader, Bonemass, Queen, Dragon and Elder.
    /// </summary>
    private static void SetupGoblinRing()
    {
        Item item = new Item("location_finder_bundle", "GoblinRing_RS");
        item.Name.English("King's Ring");
        item.Description.English("A crownless king still calls from beyond.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("BlackMetal", 2);
        item.RequiredItems.Add("Ruby", 5);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_GoblinKing";
        statusEffect.m_targetLocationName = "GoblinKing";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Yagluth").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja reveals the way to Yagluth's altar.").Key;
        statusEffect.m_spriteId = "mapicon_boss";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets DN_Bossroom. Its recipe is 2 Gold, 5 AncientCoin and 100 Coins.
    /// </summary>
    private static void SetupFimbulRing()
    {
        Item item = new Item("location_finder_bundle", "FimbulRing_RS");
        item.Name.English("Frostbound Ring");
        item.Description.English("An icy omen from the frozen north.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Gold", 2);
        item.RequiredItems.Add("AncientCoin", 5);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_FrozenKing";
        statusEffect.m_targetLocationName = "DN_Bossroom";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Kall").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja reveals the way to Kall's lair.").Key;
        statusEffect.m_spriteId = "mapicon_boss";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets AncientUpgradeStation. TryGetNearestLocation picks the closest instance with that
    /// name, so the ring points at whichever such station is nearest the given position.
    /// </summary>
    private static void SetupPotentialRing()
    {
        Item item = new Item("location_finder_bundle", "PotentialRing_RS");
        item.Name.English("Smith's Ring");
        item.Description.English("An echo of forgotten craftsmanship.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Bronze", 2);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Potential";
        statusEffect.m_targetLocationName = "AncientUpgradeStation";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Forge").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja guides you to the nearest Ancient Forge.").Key;
        statusEffect.m_spriteId = "mapicon_upgradestation";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets FaderLocation. Its recipe is 2 FlametalNew, 5 Ruby and 100 Coins.
    /// </summary>
    private static void SetupFaderRing()
    {
        Item item = new Item("location_finder_bundle", "FaderRing_RS");
        item.Name.English("Ashen Ring");
        item.Description.English("A fading ember from a forgotten age.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("FlametalNew", 2);
        item.RequiredItems.Add("Ruby", 5);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Fader";
        statusEffect.m_targetLocationName = "FaderLocation";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Fader").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja reveals the way to Fader's lair.").Key;
        statusEffect.m_spriteId = "mapicon_boss";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets the Bonemass location prefab. It is one of only two rings with four ingredients; the
    /// Queen ring is the other.
    /// </summary>
    private static void SetupBonemassRing()
    {
        Item item = new Item("location_finder_bundle", "BonemassRing_RS");
        item.Name.English("Sunken Ring");
        item.Description.English("Forged in the foul depths of the swamp.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Iron", 2);
        item.RequiredItems.Add("WitheredBone", 5);
        item.RequiredItems.Add("Ooze", 5);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Bonemass";
        statusEffect.m_targetLocationName = "Bonemass";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Bonemass").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja reveals the way to Bonemass's altar.").Key;
        statusEffect.m_spriteId = "mapicon_boss";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets Mistlands_DvergrBossEntrance1 by exact name. IsLocationTargeted does no prefix
    /// matching, so location prefabs with other suffixes are neither sent nor found.
    /// </summary>
    private static void SetupQueenRing()
    {
        Item item = new Item("location_finder_bundle", "QueenRing_RS");
        item.Name.English("Dverger Ring");
        item.Description.English("Crafted by hands that mastered the mysteries of the mist.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("BlackMarble", 5);
        item.RequiredItems.Add("Eitr", 2);
        item.RequiredItems.Add("Copper", 5);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Queen";
        statusEffect.m_targetLocationName = "Mistlands_DvergrBossEntrance1";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("The Queen").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja reveals the way to the Queen's lair.").Key;
        statusEffect.m_spriteId = "mapicon_boss";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets Dragonqueen. Its recipe is 2 Silver, 5 Obsidian and 100 Coins.
    /// </summary>
    private static void SetupDragonRing()
    {
        Item item = new Item("location_finder_bundle", "DragonRing_RS");
        item.Name.English("Dragon Ring");
        item.Description.English("A chilling whisper carried on mountain winds.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Silver", 2);
        item.RequiredItems.Add("Obsidian", 5);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Moder";
        statusEffect.m_targetLocationName = "Dragonqueen";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Moder").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja reveals the way to Moder's altar.").Key;
        statusEffect.m_spriteId = "mapicon_boss";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets Vendor_BlackForest. The nearest-merchant behaviour the tooltip describes comes from
    /// TryGetNearestLocation choosing by XZ distance among locations with that prefab name.
    /// </summary>
    private static void SetupTraderRing()
    {
        Item item = new Item("location_finder_bundle", "TraderRing_RS");
        item.Name.English("Trader Ring");
        item.Description.English("A glimmer of gold guides the way to fortune.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Copper", 2);
        item.RequiredItems.Add("Ruby", 1);
        item.RequiredItems.Add("Coins", 50);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Haldor";
        statusEffect.m_targetLocationName = "Vendor_BlackForest";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Trader").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja guides you to the nearest wandering merchant.").Key;
        statusEffect.m_spriteId = "mapicon_trader";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets Hildir_camp with its own mapicon_hildir sprite, unlike the three Hildir-sold rings
    /// that use mapicon_hildir1. This ring is crafted only, with no Trade entry.
    /// </summary>
    private static void SetupHildirRing()
    {
        Item item = new Item("location_finder_bundle", "HildirRing_RS");
        item.Name.English("Tailor's Ring");
        item.Description.English("Woven with threads of distant lands.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Bronze", 2);
        item.RequiredItems.Add("FreezeGland", 3);
        item.RequiredItems.Add("Coins", 100);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Hildir";
        statusEffect.m_targetLocationName = "Hildir_camp";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Tailor").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja guides you to the nearest tailor's camp.").Key;
        statusEffect.m_spriteId = "mapicon_hildir";
    
        shared.m_equipStatusEffect = statusEffect;
    }
    
    /// <summary>
    /// Targets BogWitch_Camp. Its recipe is 2 Iron, 5 Amber and 100 Coins.
    /// </summary>
    private static void SetupWitchRing()
    {
        Item item = new Item("location_finder_bundle", "WitchRing_RS");
        item.Name.English("Witch's Ring");
        item.Description.English("An ancient charm steeped in forbidden knowledge.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Iron", 2);
        item.RequiredItems.Add("Amber", 5);
        item.RequiredItems.Add("Coins", 100);
        
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
        
        statusEffect.name = "SE_LocationFinder_BogWitch";
        statusEffect.m_targetLocationName = "BogWitch_Camp";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Witch").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja guides you to the nearest Bog Witch.").Key;
        statusEffect.m_spriteId = "mapicon_bogwitch_camp";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    /// <summary>
    /// Targets GDKing. Like the Memorial ring and the three Hildir-sold rings, it needs no Coins;
    /// its recipe is 2 Tin, 1 Ectoplasm and 5 BoneFragments.
    /// </summary>
    private static void SetupElderRing()
    {
        Item item = new Item("location_finder_bundle", "ElderRing_RS");
        item.Name.English("Ancient Ring");
        item.Description.English("A whisper from the roots of the ancient forest.");
        item.Crafting.Add(CraftingTable.Forge, 1);
        item.RequiredItems.Add("Tin", 2);
        item.RequiredItems.Add("Ectoplasm", 1);
        item.RequiredItems.Add("BoneFragments", 5);
    
        ItemDrop.ItemData.SharedData shared = item.Prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        SE_LocationFinder statusEffect = ScriptableObject.CreateInstance<SE_LocationFinder>();
    
        statusEffect.name = "SE_LocationFinder_Elder";
        statusEffect.m_targetLocationName = "GDKing";
        statusEffect.m_spawnEffects = new EffectListRef("sfx_demister_start");
        statusEffect.m_name = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_name").English("Elder").Key;
        statusEffect.m_tooltip = "$" + new LocalizeKey("$se_" + item.Prefab.name.ToLower() + "_tooltip").English("Freyja reveals the way to the Elder's altar.").Key;
        statusEffect.m_spriteId = "mapicon_boss";
    
        shared.m_equipStatusEffect = statusEffect;
    }

    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
    private static class ObjectDB_CopyOtherDB
    {
        /// <summary>
        /// Runs after ObjectDB.CopyOtherDB and calls Snapshot with camera distance 1.3 and rotation
        /// Euler(-100, 0, 180). It covers every item in Item.registeredItems, not only the rings
        /// set up above.
        /// </summary>
        private static void Postfix(ObjectDB __instance)
        {
            foreach (Item item in Item.registeredItems)
            {
                item.Snapshot(cameraDistance: 1.3f, rotation: Quaternion.Euler(-100, 0, 180));
            }
        }
    }
}
