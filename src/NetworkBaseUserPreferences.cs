/*
 * JSON shape of the base user preferences: only the avatar profile.
 */
using System;

[Serializable]
public class NetworkBaseUserPreferences
{
    public NetworkAvatar profile;
}
