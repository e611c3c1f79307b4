// Stand-in for the game Valheim: the members the plug-in uses, named as the game names them, with the
// game's plain behaviour. Methods that the plug-in patches with Harmony are never inlined, so every
// call reaches the patch.
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZNetScene
{
    public static ZNetScene instance = null!;
    public List<GameObject> m_prefabs = new();
    private readonly Dictionary<string, GameObject> m_namedPrefabs = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs) m_namedPrefabs[prefab.name] = prefab;
    }

    public GameObject GetPrefab(string name) => m_namedPrefabs.GetValueOrDefault(name)!;
}

public class ZNetView : MonoBehaviour
{
    private bool m_owner = true;

    public bool IsOwner() => m_owner;
    public void ClaimOwnership() => m_owner = true;
    public void Destroy() => Object.Destroy(gameObject);
}

public static class ZNet
{
    public static bool m_isServer = true;
}

/// <summary>One process: a call to any peer reaches the handlers registered here.</summary>
public class ZRoutedRpc
{
    public static ZRoutedRpc instance = null!;
    public const long Everybody = 0L;
    private readonly long m_id = 1L;
    private readonly Dictionary<string, Action<long, object[]>> m_functions = new();

    public void Register<T>(string name, Action<long, T> f) => m_functions[name] = (sender, args) => f(sender, (T)args[0]);

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        // A package crosses the wire as its bytes.
        object[] received = parameters.Select(p => p is ZPackage pkg ? new ZPackage(pkg.GetArray()) : p).ToArray();
        if (m_functions.TryGetValue(methodName, out var function)) function(m_id, received);
    }
}

public class ZPackage
{
    private readonly MemoryStream m_stream = new();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this()
    {
        m_writer.Write(data);
        m_stream.Position = 0;
    }

    public void Write(int data) => m_writer.Write(data);
    public void Write(float data) => m_writer.Write(data);
    public void Write(string data) => m_writer.Write(data);

    public void Write(Vector3 v)
    {
        m_writer.Write(v.x);
        m_writer.Write(v.y);
        m_writer.Write(v.z);
    }

    public int ReadInt() => m_reader.ReadInt32();
    public float ReadSingle() => m_reader.ReadSingle();
    public string ReadString() => m_reader.ReadString();
    public Vector3 ReadVector3() => new(m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle());

    public byte[] GetArray()
    {
        m_writer.Flush();
        return m_stream.ToArray();
    }
}

public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class ZoneSystem
{
    public static ZoneSystem instance = null!;
    public Dictionary<Vector2i, LocationInstance> m_locationInstances = new();
    public float m_waterLevel;
    /// <summary>The world's terrain: ground height at a point; flat at 0 unless the host shapes it.</summary>
    public Func<Vector3, float> m_terrain = _ => 0f;

    public class ZoneLocation
    {
        public string m_prefabName = "";
        public float m_exteriorRadius;
    }

    public struct LocationInstance
    {
        public ZoneLocation m_location;
        public Vector3 m_position;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() => instance = this;

    /// <summary>The game sends the peer its location icons here; the stand-in has none of its own.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SendLocationIcons(long peer) { }

    public float GetGroundHeight(Vector3 p) => m_terrain(p);
}

public class Character : MonoBehaviour
{
    public float m_health = 100f;

    public bool IsDead() => m_health <= 0f;
    public Vector3 GetCenterPoint() => transform.position + Vector3.up;
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite? m_icon;
    protected Character m_character = null!;

    public virtual void Setup(Character character) => m_character = character;
    public virtual void UpdateStatusEffect(float dt) { }
    /// <summary>The game shows the time left of an effect that runs out; an equipped ring's has none.</summary>
    public virtual string GetIconText() => "";
    public virtual void Stop() { }
}

public class EffectList
{
    public EffectData[] m_effectPrefabs = [];

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot) =>
        m_effectPrefabs.Where(e => e.m_enabled && e.m_prefab != null)
            .Select(e => Object.Instantiate(e.m_prefab, basePos, baseRot)).ToArray();

    public class EffectData
    {
        public GameObject m_prefab = null!;
        public bool m_enabled;
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    public class ItemData
    {
        public SharedData m_shared = new();

        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public Sprite[] m_icons = [];
            public StatusEffect? m_equipStatusEffect;
        }
    }
}

public class ObjectDB
{
    public static ObjectDB instance = null!;
    public List<GameObject> m_items = new();
    public List<Recipe> m_recipes = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() => instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other)
    {
        m_items = other.m_items.ToList();
        m_recipes = other.m_recipes.ToList();
    }

    public GameObject GetItemPrefab(string name) => m_items.FirstOrDefault(item => item.name == name)!;
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item = null!;
    public int m_amount = 1;
    public CraftingStation? m_craftingStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = [];
}

public class Piece : MonoBehaviour
{
    public class Requirement
    {
        public ItemDrop m_resItem = null!;
        public int m_amount = 1;
    }
}

public class CraftingStation : MonoBehaviour
{
}

public class Trader : MonoBehaviour
{
    public List<TradeItem> m_items = new();

    public class TradeItem
    {
        public ItemDrop m_prefab = null!;
        public int m_stack = 1;
        public int m_price = 100;
        public string m_requiredGlobalKey = "";
    }
}

public class Minimap
{
    public static Minimap instance = null!;
    public List<PinData> m_pins = new();

    public class PinData
    {
        public Vector3 m_pos;
    }
}

public class Localization
{
    public static Localization instance { get; } = new();
    private readonly Dictionary<string, string> m_words = new();

    public void AddWord(string key, string text) => m_words[key] = text;

    /// <summary>Replaces each $key with its word; a key with no word stays as it is.</summary>
    public string Localize(string text) =>
        Regex.Replace(text, @"\$(\w+)", m => m_words.GetValueOrDefault(m.Groups[1].Value) ?? m.Value);
}

public static class Utils
{
    public static float DistanceXZ(Vector3 v0, Vector3 v1) => MathF.Sqrt((v1.x - v0.x) * (v1.x - v0.x) + (v1.z - v0.z) * (v1.z - v0.z));
}
