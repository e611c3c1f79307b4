using System.Linq;
using UnityEngine;

namespace LocationFinder;

public static class SpriteManager
{
    /// <summary>
    /// Looks among the game's loaded sprites, such as the map icons, for one of that name.
    /// </summary>
    public static bool TryGetSprite(string name, out Sprite sprite)
    {
        sprite = Resources.FindObjectsOfTypeAll<Sprite>().FirstOrDefault(s => s.name == name)!;
        return sprite != null;
    }
}
