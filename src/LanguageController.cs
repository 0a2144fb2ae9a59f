/*
 * Singleton that, on Awake, takes the device language from GameLanguage and loads the resource
 * Languages/Strings_ plus that language as an INI file. Each text lives in the "text" key of a
 * section named by the caller. The getters post-process that value: "<br>" and '#' become
 * newlines, and '^' becomes a space. Read failures are logged and yield an empty string.
 */
using UnityEngine;

public class LanguageController : Singleton<LanguageController> {

    private SystemLanguage userLanguage;
    public string userLanguageString;
    
    private INIParser languageFile;

    private const string  LANGUAGE_FILE_PREFIX = "Strings_";
    private const string    LANGUAGE_KEY = "text";
    private const string    LANGUAGE_DIRECTIORY = "Languages/";

    /// <summary>
    /// Has no try block because GetLocalizedString already returns an empty string on failure.
    /// </summary>
    public string GetRichString(string sectionName)
    {
        string lang = GetLocalizedString(sectionName);
        string newstr1 = lang.Replace("<br>", "\n");
        return newstr1;
    }


    public string GetLocalizedStringWithNewLineCharacters(string sectionName)
    {

        try
        {
            string returnStr = GetLocalizedString(sectionName);
            // '#' marks a line break in the language files.
            return returnStr.Replace('#', '\n');
        }
        catch
        {
            Debug.Log("Error occurred while geting localized string with new line characters"); 
            return string.Empty;
        }
    }

    public string GetLocalizedString(string sectionName)
    {
        try
        {
            // A missing key returns the empty default. An empty or single-space value is only
            // logged, and is still returned.
            string returnString = languageFile.ReadValue(sectionName, LANGUAGE_KEY, string.Empty);
            TestValueForEmptyString(returnString,sectionName);
            return returnString;
        }
        catch
        {
            // Calls made before Awake, while languageFile is still null, end up here and return an
            // empty string.
            Debug.Log("Error occurred while geting localized string");
            return string.Empty;
        }
    }

    public string GetStringWithSpaces(string sectionName)
    {
        try
        {
            string returnStr = GetLocalizedString(sectionName);
            return returnStr.Replace('^', ' ');
        }
        catch
        {
            Debug.Log("Error occurred while geting localized string with space characters");
            return string.Empty;
        }
    }

    public string GetStringWithNewLinesAndSpaces(string sectionName)
    {
        try
        {
            string returnStr = GetLocalizedString(sectionName);
            // Newlines are replaced first, then spaces, so "a^b#c" becomes "a b", a newline, then
            // "c".
            returnStr = returnStr.Replace('#', '\n');
            returnStr = returnStr.Replace('^', ' ');
            return returnStr;
        }
        catch
        {
            Debug.Log("Error occurred while geting localized string with new line and space characters");
            return string.Empty;
        }
    }

    protected void TestValueForEmptyString(string valueToTest ,string sectionName)
    {
        // Only an exact empty string or one space counts as missing. Longer whitespace passes.
        if (valueToTest == string.Empty || valueToTest == " ")
        {
            Debug.Log("MISSING LANG: sectionName=" + sectionName + " -> "+ valueToTest );
        }

    }

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        InitializeUserLanguage();
        InitializeUserLanguageData();
    }

    private void InitializeUserLanguage()
    {
        userLanguage = GameLanguage.GetSystemLanguageForDevice();  
        userLanguageString = userLanguage.ToString();

        Debug.Log("Język w którym wyświetlamy teksty: " + userLanguageString);
    }

    /// <summary>
    /// Inicjalizuje dane do klasy w odpowiadającym języku
    /// </summary>
    private void InitializeUserLanguageData()
    {
        // Closing any open file first lets the load be repeated without leaving the earlier parser
        // open.
        CloseCurrentLanguageFile();
        LoadCurrentLanguageIniParser();
    }

    private void CloseCurrentLanguageFile()
    {
        if(languageFile != null)
        {
            languageFile.Close();   // just in case we try to load file again. this will be useful for changing languages during runtime
            languageFile = null;
        }
    }
    
    private void LoadCurrentLanguageIniParser()
    {
        TextAsset langFile = GetCurrentLanguageTextAsset();
        languageFile = new INIParser();
        languageFile.Open(langFile);
    }

    private TextAsset GetCurrentLanguageTextAsset()
    {
        string currentFileName = GetCurrentLanguageFileName();
        TextAsset currentLanguageTextAsset = Resources.Load<TextAsset>(LANGUAGE_DIRECTIORY + currentFileName);
        return currentLanguageTextAsset;
    }

    private string GetCurrentLanguageFileName()
    {
        // For SystemLanguage.Polish this gives "Strings_Polish".
        return LANGUAGE_FILE_PREFIX + userLanguageString;
    }
}
