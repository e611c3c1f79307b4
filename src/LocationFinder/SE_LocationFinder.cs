/*
 * Status effect that, while active on a character, looks up the nearest location with a configured
 * name and keeps a guide orb flying toward it. Each update swaps the icon to a location sprite if
 * configured, refreshes the target on a timer, removes the orb when no target is found, and
 * otherwise spawns one beside the character when none exists. The orb's destroy callback resets
 * the spawn state, and Stop removes any orb. A ZNetScene.Awake patch copies the crow's mesh and
 * animator onto the orb prefab so the orb shows the crow model.
 */
using UnityEngine;
using HarmonyLib;
using ItemManager;
namespace LocationFinder;

public class SE_LocationFinder : StatusEffect
{
    public string m_targetLocationName = "";
    public string m_spriteId = "";

    public EffectList m_spawnEffects = new EffectList();

    public float m_orbMaxOwnerDistance = 50f;
    public float m_orbSpeed = 4.5f;
    public float m_orbHoverHeight = 1.5f;

    public float m_respawnDelay = 1.5f;

    /// <summary>
    /// Seconds between location searches; the timer starts at zero, so the first update searches at
    /// once.
    /// </summary>
    public float m_locationRefreshInterval = 2f;
    public Sprite? m_defaultSprite;

    private LocationData m_location = LocationTools.Empty;

    private static GameObject? _orbPrefab;
    /// <summary>
    /// Loaded on first access; the bundle itself comes from PrefabManager's cache.
    /// </summary>
    public static GameObject OrbPrefab =>
        _orbPrefab ??= PrefabManager.RegisterAssetBundle("location_finder_bundle", "assets")
            .LoadAsset<GameObject>("LocationFairy");

    private GameObject? m_orbInstance;
    private bool m_hadOrb;
    private float m_respawnTimer;
    private float m_refreshTimer;
    private bool m_hasTarget;

    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    private static class ZNetScene_Awake
    {
        static void Postfix(ZNetScene __instance)
        {
            Setup(__instance);
        }
    }

    /// <summary>
    /// Changes the prefab asset itself, so every orb instantiated afterwards shares the crow's
    /// mesh, controller and avatar.
    /// </summary>
    public static void Setup(ZNetScene scene)
    {
        var crow = scene.GetPrefab("Crow");
        var crowModel = crow.GetComponentInChildren<SkinnedMeshRenderer>();
        var guideModel = OrbPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
        guideModel.sharedMesh = crowModel.sharedMesh;
        
        var crowAnimator = crow.GetComponentInChildren<Animator>();
        var guideAnimator = OrbPrefab.GetComponentInChildren<Animator>();
        guideAnimator.runtimeAnimatorController = crowAnimator.runtimeAnimatorController;
        guideAnimator.avatar = crowAnimator.avatar;
    }

    public override void Setup(Character character)
    {
        base.Setup(character);
        // Keeps the original icon so it can be restored when the location icon option is off.
        m_defaultSprite = m_icon;
    }

    public override void UpdateStatusEffect(float dt)
    {
        base.UpdateStatusEffect(dt);
        
        if (Configs.DisplayLocationIcon && !string.IsNullOrEmpty(m_spriteId))
        {
            // If the sprite lookup fails, the previous icon stays.
            if (SpriteManager.TryGetSprite(m_spriteId, out var sprite))
            {
                m_icon = sprite;
            }
        }
        else
        {
            m_icon = m_defaultSprite;
        }

        if (m_character == null || string.IsNullOrEmpty(m_targetLocationName)) return;

        FindLocation(dt);

        if (!m_hasTarget)
        {
            DespawnOrb();
            return;
        }

        if (m_orbInstance == null)
        {
            // m_hadOrb still true here means the orb vanished without its callback clearing the
            // state, so the respawn delay starts counting from this frame.
            if (m_hadOrb)
            {
                m_hadOrb = false;
                m_respawnTimer = m_respawnDelay;
            }

            m_respawnTimer -= dt;
            if (m_respawnTimer <= 0f)
            {
                Vector3 directionToTarget = m_location.position - m_character.transform.position;
                directionToTarget.y = 0f;
                // Flattened to the XZ plane; when the target is straight above or below, the
                // character's forward is used.
                directionToTarget = directionToTarget.sqrMagnitude > 0.001f
                    ? directionToTarget.normalized
                    : m_character.transform.forward;

                var charCenter = m_character.GetCenterPoint();
                // The orb appears 0.2 m from the character's centre, toward the target, and faces
                // it.
                var spawnPos = charCenter + directionToTarget * 0.2f;

                var orbRot = Quaternion.LookRotation(directionToTarget, Vector3.up);

                SpawnOrb(spawnPos, orbRot);
            }
        }
    }
    
    private void FindLocation(float dt)
    {
        m_refreshTimer -= dt;
        if (m_refreshTimer > 0f) return;
        // A failed search keeps the old m_location but clears m_hasTarget, which removes the orb.
        m_refreshTimer = m_locationRefreshInterval;

        if (LocationTools.TryGetNearestLocation(m_character.transform.position, m_targetLocationName, out var loc))
        {
            m_hasTarget = true;
            m_location = loc;
        }
        else
        {
            m_hasTarget = false;
        }
    }

    private void SpawnOrb(Vector3 pos, Quaternion rot)
    {
        if (OrbPrefab == null) return;

        m_orbInstance = Instantiate(OrbPrefab, pos, rot);

        var orb = m_orbInstance.GetComponent<GuideOrb>() ?? m_orbInstance.AddComponent<GuideOrb>();
        // Flight speed comes from the config value, not from m_orbSpeed.
        orb.Setup(m_character!, m_location, m_orbMaxOwnerDistance, Configs.OrbSpeed, m_orbHoverHeight);

        // Resets the timer to zero and clears m_hadOrb, so the next update spawns a replacement
        // with no delay.
        orb.m_onDestroyed += () =>
        {
            m_orbInstance = null;
            m_hadOrb = false;
            m_respawnTimer = 0f;
        };

        if (Configs.UseSpawnSfx)
        {
            m_spawnEffects.Create(m_orbInstance.transform.position, Quaternion.identity);
        }

        m_hadOrb = true;
    }

    private void DespawnOrb()
    {
        if (m_orbInstance != null)
        {
            var nview = m_orbInstance.GetComponent<ZNetView>();
            // Ownership is claimed first so this client performs the network destroy.
            nview.ClaimOwnership();
            nview.Destroy();
        }

        m_orbInstance = null;
        m_hadOrb = false;
        m_respawnTimer = 0f;
    }
    
    public override string GetIconText()
    {
        if (!Configs.DisplayDistance)
            return base.GetIconText();
        if (!m_hasTarget)
            return Localization.instance.Localize("$se_no_target");

        // Horizontal distance, truncated: 123.9 m shows as "123m".
        float dist = Utils.DistanceXZ(m_character!.transform.position, m_location.position);
        return $"{(int)dist}m";
    }

    public override void Stop()
    {
        base.Stop();
        // Removes the orb when the effect ends, so it does not outlive the status effect.
        DespawnOrb();
    }
}
