/*
 * Checks how the mod finds the nearest location of a ring's kind: which locations each world
 * keeps, the lookup on client and server, how Required Known filters by map pins, and what a ring
 * with no matching location shows.
 */
using LocationFinder;
using Stubs;
using UnityEngine;
using Xunit;

namespace Tests;

public class LocationTests
{
    /// <summary>
    /// Searches from the origin and gives null when nothing matches.
    /// </summary>
    private static LocationData? Nearest(string prefab) =>
        LocationTools.TryGetNearestLocation(Vector3.zero, prefab, out LocationData location) ? location : null;

    [Fact]
    public void NearestLocationOfTheRingsKindIsTheTarget()
    {
        (_, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 100 0 0 12\nVendor_BlackForest -30 5 10 9\nHildir_camp 5 0 5");

        // (-30, 5, 10) is about 31.6 m across the ground, shown as 31m, so height is ignored and
        // the fraction dropped; the Hildir camp is nearer but of another kind.
        Assert.Equal("31m", effect.GetIconText());
        Assert.Equal((new Vector3(-30, 5, 10), 9f), (Nearest("Vendor_BlackForest")!.Value.position, Nearest("Vendor_BlackForest")!.Value.exteriorRadius));
        Host.Unequip(effect);
    }

    [Fact]
    public void OnlyTargetedLocationsAreSentAndEachWorldReplacesThem()
    {
        // Only StartTemple is found, and the next world's list replaces this one.
        Game.Start("StartTemple 10 0 0\nRunestone_Boars 5 0 0");
        Assert.NotNull(Nearest("StartTemple"));
        Assert.Null(Nearest("Runestone_Boars"));

        Game.Start("Bonemass 10 0 0");
        Assert.Null(Nearest("StartTemple"));
    }

    [Fact]
    public void ServerWithoutALocationListScansTheZoneSystem()
    {
        Game.Start("Runestone_Boars 5 0 0");
        ZoneSystem.instance.m_locationInstances[new Vector2i(9, 9)] = new ZoneSystem.LocationInstance
        {
            m_location = new ZoneSystem.ZoneLocation { m_prefabName = "Dragonqueen", m_exteriorRadius = 20 },
            m_position = new Vector3(300, 0, 0)
        };
        try
        {
            ZNet.m_isServer = false;
            Assert.Null(Nearest("Dragonqueen"));
            ZNet.m_isServer = true;
            Assert.Equal(new Vector3(300, 0, 0), Nearest("Dragonqueen")!.Value.position);
        }
        finally
        {
            ZNet.m_isServer = true;
        }
    }

    [Fact]
    public void RequiredKnownCountsOnlyLocationsWithAPinWithinOneMeter()
    {
        // The first pin is 1.5 m from its GDKing and doesn't count; the second is 9 m higher but
        // about 0.7 m away across the ground, so the check is horizontal.
        const string world = "GDKing 20 0 0\npin 21.5 0 0\nGDKing 40 0 0\npin 40.5 9 0.5";
        Game.Start(world);
        Assert.Equal(20f, Nearest("GDKing")!.Value.position.x);

        Game.Start(world, ("Required Known", Toggle.On));
        Assert.Equal(40f, Nearest("GDKing")!.Value.position.x);
    }

    [Fact]
    public void NoLocationOfTheKindGivesNoTargetAndNoGuide()
    {
        (_, StatusEffect effect) = Game.Wear("GoblinRing_RS", "player 0 0 0\nVendor_BlackForest 10 0 0");
        Game.Run(effect, 1f);

        Assert.Equal("No Target", effect.GetIconText());
        Assert.Null(Game.Orb);
        Host.Unequip(effect);
    }
}
