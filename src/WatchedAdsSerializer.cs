/*
 * Keeps the names of ads the player opened in a list, persisted as JSON in a file under the app's
 * persistent data folder. The list is loaded in Awake, and WasAdVisited checks membership.
 * AddSeenAd appends a name and rewrites the whole file right away.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class VisitedAds
{
    /// <summary>
    /// Duplicates are allowed, since AddSeenAd does not check membership first.
    /// </summary>
    public List<string> listOfVisitedAds = new List<string>();
}



public class WatchedAdsSerializer : MonoBehaviour
{
    protected VisitedAds visitedAds;
    private string savePath;

    void Awake()
    {
        savePath = Application.persistentDataPath + "/seenads.dat";
        visitedAds = new VisitedAds();
        // A missing or unreadable file leaves the empty list in place.
        LoadSeenAds();
    }

    public void AddSeenAd(string adName)
    {
        visitedAds.listOfVisitedAds.Add(adName);
        SaveSeenAds();
    }

    public bool WasAdVisited(string adName)
    {
        return visitedAds.listOfVisitedAds.Contains(adName);
    }

    private void LoadSeenAds()
    {
        var json = ReadVisitedAds();
        ConvertVisitedAdsJsonToObject(json);
    }

    private string ReadVisitedAds()
    {
        string visitedAdsJson = string.Empty;

        try
        {
            // Any read failure, such as the file not existing yet on first run, is treated as no
            // saved data.
            visitedAdsJson = File.ReadAllText(savePath);
        }
        catch
        {
            visitedAdsJson = string.Empty;
        }

        return visitedAdsJson;
    }

    private void ConvertVisitedAdsJsonToObject(string json)
    {
        if (json != string.Empty)
        {
            try
            {
                visitedAds = JsonUtility.FromJson<VisitedAds>(json);
            }
            catch
            {
                // Invalid JSON resets to an empty list, and the bad file is overwritten on the
                // next save.
                visitedAds = new VisitedAds();
            }
        }
    }

    private void SaveSeenAds()
    {
        string json = JsonUtility.ToJson(visitedAds);
        // Writes the whole list each time; write errors are not caught here and propagate to the
        // caller of AddSeenAd.
        File.WriteAllText(savePath, json);
    }
}
