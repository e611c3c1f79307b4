/*
 * Flies a networked object from its spawn point toward a target location and then circles it,
 * steering around obstacles, following terrain and water height, and banking into turns. Setup
 * must be called right after instantiation, because an Update with no owner destroys the object at
 * once. Each frame, only the ZNetView owner picks a heading (straight at the target or along the
 * orbit), bends it around obstacles with sphere casts, limits the turn rate, moves, and adjusts
 * height and roll. It destroys itself and invokes m_onDestroyed when the owner dies or gets too
 * far away, which lets the spawner reset its state.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LocationFinder;

public class GuideOrb : MonoBehaviour
{
    public ZNetView m_nview;
    public GameObject m_bird;

    private Character m_owner;
    private Vector3 m_target;
    private float m_locationRadius;
    private float m_maxOwnerDistance;
    private float m_speed;
    private float m_hover;
    private bool m_orbiting;
    private Vector3 m_heading;

    private int m_obstacleMask;
    private float m_roll;
    /// <summary>
    /// Set to +1 or -1 by StartOrbiting and fixed for the rest of the orbit.
    /// </summary>
    private float m_orbitDir = 1f;
    /// <summary>
    /// Remembers the side of the last clear detour, so consecutive avoidances keep turning the same
    /// way instead of zig-zagging.
    /// </summary>
    private float m_avoidSide = 1f;

    private float m_minOrbitRadius = 3f;
    /// <summary>
    /// Orbiting starts within radius plus this margin, so a 10 m radius starts circling at 14 m;
    /// nothing sets m_orbiting back to false.
    /// </summary>
    private float m_orbitEnterMargin = 4f;
    /// <summary>
    /// Distance from the orbit radius at which the inward or outward correction reaches full
    /// strength.
    /// </summary>
    private float m_orbitCorrectionRange = 5f;

    private float m_probeRadius = 0.4f;
    private float m_probeDistance = 4f;
    private float m_turnSpeed = 4f;
    /// <summary>
    /// With 30° steps and 5 steps, detours of up to 150° on either side are tried.
    /// </summary>
    private float m_angleStep = 30f;
    private int m_maxAngleSteps = 5;

    private float m_groundLookAhead = 2.5f;
    private float m_riseSpeed = 8f;
    private float m_descendSpeed = 3f;
    private float m_heightSmoothing = 5f;

    private float m_maxTilt = 35f;
    private float m_tiltPerTurnRate = 2f;
    private float m_tiltSmoothing = 2f;

    public void Awake()
    {
        m_nview = GetComponent<ZNetView>();

        m_obstacleMask = LayerMask.GetMask(
            "Default",
            "static_solid",
            "Default_small",
            "piece",
            "vehicle");

        m_bird = transform.Find("Orb Parent/Crow").gameObject;
        // The bird model's visibility follows the config only when the object wakes.
        m_bird.SetActive(Configs.DisplayBird);
    }

    public UnityAction? m_onDestroyed;

    public void OnDestroy()
    {
        m_onDestroyed?.Invoke();
    }

    public void Setup(Character owner, LocationData location, float maxOwnerDistance, float speed, float hover)
    {
        m_owner = owner;
        m_target = location.position;
        // Small locations are given an orbit radius of at least 3 m, so an exterior radius of 1
        // orbits at 3.
        m_locationRadius = Mathf.Max(location.exteriorRadius, m_minOrbitRadius);
        m_maxOwnerDistance = maxOwnerDistance;
        m_speed = speed;
        m_hover = hover;
        Vector3 toTarget = location.position - transform.position;
        toTarget.y = 0f;
        // Falls back to the transform's forward when the target lies almost directly above or
        // below.
        m_heading = toTarget.sqrMagnitude > 0.001f ? toTarget.normalized : transform.forward;
    }

    private bool IsClear(Vector3 origin, Vector3 dir)
    {
        // True when a 0.4 m sphere swept 4 m hits no collider on the obstacle layers; triggers are
        // ignored.
        return !Physics.SphereCast(
            origin,
            m_probeRadius,
            dir,
            out _,
            m_probeDistance,
            m_obstacleMask,
            QueryTriggerInteraction.Ignore);
    }

    private Vector3 GetSteerDirection(Vector3 pos, Vector3 desired)
    {
        if (IsClear(pos, desired)) return desired;

        // Tries ±30°, ±60° and so on, starting on the last successful side; with m_avoidSide -1
        // the order is -30, +30, -60, +60.
        for (int i = 1; i <= m_maxAngleSteps; i++)
        {
            float angle = i * m_angleStep;

            for (int s = 0; s < 2; s++)
            {
                float signedSide = s == 0 ? m_avoidSide : -m_avoidSide;
                Vector3 candidate = Quaternion.Euler(0f, angle * signedSide, 0f) * desired;
                if (IsClear(pos, candidate))
                {
                    m_avoidSide = signedSide;
                    return candidate;
                }
            }
        }

        // When every candidate is blocked the unchanged desired direction is returned.
        return desired;
    }

    private Vector3 GetRadial(Vector3 offset, float dist)
    {
        // At the exact centre the offset has no direction, so the reverse of the current heading
        // is used.
        return dist > 0.01f ? offset / dist : -m_heading;
    }

    private Vector3 GetOrbitDirection(Vector3 offset, float dist)
    {
        var radial = GetRadial(offset, dist);
        var tangential = Vector3.Cross(Vector3.up, radial) * m_orbitDir;
        // With a 10 m radius, dist 12.5 gives 0.5 and pulls halfway inward; at 15 m or more the
        // value clamps to 1.
        float radialError = Mathf.Clamp((dist - m_locationRadius) / m_orbitCorrectionRange, -1f, 1f);
        return (tangential - radial * radialError).normalized;
    }

    private void StartOrbiting(Vector3 offset, float dist)
    {
        m_orbiting = true;
        var radial = GetRadial(offset, dist);
        var tangential = Vector3.Cross(Vector3.up, radial);
        // The sign of the heading's projection on the tangent picks the circling direction, so the
        // orb keeps going the way it already moves instead of reversing.
        float turnSense = Vector3.Dot(tangential, m_heading);
        m_orbitDir = turnSense >= 0f ? 1f : -1f;
    }

    private void Update()
    {
        if (!m_nview.IsOwner())
            return;

        if (m_owner == null || m_owner.IsDead())
        {
            m_onDestroyed?.Invoke();
            m_nview.Destroy();
            return;
        }

        float dt = Time.deltaTime;
        var pos = transform.position;
        // This points from the target to the orb, which is why the straight approach below negates
        // it.
        Vector3 toTargetFlat = pos - m_target;
        toTargetFlat.y = 0f;
        float distToTarget = Vector3.Distance(pos, m_target);

        if (!m_orbiting && distToTarget <= m_locationRadius + m_orbitEnterMargin)
        {
            StartOrbiting(toTargetFlat, distToTarget);
        }

        Vector3 desired;
        if (m_orbiting)
        {
            desired = GetOrbitDirection(toTargetFlat, distToTarget);
        }
        else
        {
            desired = -toTargetFlat;
            if (desired.sqrMagnitude < 0.0001f) desired = m_heading;
            desired.Normalize();
        }

        Vector3 steer = GetSteerDirection(pos, desired);

        Vector3 prevHeading = m_heading;
        // Turning is capped at m_turnSpeed radians per second, and the zero magnitude delta keeps
        // the heading a unit vector.
        m_heading = Vector3.RotateTowards(m_heading, steer, m_turnSpeed * dt, 0f).normalized;

        pos += m_heading * (m_speed * dt);

        float groundHere = ZoneSystem.instance.GetGroundHeight(pos);
        float groundAhead = ZoneSystem.instance.GetGroundHeight(pos + m_heading * m_groundLookAhead);
        // Taking the higher of the ground here and the ground ahead makes the orb climb before a
        // slope rather than after.
        float terrainUnderBird = Mathf.Max(groundHere, groundAhead);
        float safeHeight = Mathf.Max(terrainUnderBird, ZoneSystem.instance.m_waterLevel);
        float targetY = safeHeight + m_hover;
        float diff = targetY - pos.y;
        // The climb is proportional to the height error but capped at 8 m/s up and 3 m/s down: a 2
        // m error at dt 0.02 asks 0.2 and is clamped to 0.16.
        float yStep = Mathf.Clamp(diff * m_heightSmoothing * dt, -m_descendSpeed * dt, m_riseSpeed * dt);
        pos.y += yStep;

        transform.position = pos;

        float yawRate = dt > 0f
            ? Vector3.SignedAngle(prevHeading, m_heading, Vector3.up) / dt
            : 0f;
        // Yaw rate is in degrees per second, so turning at 10°/s asks for a roll of -20°, clamped
        // to ±35°.
        float targetRoll = Mathf.Clamp(-yawRate * m_tiltPerTurnRate, -m_maxTilt, m_maxTilt);
        m_roll = Mathf.Lerp(m_roll, targetRoll, m_tiltSmoothing * dt);

        Quaternion targetRot = Quaternion.LookRotation(m_heading, Vector3.up) * Quaternion.Euler(0f, 0f, m_roll);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, m_turnSpeed * dt);

        float dist = Vector3.Distance(m_owner.transform.position, pos);
        // Too far from the owner, the orb removes itself; the spawner's callback then allows a new
        // one.
        if (dist >= m_maxOwnerDistance)
        {
            m_onDestroyed?.Invoke();
            m_nview.Destroy();
        }
    }
}
