// Stand-in for the host: BepInEx loading a plug-in, and the game starting a world in its own order,
// with the game's prefabs that mods look up, the player's status effects and the engine's frame step.
using System.Globalization;
using System.Reflection;
using BepInEx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs;

public static class Host
{
    /// <summary>Resources the game has as items, among them every one a ring's recipe names.</summary>
    private static readonly string[] s_resources =
    [
        "Coins", "AncientCoin", "Ruby", "Bronze", "Silver", "Crystal", "BlackMetal", "Gold", "FlametalNew", "Iron",
        "WitheredBone", "Ooze", "BlackMarble", "Eitr", "Copper", "Obsidian", "FreezeGland", "Amber", "Tin",
        "Ectoplasm", "BoneFragments"
    ];

    private static readonly string[] s_mapIcons =
    [
        "mapicon_start", "mapicon_trader", "mapicon_hildir", "mapicon_hildir1", "mapicon_bogwitch_camp",
        "mapicon_boss", "mapicon_memorialplace", "mapicon_upgradestation"
    ];

    private static List<GameObject>? s_prefabs;

    /// <summary>BepInEx: a GameObject gets the plug-in's component, whose Awake runs.</summary>
    public static BaseUnityPlugin LoadPlugin(Assembly assembly)
    {
        Type plugin = assembly.GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
        return (BaseUnityPlugin)new GameObject("BepInEx_Manager").AddComponent(plugin);
    }

    /// <summary>
    /// The main menu, then a world from its text: a line a thing, "name x y z [radius]", where
    /// "player" places the player, "pin" a map pin and any other name a location of that prefab.
    /// Returns the spawned player.
    /// </summary>
    public static Character StartWorld(string world)
    {
        s_prefabs ??= GamePrefabs();
        List<GameObject> items = s_prefabs.Where(p => p.GetComponent<ItemDrop>() != null).ToList();
        new ObjectDB().CopyOtherDB(new ObjectDB { m_items = items });

        new ZNetScene { m_prefabs = s_prefabs.ToList() }.Awake();
        new ObjectDB { m_items = items }.Awake();
        ZRoutedRpc.instance = new ZRoutedRpc();
        var zoneSystem = new ZoneSystem();
        var pins = new List<Minimap.PinData>();
        Vector3 spawn = Vector3.zero;
        foreach (string line in world.Split('\n'))
        {
            string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 4) continue;
            float[] numbers = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            var position = new Vector3(numbers[0], numbers[1], numbers[2]);
            if (words[0] == "player") spawn = position;
            else if (words[0] == "pin") pins.Add(new Minimap.PinData { m_pos = position });
            else
                zoneSystem.m_locationInstances[new Vector2i(zoneSystem.m_locationInstances.Count, 0)] = new ZoneSystem.LocationInstance
                {
                    m_location = new ZoneSystem.ZoneLocation { m_prefabName = words[0], m_exteriorRadius = numbers.ElementAtOrDefault(3) },
                    m_position = position
                };
        }
        zoneSystem.Start();
        zoneSystem.SendLocationIcons(ZRoutedRpc.Everybody);
        Minimap.instance = new Minimap { m_pins = pins };

        Character player = new GameObject("Player").AddComponent<Character>();
        player.transform.position = spawn;
        return player;
    }

    /// <summary>Equipping an item adds a copy of its equip status effect to the player; null for no such item.</summary>
    public static StatusEffect? Equip(Character player, string itemName)
    {
        StatusEffect? effect = ObjectDB.instance.GetItemPrefab(itemName)?.GetComponent<ItemDrop>().m_itemData.m_shared.m_equipStatusEffect;
        if (effect == null) return null;
        StatusEffect copy = Object.Instantiate(effect);
        copy.Setup(player);
        return copy;
    }

    /// <summary>A frame: the worn effect updates, then every live behaviour's Update runs.</summary>
    public static void Step(StatusEffect effect, float dt)
    {
        effect.UpdateStatusEffect(dt);
        Time.deltaTime = dt;
        foreach (MonoBehaviour behaviour in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
        {
            if (behaviour != null && behaviour.gameObject.activeInHierarchy) behaviour.SendMessage("Update");
        }
    }

    public static void Unequip(StatusEffect effect) => effect.Stop();

    private static List<GameObject> GamePrefabs()
    {
        var prefabs = new List<GameObject>();
        GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            prefabs.Add(prefab);
            return prefab;
        }

        Prefab("forge").AddComponent<CraftingStation>();
        Prefab("Hildir").AddComponent<Trader>();
        GameObject crow = Prefab("Crow");
        var model = new GameObject("Model");
        model.transform.SetParent(crow.transform);
        model.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = "crow" };
        Animator animator = model.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "crow" };
        animator.avatar = new Avatar { name = "crow" };
        Prefab("sfx_demister_start");
        foreach (string resource in s_resources) Prefab(resource).AddComponent<ItemDrop>().m_itemData.m_shared.m_name = "$item_" + resource.ToLower();
        foreach (string icon in s_mapIcons) new Sprite().name = icon;
        return prefabs;
    }
}
