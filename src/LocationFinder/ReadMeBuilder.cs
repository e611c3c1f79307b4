/*
 * Writes documentation files for the items in ItemManager.Item.registeredItems into a
 * LocationFinder folder under the BepInEx config path. The static constructor patches
 * ZNetScene.Awake so that Build runs after it. Build always writes English.yml, mapping each
 * item's name and description keys to their localized text. It then writes a Markdown table to
 * README.md only if Init was called, and it saves icon images too when Init allowed that.
 */
using System.IO;
using System.Linq;
using BepInEx;
using HarmonyLib;
using System.Text;


namespace LocationFinder;

public static class ReadMeBuilder
{
    private static bool buildReadme = false;
    private static bool exportSprites = false;
    static ReadMeBuilder()
    {
        LocationFinderPlugin.instance._harmony.Patch(
            original: AccessTools.DeclaredMethod(typeof(ZNetScene), nameof(ZNetScene.Awake)), 
            postfix: new HarmonyMethod(
                methodType: typeof(ReadMeBuilder), 
                methodName: nameof(Build)
                ));
    }

    /// <summary>
    /// Calling Init also triggers the static constructor, which installs the Awake patch.
    /// </summary>
    public static void Init(bool exportIcons = true)
    {
        buildReadme = true;
        exportSprites = exportIcons;
    }
    
    public static void ExportLocalization()
    {
        string folderPath = Path.Combine(Paths.ConfigPath, "LocationFinder");
        
        Directory.CreateDirectory(folderPath);
        
        StringBuilder sb = new StringBuilder();
        
        foreach (ItemManager.Item item in ItemManager.Item.registeredItems)
        {
            ItemDrop drop = item.Prefab.GetComponent<ItemDrop>();
            string name = drop.m_itemData.m_shared.m_name;
            string localizedName = Localization.instance.Localize(name);
            // The "$" is stripped from the key, so "$item_x" with the text "Orb" is written as
            // "item_x: Orb".
            sb.AppendLine($"{name.Replace("$", string.Empty)}: {localizedName}");
            string description = drop.m_itemData.m_shared.m_description;
            string localizedDescription = Localization.instance.Localize(description);
            sb.AppendLine($"{description.Replace("$", string.Empty)}: {localizedDescription}");
        }
        
        File.WriteAllText(Path.Combine(folderPath, "English.yml"), sb.ToString());
    }
    public static void Build()
    {
        ExportLocalization();
        BuildReadme();
    }
    public static void BuildReadme()
    {
        // Without a prior Init call, no README is written.
        if (!buildReadme) return;
        string folderPath = Path.Combine(Paths.ConfigPath, "LocationFinder");
        Directory.CreateDirectory(folderPath);
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("# LocationFinder");
        sb.AppendLine();
        sb.AppendLine("| Icon | Internal ID | Name | Description | Resources |");
        sb.AppendLine("|:---:|:---|:---|:---|:---|");

        foreach (ItemManager.Item item in ItemManager.Item.registeredItems)
        {
            ItemDrop drop = item.Prefab.GetComponent<ItemDrop>();
            string id = drop.name;
            string name = Localization.instance.Localize(drop.m_itemData.m_shared.m_name);
            string description = Localization.instance.Localize(drop.m_itemData.m_shared.m_description);
            
            string iconUrl = $"https://raw.githubusercontent.com/QuavoRia/LocationFinder/refs/heads/master/icons/{drop.name}.png";
            // Lists each requirement as name and amount, such as "Wood x 5, Stone x 2".
            string resources = string.Join(", ", item.RequiredItems.Requirements.Select(r => $"{r.itemName} x {r.amount}"));

            if (exportSprites)
            {
                // Only the item's first icon is exported, and the file is named after the prefab.
                IconExport.ExportSprite(drop.m_itemData.m_shared.m_icons[0], folderPath, drop.name);
            }
            
            sb.AppendLine($"| ![{id}]({iconUrl}) | `{id}` | {Clean(name)} | {Clean(description)} | {Clean(resources)} |");
        }
        
        File.WriteAllText(Path.Combine(folderPath, "README.md"), sb.ToString());
    }

    /// <summary>
    /// Escapes pipes so a value cannot split a table cell, removes carriage returns and turns
    /// newlines into spaces so each row stays on one line. A null or empty value becomes an empty
    /// cell.
    /// </summary>
    private static string Clean(string text) => string.IsNullOrEmpty(text) ? "" : text.Replace("|", "\\|").Replace("\r", "").Replace("\n", " ");
}
