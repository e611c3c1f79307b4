/*
 * Resolves named effect prefabs into EffectList objects once the game's prefab registry exists.
 * Constructing an EffectListRef adds it to a shared static list, and that first use of
 * EffectListManager runs its static constructor, which patches ZNetScene.Awake. After each Awake,
 * the postfix calls Load on every registered ref. Each EffectRef then looks up its prefab, and
 * only the prefabs that were found are copied into the list's effect array.
 */
using System.Collections.Generic;
using HarmonyLib;

namespace LocationFinder;

public class EffectListRef
{
    public readonly EffectRef[] m_effectRefs;

    /// <summary>
    /// Returns the same EffectList instance that Load fills in later, so code holding the converted
    /// value sees the prefabs once ZNetScene has awoken.
    /// </summary>
    public static implicit operator EffectList(EffectListRef elf) => elf.m_effectList;

    public readonly EffectList m_effectList = new();

    public EffectListRef(params string[] effectNames)
    {
        var tempEffectRefs = new List<EffectRef>();
        foreach (var effectName in effectNames)
        {
            tempEffectRefs.Add(new EffectRef(effectName));
        }

        m_effectRefs = tempEffectRefs.ToArray();
        // Registering here is what lets the Awake postfix reach this list; a ref made after that
        // Awake has run is not loaded until the next one.
        EffectListManager.m_effectListRefs.Add(this);
    }

    public EffectListRef(params EffectRef[] effectRefs)
    {
        m_effectRefs = effectRefs;
        EffectListManager.m_effectListRefs.Add(this);
    }

    public void Load()
    {
        var effectData = new List<EffectList.EffectData>();
        foreach (var effectRef in m_effectRefs)
        {
            effectRef.Load();
            // Names that did not resolve are dropped, so three names with one unknown produce an
            // array of two effects.
            if (!effectRef.m_isValid) continue;
            effectData.Add(effectRef.m_data);
        }
        m_effectList.m_effectPrefabs = effectData.ToArray();
    }
}

/// <summary>
/// A prefab by name, looked up in ZNetScene when Load runs.
/// </summary>
public class EffectRef
{
    public readonly string m_prefabName;
    public EffectList.EffectData m_data = new();
    public bool m_isValid;

    public EffectRef(string prefabName) => m_prefabName = prefabName;

    /// <summary>
    /// Builds fresh data on every call, so a later ZNetScene.Awake looks the prefab up again
    /// instead of keeping an old reference.
    /// </summary>
    public void Load()
    {
        m_data = new EffectList.EffectData { m_prefab = ZNetScene.instance.GetPrefab(m_prefabName), m_enabled = true };
        m_isValid = m_data.m_prefab != null;
    }
}

public static class EffectListManager
{
    public static readonly List<EffectListRef> m_effectListRefs = new();

    static EffectListManager()
    {
        var harmony = LocationFinderPlugin.instance._harmony;
        harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), nameof(ZNetScene.Awake)),
            postfix: new HarmonyMethod(AccessTools.DeclaredMethod(typeof(EffectListManager),
                nameof(Patch_ZNetScene_Awake))));
    }

    public static void Patch_ZNetScene_Awake(ZNetScene __instance)
    {
        foreach (EffectListRef elf in m_effectListRefs)
        {
            elf.Load();
        }
    }
}
