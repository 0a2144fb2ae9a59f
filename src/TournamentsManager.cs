/*
 * Builds the list of TournamentInfo objects the grid shows. It merges saved progress from the
 * scene's Tournaments component with hill lists and unlock levels read from an INI resource and
 * localized names. It also compares each unlock level with the character level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class TournamentsManager
{
    /// <summary>
    /// Only LoadTournamentsData fills this list, and it appends without clearing, so a second call
    /// would add every tournament again.
    /// </summary>
    public List<TournamentInfo> tours = new List<TournamentInfo>();
    LanguageController lang;
    public TournamentsManager() {

    }
    
    public void LoadTournamentsData()
    {

        Tournaments tournamentsData = GameObject.FindObjectOfType<Tournaments>();
        LanguageController lang = GameObject.FindObjectOfType<LanguageController>();
        UserPreferences userPreferences = GameObject.FindObjectOfType<UserPreferences>();
        HillsManager hillsManager = new HillsManager();

        TextAsset dataText = Resources.Load("Tournaments/tournaments") as TextAsset;
        INIParser ini = new INIParser();
        ini.Open(dataText);
        // INI sections are keyed by list position ("turniej_0", "turniej_1", ...), while the
        // localized name key uses tour.id.
        for (int i=0; i<tournamentsData.tournamentsData.tournaments.Count; i++) {
            TourData tour = tournamentsData.tournamentsData.tournaments[i];
            TournamentInfo t = new TournamentInfo();
            t.tournamentID = tour.id;
            t.name = lang.GetLocalizedString("Tournament_" + tour.id);
            t.currentHill = tour.currentHill;
            if (t.hills == null)
                t.hills = new List<Hill>();
            int numberOfHills = ini.ReadValue("turniej_" + i, "numberOfHills", 0);
            for (int j = 0; j < numberOfHills; j++)
            {
                // A missing hill key reads as -1 and is still passed to GetHill; a missing
                // numberOfHills reads as 0 and gives an empty hill list.
                int hills_id = ini.ReadValue("turniej_" + i, "hill" + j, -1);
                Hill h = hillsManager.GetHill(hills_id);
                t.hills.Add(h);
            }

            if (t.classification == null)
                t.classification = new List<PlayerScore>();
            // The TournamentInfo now holds the same list object as the saved TourData, so edits
            // made through either are seen by both.
            t.classification = tour.classification;

            t.trophySprite = ini.ReadValue("turniej_" + i, "trophySprite", "");


            t.unlocked = tour.unlocked;
            t.lvlToUnlock = ini.ReadValue("turniej_" + i, "lvlToUnlock", 0);
            // Unlocked if the saved flag is set or the character level reaches lvlToUnlock; level
            // 7 against 5 unlocks. The result is not written back to the saved data.
            if (userPreferences.playerData.jumperData.characterLevel >= ini.ReadValue("turniej_" + i, "lvlToUnlock", 0))
                t.unlocked = true;

            t.timesWon = tour.timesWon;

            tours.Add(t);
        }
        ini.Close();
        
    }
}
