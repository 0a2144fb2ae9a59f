/*
 * Signed payload for uploading one hill record with its distance and app version;
 * CreateSecureString fills s from the other fields.
 */
using System;
using System.Security.Cryptography;

[Serializable]
public class NetworkSaveHillRecord : NetworkJsonSecured
{
    public int hill_id;
    public float distance;
    public string version;

    #region Methods
    /// <summary>
    /// Hashes the first key, user_id, hill_id, the distance floored to an int, date and then the
    /// second key, so a distance of 123.7 contributes "123" and only the whole part is covered.
    /// Call it after those fields are set.
    /// </summary>
    public override void CreateSecureString()
    {
        string stringForMd5Hash = "SECRET_KEY_1";
        stringForMd5Hash += user_id;
        stringForMd5Hash += hill_id;
        stringForMd5Hash += ((int)Math.Floor(distance)).ToString();
        stringForMd5Hash += date;
        stringForMd5Hash += "SECRET_KEY_2";
        s = HashStringGenerator.GenerateMd5Hash(stringForMd5Hash);
    }
    #endregion
}
