/*
 * Signed payload that uploads the player's preferences string; CreateSecureString hashes it and
 * then DES-encrypts it to Base64.
 */
using System;
using System.Security.Cryptography;

[Serializable]
public class NetworkSaveUserPreferences : NetworkJsonSecured
{
    public string preferences;

    #region Contructors
    public NetworkSaveUserPreferences()
    {
        preferences = string.Empty;
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// The hash is taken over the plain preferences before encryption, so the order of these two
    /// calls decides what s covers. Each call encrypts the current value again, so a second call
    /// would encrypt text that is already encrypted.
    /// </summary>
    public override void CreateSecureString()
    {
        CreateMd5Hash();
        EncryptPreferences();
    }
    #endregion

    #region Private Methods
    private void CreateMd5Hash()
    {
        // Hashes the key, preferences, user_id and date, followed by the same key again.
        string stringForMd5Hash = "SECRET_KEY_2";
        stringForMd5Hash += preferences;
        stringForMd5Hash += user_id;
        stringForMd5Hash += date;
        stringForMd5Hash += "SECRET_KEY_2";
        s = HashStringGenerator.GenerateMd5Hash(stringForMd5Hash);
    }

    private void EncryptPreferences()
    {
        preferences = DES.EncryptToBase64(preferences, "DES_KEY_");
    }
    #endregion
}
