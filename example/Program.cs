// The start: plays the host's part (BepInEx loads the plug-in, the game starts a world and the
// player wears a ring) and prints what happens.
// Usage: dotnet run --project example -- <world file> <ring prefab> <seconds>
using System.Globalization;
using ItemManager;
using LocationFinder;
using Stubs;
using UnityEngine;

if (args.Length < 3)
{
    Console.WriteLine("usage: dotnet run --project example -- <world file> <ring prefab> <seconds>");
    return 1;
}

Host.LoadPlugin(typeof(LocationFinderPlugin).Assembly);
Character player = Host.StartWorld(File.ReadAllText(args[0]));

Console.WriteLine("Rings:");
List<Trader.TradeItem> hildirSells = ZNetScene.instance.GetPrefab("Hildir").GetComponent<Trader>().m_items;
foreach (Item item in Item.registeredItems)
{
    ItemDrop drop = item.Prefab.GetComponent<ItemDrop>();
    Recipe recipe = ObjectDB.instance.m_recipes.First(r => r.m_item == drop);
    string resources = string.Join(", ", recipe.m_resources.Select(r => $"{r.m_resItem.name} x{r.m_amount}"));
    Trader.TradeItem? trade = hildirSells.FirstOrDefault(t => t.m_prefab == drop);
    Console.WriteLine($"  {drop.name}: {Localization.instance.Localize(drop.m_itemData.m_shared.m_name)}"
                      + $" | {recipe.m_craftingStation?.name} level {recipe.m_minStationLevel}: {resources}"
                      + (trade == null ? "" : $" | Hildir sells it for {trade.m_price} once {trade.m_requiredGlobalKey} is set"));
}

if (Host.Equip(player, args[1]) is not SE_LocationFinder effect)
{
    Console.WriteLine($"Unknown ring: {args[1]}");
    return 1;
}

Console.WriteLine($"Equipped {args[1]}: {Localization.instance.Localize(effect.m_tooltip)}");
float seconds = float.Parse(args[2], CultureInfo.InvariantCulture);
const float dt = 0.05f;
for (int frame = 1; frame <= (int)Math.Round(seconds / dt); frame++)
{
    Host.Step(effect, dt);
    if (frame % 20 != 0) continue;
    GuideOrb? orb = Resources.FindObjectsOfTypeAll<GuideOrb>().FirstOrDefault();
    string guide = "no guide";
    if (orb != null && LocationTools.TryGetNearestLocation(player.transform.position, effect.m_targetLocationName, out LocationData target))
        guide = $"guide at {orb.transform.position}, {Utils.DistanceXZ(orb.transform.position, target.position):F1} m from {target.prefabName} {target.position}";
    Console.WriteLine($"{frame * dt,3:F0}s  icon text: {effect.GetIconText(),-9} icon: {effect.m_icon?.name,-16} {guide}");
}

Host.Unequip(effect);
Console.WriteLine($"Unequipped: {Resources.FindObjectsOfTypeAll<GuideOrb>().Length} guides left");
return 0;
