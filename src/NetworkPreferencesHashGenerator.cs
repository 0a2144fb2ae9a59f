/*
 * Builds the hash for user preferences received from the server by framing the received text with
 * two fixed keys and passing the result to HashStringGenerator.GenerateMd5Hash.
 * GenerateHashForReceivedUserPreferences stores its inputs in static fields before
 * GenerateStringToHash reads them, so the two must run in that order.
 */
using System.Security.Cryptography;

public class NetworkPreferencesHashGenerator
{
    #region Private fields
    private static string preferencesString;
    private static int preferencesVersion;
    #endregion

    #region Methods
    public static string GenerateHashForReceivedUserPreferences(string receivedData, int version)
    {
        preferencesString = receivedData;
        preferencesVersion = version;

        string stringToHash = GenerateStringToHash();
        string hashValue = HashStringGenerator.GenerateMd5Hash(stringToHash);

        return hashValue;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Concatenates key1, the stored preferences text and key2 in that order; any change to the
    /// order changes the resulting hash.
    /// </summary>
    private static string GenerateStringToHash()
    {
        string key1 = "SECRET_KEY_1";
        string key2 = "SECRET_KEY_2";

        string stringForMd5Hash = key1;

        stringForMd5Hash += preferencesString;

        stringForMd5Hash += key2;

        return stringForMd5Hash;
    }
    #endregion
}
