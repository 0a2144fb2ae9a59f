/*
 * Server reply flags for a nickname; IsNicknameError is true when either is_bad or is_taken is
 * set.
 */
using System;

[Serializable]
public class NetworkNicknameError
{
    public bool is_bad;
    public bool is_taken;

    public bool IsNicknameError()
    {
        return is_bad || is_taken;
    }
}
