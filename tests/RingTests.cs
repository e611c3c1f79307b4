/*
 * Checks the sixteen ring items the mod adds: their localized name and description, their forge
 * recipes, the three Hildir sells, and the icons rebuilt at each start.
 */
using Xunit;

namespace Tests;

public class RingTests
{
    private static ItemDrop Ring(string prefab) => ObjectDB.instance.GetItemPrefab(prefab).GetComponent<ItemDrop>();

    [Fact]
    public void SixteenRingsAreCraftedAtTheForge()
    {
        Game.Start("player 0 0 0");

        Assert.Equal(16, ObjectDB.instance.m_items.Count(i => i.name.EndsWith("Ring_RS")));
        ItemDrop memorial = Ring("MemorialRing_RS");
        Assert.Equal("Memorial Ring", Localization.instance.Localize(memorial.m_itemData.m_shared.m_name));
        Assert.Equal("A tribute to warriors lost to time.", Localization.instance.Localize(memorial.m_itemData.m_shared.m_description));

        Recipe[] recipes = ObjectDB.instance.m_recipes.Where(r => r.m_item.name.EndsWith("Ring_RS")).ToArray();
        Assert.Equal(16, recipes.Length);
        Assert.All(recipes, r => Assert.Equal(("forge", 1), (r.m_craftingStation!.name, r.m_minStationLevel)));
        Recipe recipe = recipes.Single(r => r.m_item == memorial);
        // Resources keep recipe order, and the Ruby entry is the game's own Ruby prefab.
        Assert.Equal([("AncientCoin", 20), ("Ruby", 5)], recipe.m_resources.Select(r => (r.m_resItem.name, r.m_amount)));
        Assert.Same(ObjectDB.instance.GetItemPrefab("Ruby"), recipe.m_resources[1].m_resItem.gameObject);
    }

    [Fact]
    public void HildirSellsThreeRingsOnce()
    {
        Game.Start("player 0 0 0");
        // Starting twice still leaves exactly three trade entries, so the rings are not added
        // again.
        Game.Start("player 0 0 0");

        List<Trader.TradeItem> sold = ZNetScene.instance.GetPrefab("Hildir").GetComponent<Trader>().m_items;
        Assert.Equal(["BrennaRing_RS", "CultistRing_RS", "TowerRing_RS"], sold.Select(t => t.m_prefab.name));
        // Each costs 1500 for a stack of one and requires the HildirMap global key.
        Assert.All(sold, t => Assert.Equal((1500, 1, "HildirMap"), (t.m_price, t.m_stack, t.m_requiredGlobalKey)));
    }

    [Fact]
    public void EachMainMenuGivesEveryRingAFreshIcon()
    {
        Game.Start("player 0 0 0");
        UnityEngine.Sprite before = Ring("TowerRing_RS").m_itemData.m_shared.m_icons[0];
        // The second start gives a new sprite, shared by the equip status effect and 64 by 64
        // pixels.
        Game.Start("player 0 0 0");

        ItemDrop.ItemData.SharedData shared = Ring("TowerRing_RS").m_itemData.m_shared;
        Assert.NotSame(before, shared.m_icons[0]);
        Assert.Same(shared.m_icons[0], shared.m_equipStatusEffect!.m_icon);
        Assert.Equal((64, 64), (shared.m_icons[0].texture.width, shared.m_icons[0].texture.height));
    }
}
