/*
 * Signed payload for submitting a move in a tournament or room; the constructor sets room_id to -1
 * and creates an empty NetworkMove.
 */
using System;
using System.Security.Cryptography;

    [Serializable]
public class NetworkSetNewMove : NetworkJsonSecured
{
    public int tournament;
    public int room_id;
    public NetworkMove move;

    public NetworkSetNewMove()
    {
        room_id = -1;
        move    = new NetworkMove();
    }

    #region Methods
    /// <summary>
    /// Hashes user_id, the floored distance, the floored Score and then a key; distance 98.6 and
    /// score 120.4 contribute "98" and "120". user_id must be set first, because calling ToString
    /// on a null string throws.
    /// </summary>
    public override void CreateSecureString()
    {
        string stringForMd5Hash = this.user_id.ToString();
        stringForMd5Hash += ((int)Math.Floor(this.move.distance)).ToString();
        stringForMd5Hash += ((int)Math.Floor(this.move.Score)).ToString();
        stringForMd5Hash += "SECRET_KEY_3";

        s = HashStringGenerator.GenerateMd5Hash(stringForMd5Hash);
    }
    #endregion
}
