/*
 * Keeps a list of targeted location positions and finds the nearest one with a given prefab name.
 * When the server sends location icons to a peer, a postfix packs every instance whose prefab name
 * Rings marks as targeted. It routes that package to the peer, whose handler (registered at
 * ZoneSystem start) replaces its list with it. A server whose list is still empty fills it from
 * the zone system on the first query instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace LocationFinder;

public static class LocationTools
{
    /// <summary>
    /// Returned when nothing matches; its empty name and zero position are what make
    /// TryGetNearestLocation report false.
    /// </summary>
    public static LocationData Empty = new()
    {
        prefabName = "",
        position = Vector3.zero
    };

    private static readonly List<LocationData> locations = new();

    [HarmonyPatch(typeof(ZoneSystem), nameof(ZoneSystem.Start))]
    private static class ZoneSystem_Start_Patch
    {
        private static void Postfix()
        {
            ZRoutedRpc.instance.Register<ZPackage>(nameof(RPC_LocationData), RPC_LocationData);

            LocationFinderPlugin.LogDebug("Registered RPC");
        }
    }
    
    /// <summary>
    /// Reads the exact layout the SendLocationIcons postfix writes: a count, then name, position
    /// and exterior radius per location, in that order. Changing one side alone breaks the read.
    /// Each package replaces the whole list.
    /// </summary>
    public static void RPC_LocationData(long sender, ZPackage pkg)
    {
        locations.Clear();

        int count = pkg.ReadInt();
        for (int i = 0; i < count; i++)
        {
            string prefabName = pkg.ReadString();
            Vector3 position = pkg.ReadVector3();
            float exteriorRadius = pkg.ReadSingle();

            LocationData locationData = new LocationData
            {
                prefabName = prefabName,
                position = position,
                exteriorRadius = exteriorRadius
            };

            locations.Add(locationData);
        }

        LocationFinderPlugin.LogDebug($"Received {locations.Count} location information from server");
    }
    
    [HarmonyPatch(typeof(ZoneSystem), nameof(ZoneSystem.SendLocationIcons))]
    private static class ZoneSystem_SendLocationIcons_Patch
    {
        private static void Postfix(ZoneSystem __instance, long peer)
        {
            ZPackage pkg = new ZPackage();
            // Keeps only prefab names some ring targets, so the receiving list holds just those.
            List<ZoneSystem.LocationInstance> locations = __instance.m_locationInstances.Values.Where(i => Rings.IsLocationTargeted(i.m_location.m_prefabName)).ToList();
            pkg.Write(locations.Count);
            for (int i = 0; i < locations.Count; i++)
            {
                ZoneSystem.LocationInstance locationInstance = locations[i];
                pkg.Write(locationInstance.m_location.m_prefabName);
                pkg.Write(locationInstance.m_position);
                pkg.Write(locationInstance.m_location.m_exteriorRadius);
            }

            ZRoutedRpc.instance.InvokeRoutedRPC(peer, nameof(RPC_LocationData), pkg);
        }
    }

    public static bool TryGetNearestLocation(Vector3 pos, string prefabName, out LocationData location)
    {
        // Runs only while the list is empty, so once it is filled here or by a received package
        // this branch is skipped.
        if (ZNet.m_isServer && locations.Count <= 0)
        {
            List<ZoneSystem.LocationInstance> locationInstances = ZoneSystem.instance.m_locationInstances.Values.ToList();
            for (int i = 0; i < locationInstances.Count; i++)
            {
                ZoneSystem.LocationInstance locationInstance = locationInstances[i];
                if (!Rings.IsLocationTargeted(locationInstance.m_location.m_prefabName)) continue;
                locations.Add(new LocationData
                {
                    prefabName = locationInstance.m_location.m_prefabName,
                    position = locationInstance.m_position,
                    exteriorRadius = locationInstance.m_location.m_exteriorRadius
                });
            }
        }

        location = Empty;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < locations.Count; i++)
        {
            LocationData info = locations[i];
            if (info.prefabName != prefabName) continue;
            // With RequiredPlacedIcon set, a location counts only if some minimap pin lies within
            // 1 unit of it on the XZ plane.
            if (Configs.RequiredPlacedIcon && !Minimap.instance.m_pins.Exists(p => Utils.DistanceXZ(p.m_pos, info.position) < 1))
                continue;
            float distance = Utils.DistanceXZ(pos, info.position);
            // Strict less-than keeps the first of equally distant matches. For matches at 30 and
            // then 10 units, 30 is taken first and then replaced by 10.
            if (!(distance < nearestDistance)) continue;
            nearestDistance = distance;
            location = info;
        }

        // False when nothing matched, because location is still Empty.
        return !string.IsNullOrEmpty(location.prefabName)
               && location.position != Vector3.zero;
    }
}
