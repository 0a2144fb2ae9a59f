/*
 * A hill as JSON: id, name, distance and an avatar profile.
 */
using System;

[Serializable]
public class NetworkHill
{
    public int hill_id;
    public string name;
    public float distance;
    public NetworkAvatar profile;
}
