using UnityEngine;

namespace LocationFinder;

public struct LocationData
{
    public string prefabName;
    public Vector3 position;
    public float exteriorRadius;
}
