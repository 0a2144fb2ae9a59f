/*
 * Resolves the device language to one of the languages the game supports, falling back to English,
 * and caches the result in a static field. GetSystemLanguageIntValueForDevice turns that cached
 * value into an index, so it gives meaningful results only after GetSystemLanguageForDevice has
 * run.
 */
using UnityEngine;

public static class GameLanguage 
{
    /// <summary>
    /// Written only by GetSystemLanguageForDevice; the integer lookup reads it without refreshing.
    /// </summary>
    private static SystemLanguage currentDeviceLanguageSystem;

    #region TEST SECTION
    private const bool _isTestLanguage = false;
    private const SystemLanguage _systemLanguageToTests = SystemLanguage.English;
    #endregion TEST SECTION

    /// <summary>
    /// Reads Application.systemLanguage and narrows it to a supported language. For example, a
    /// device set to Spanish returns English.
    /// </summary>
    public static SystemLanguage GetSystemLanguageForDevice()
    {
        currentDeviceLanguageSystem = Application.systemLanguage;
        GetPersonalizedSystemLanguageOrDefault();

        return currentDeviceLanguageSystem;
    }

    private static void GetPersonalizedSystemLanguageOrDefault()
    {
        // Each listed language maps to itself and anything else becomes English, so the cached
        // value is always one of nine languages.
        switch (currentDeviceLanguageSystem)
        {
            case SystemLanguage.Norwegian:
                currentDeviceLanguageSystem = SystemLanguage.Norwegian;
                break;
            case SystemLanguage.Polish:
                currentDeviceLanguageSystem = SystemLanguage.Polish;
                break;
            case SystemLanguage.Russian:
                currentDeviceLanguageSystem = SystemLanguage.Russian;
                break;
            case SystemLanguage.Slovenian:
                currentDeviceLanguageSystem = SystemLanguage.Slovenian;
                break;
            case SystemLanguage.Finnish:
                currentDeviceLanguageSystem = SystemLanguage.Finnish;
                break;
            case SystemLanguage.German:
                currentDeviceLanguageSystem = SystemLanguage.German;
                break;
            case SystemLanguage.Czech:
                currentDeviceLanguageSystem = SystemLanguage.Czech;
                break;
            case SystemLanguage.Japanese:
                currentDeviceLanguageSystem = SystemLanguage.Japanese;
                break;
            default:
                currentDeviceLanguageSystem = SystemLanguage.English;
                break;
        }
    }

    /// <summary>
    /// Numbers the cached language from 1 to 9. Polish gives 4 and English gives 9 through the
    /// default case, since English has no case of its own.
    /// </summary>
    public static int GetSystemLanguageIntValueForDevice()
    {
        int lang = 0;

        // No refresh happens here; the value reflects the last GetSystemLanguageForDevice call.
        switch (currentDeviceLanguageSystem)
        {
            case SystemLanguage.Czech:
                lang = 1;
                break;
            case SystemLanguage.German:
                lang = 2;
                break;
            case SystemLanguage.Norwegian:
                lang = 3;
                break;
            case SystemLanguage.Polish:
                lang = 4;
                break;
            case SystemLanguage.Russian:
                lang = 5;
                break;
            case SystemLanguage.Japanese:
                lang = 6;
                break;
            case SystemLanguage.Finnish:
                lang = 7;
                break;
            case SystemLanguage.Slovenian:
                lang = 8;
                break;
            default:
                lang = 9;
                break;
        }

        return lang;
    }
}
