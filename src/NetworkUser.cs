/*
 * Serializable player entry in a game: name, score, gain, gender, connection flag, facebook id,
 * avatar and moves; gain starts at int.MaxValue in a new instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class NetworkUser
{
    #region other
    public string name;
    public float score;
    public int gain = int.MaxValue;
    public int gender;
    public int is_connected;
    public string facebook_id;

    public NetworkAvatar avatar;
    public List<NetworkMove> moves;
    #endregion

    #region Methods
    /// <summary>
    /// avatar and moves are formatted with their own ToString, which for a List gives its type name
    /// rather than its items; gain and facebook_id are not printed.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[NetworkUser: name={0}, score={1}, gender={2}, is_connected={3}, avatar={4}, moves={5}]",
                             name, score, gender, is_connected, avatar, moves);
    }
    #endregion
}
