using System.IO;
using UnityEngine;

namespace LocationFinder;

public static class IconExport
{
    /// <summary>
    /// Writes the sprite's pixels to folder/name.png.
    /// </summary>
    public static void ExportSprite(Sprite sprite, string folder, string name) =>
        File.WriteAllBytes(Path.Combine(folder, name + ".png"), sprite.texture.EncodeToPNG());
}
