/*
 * Checks the guide orb that a worn TraderRing_RS spawns: where it starts, how it reaches and
 * circles the nearest Vendor_BlackForest, how settings change its icon, sound and bird, how it
 * passes a collider, water and rising ground, and when it is removed. Each world is a text list,
 * one entry per line, of a name with x, y, z and an optional fourth number, the location's
 * exterior radius.
 */
using LocationFinder;
using Stubs;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests;

public class GuideTests
{
    [Fact]
    public void GuideFliesToTheNearestLocationAndCirclesIt()
    {
        (_, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 30 0 0 6\nVendor_BlackForest -45 0 0 6");
        GuideOrb orb = Game.Orb!;
        Assert.True(Vector3.Distance(orb.transform.position, new Vector3(0.2f, 1f, 0f)) < 1f);

        // The vendor at x=30 is 30 m away and the one at x=-45 is 45 m away, so after one second
        // the orb is near x=10 on the positive side.
        Game.Run(effect, 1f);
        Assert.InRange(orb.transform.position.x, 9f, 12f); // the Speed setting, clamped to 10
        Game.Run(effect, 3f);
        var seen = new List<Vector3>();
        Game.Run(effect, 4f, () => seen.Add(orb.transform.position));
        // Every sample lies 5 to 7 m across the ground from the vendor, around its radius of 6.
        Assert.All(seen, p => Assert.InRange(Utils.DistanceXZ(p, new Vector3(30, 0, 0)), 5f, 7f));
        Assert.All(seen, p => Assert.InRange(p.y, 1.4f, 1.6f));
        // Samples past both sides in x and z show the orb circles the location instead of hovering
        // on one side.
        Assert.True(seen.Min(p => p.z) < -4 && seen.Max(p => p.z) > 4 && seen.Min(p => p.x) < 26 && seen.Max(p => p.x) > 34);

        Host.Unequip(effect);
        Assert.Null(Game.Orb);
    }

    [Fact]
    public void OrbitIsThreeMetersAtLeast()
    {
        (_, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 20 0 0 0");
        Game.Run(effect, 4f);
        // The radius is 0 here, yet the orbit stays 2 to 4 m out, so it never shrinks below about
        // 3 m.
        Game.Run(effect, 2f, () => Assert.InRange(Utils.DistanceXZ(Game.Orb!.transform.position, new Vector3(20, 0, 0)), 2f, 4f));
        Host.Unequip(effect);
    }

    [Fact]
    public void IconTextAndIconFollowTheSettings()
    {
        (_, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 30 0 40", ("Use Location Icon", Toggle.On));
        // The target at (30, 0, 40) is 50 m from the origin, a 30-40-50 triangle.
        Assert.Equal("50m", effect.GetIconText());
        Assert.Equal("mapicon_trader", effect.m_icon!.name);

        Game.Setting("Use Location Icon", Toggle.On).Value = Toggle.Off;
        Game.Setting("Display Distance", Toggle.On).Value = Toggle.Off;
        // Both asserts follow a step because the settings only show in the effect after one.
        Host.Step(effect, 0.05f);
        Assert.Same(ObjectDB.instance.GetItemPrefab("TraderRing_RS").GetComponent<ItemDrop>().m_itemData.m_shared.m_icons[0], effect.m_icon);
        Assert.Equal("", effect.GetIconText());
        Host.Unequip(effect);
    }

    [Fact]
    public void ShowBirdAndSpawnSfxSettings()
    {
        // Counts sound objects by clone name, so the rise over before is what the wears spawned.
        int SfxCount() => Resources.FindObjectsOfTypeAll<GameObject>().Count(g => g.name == "sfx_demister_start(Clone)");
        int before = SfxCount();
        (_, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 30 0 0", ("Spawn Sfx", Toggle.On));
        Assert.Equal(before + 1, SfxCount());
        Transform bird = Game.Orb!.transform.Find("Orb Parent/Crow");
        Assert.True(bird.gameObject.activeSelf);
        Assert.Same(ZNetScene.instance.GetPrefab("Crow").GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh, bird.GetComponent<SkinnedMeshRenderer>().sharedMesh);
        Host.Unequip(effect);

        try
        {
            Game.Setting("Show Bird", Toggle.On).Value = Toggle.Off;
            (_, effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 30 0 0");
            // This wear passes no Spawn Sfx override, so no sound is added; the bird still exists
            // but is inactive.
            Assert.False(Game.Orb!.transform.Find("Orb Parent/Crow").gameObject.activeSelf);
            Assert.Equal(before + 1, SfxCount());
            Host.Unequip(effect);
        }
        finally
        {
            Game.Setting("Show Bird", Toggle.On).Value = Toggle.On;
        }
    }

    [Fact]
    public void GuideGoesWhenItsOwnerDiesOrIsLeftBehind()
    {
        (Character player, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 30 0 0 6");
        player.m_health = 0f;
        Game.Run(effect, 0.5f);
        Assert.Null(Game.Orb);

        player.m_health = 100f;
        Game.Run(effect, 2f);
        GuideOrb orb = Game.Orb!;
        // Sixty meters from the orb, the wearer loses it on the next step and gets a new one on
        // the step after, 0.2 m along x and 1 m up, as at the start.
        player.transform.position = new Vector3(-30f, 0f, 0f);
        Host.Step(effect, 0.05f);
        // The variable still holds the destroyed orb, so == is used: Unity-style object equality
        // reports a destroyed object as null, while Assert.Null checks the reference.
        Assert.True(orb == null);
        Host.Step(effect, 0.05f);
        Assert.True(Vector3.Distance(Game.Orb!.transform.position, new Vector3(-29.8f, 1f, 0f)) < 1f);
        Host.Unequip(effect);
    }

    [Fact]
    public void GuideSteersAroundAnObstacle()
    {
        var rock = new GameObject("rock");
        // A sphere of radius 1.5 at x=8, 1.5 m up, sits on the straight path to the vendor at
        // x=40.
        rock.AddComponent<SphereCollider>().radius = 1.5f;
        rock.transform.position = new Vector3(8f, 1.5f, 0f);
        try
        {
            (_, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 40 0 0 6");
            float closest = float.MaxValue;
            Game.Run(effect, 2f, () => closest = Math.Min(closest, Vector3.Distance(Game.Orb!.transform.position, rock.transform.position)));
            // More than 1.5 m from the center means the orb never entered the sphere; x past 12
            // shows it got around.
            Assert.True(closest > 1.5f, $"passed {closest} m from the rock's center");
            Assert.True(Game.Orb!.transform.position.x > 12f);
            Host.Unequip(effect);
        }
        finally
        {
            Object.Destroy(rock);
        }
    }

    [Fact]
    public void GuideKeepsAboveWaterAndClimbsBeforeRisingGround()
    {
        (_, StatusEffect effect) = Game.Wear("TraderRing_RS", "player 0 0 0\nVendor_BlackForest 60 0 0 6");
        ZoneSystem.instance.m_waterLevel = 3f;
        ZoneSystem.instance.m_terrain = p => p.x > 20f ? 6f : 0f;
        var heights = new List<Vector3>();
        Game.Run(effect, 3f, () => heights.Add(Game.Orb!.transform.position));

        // Over water at 3 the orb flies at 4.5; before x=20 it is already above 5, climbing ahead
        // of the step to 6; it ends at 7.5, 1.5 m above that ground.
        Assert.All(heights.Where(p => p.x is > 12f and < 17f), p => Assert.InRange(p.y, 4.3f, 4.7f));
        Assert.Contains(heights, p => p.x is > 18f and < 20f && p.y > 5f);
        Assert.InRange(heights[^1].y, 7.3f, 7.7f);
        Host.Unequip(effect);
    }
}
