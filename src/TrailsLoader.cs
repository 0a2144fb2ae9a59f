/*
 * Loads a trail prefab by id, e.g. 3 from Trails/UserTrail_3, and instantiates it under target, or
 * returns null.
 */
using UnityEngine;

public class TrailsLoader
{
    const string trailOffset = "Trails/UserTrail_";

    public static GameObject LoadTrail(int trailId, Transform target)
    {
        GameObject trail = Resources.Load<GameObject>(trailOffset + trailId);

        if (trail == null)
        {
            return null;
        }

        return Object.Instantiate(trail, target);
    }
}
