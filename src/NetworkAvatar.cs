/*
 * An avatar as the server's JSON carries it: one integer each for head, torso and foot, all 0
 * unless set.
 */
using System;

[Serializable]
public class NetworkAvatar
{
    public int head;
    public int torso;
    public int foot;

    #region Constructors
    public NetworkAvatar()
    {
    }

    public NetworkAvatar(int head, int torso, int foot)
    {
        this.head   = head;
        this.torso  = torso;
        this.foot   = foot;
    }
    #endregion
}
