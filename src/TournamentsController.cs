/*
 * Builds the tournament selection grid and opens the ranking popup for a chosen tournament. Start
 * creates a TournamentsManager, loads its tournament list and then instantiates one panel per
 * entry, in locked, unlocked or gold form. Each panel gets its TournamentInfo and calls
 * OnTournamentPanelClick on click. That call instantiates the ranking popup and lets
 * TournamentsPlayerOrder fill it, and Escape fades the popup out. onClickStart turns a
 * tournament's hills and the player name into a GameInfo and loads the game scene.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TournamentsController : MonoBehaviour {
    /// <summary>
    /// Holds the tournament list built in Start; the same instance is passed to the ranking's
    /// TournamentsPlayerOrder on panel click.
    /// </summary>
    TournamentsManager manager;
    Globals globals;
    Canvas mapCanvas;
    UserPreferences uPrefs;

    public Transform tournamentsGrid;

    /// <summary>
    /// Ranking popup from the most recent panel click; it stays null until the first click, so
    /// Escape does nothing before then.
    /// </summary>
    GameObject tournamentRanking;

    void Start () {
        manager = new TournamentsManager();
        globals = FindObjectOfType<Globals>();
        uPrefs = FindObjectOfType<UserPreferences>();
        // Has to run before InitializeTournaments, which iterates manager.tours to build the grid.
        manager.LoadTournamentsData();
        mapCanvas = GameObject.Find("UI_Canvas_Map").GetComponent<Canvas>();

        
        InitializeTournaments();
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if(tournamentRanking != null) {
                RuntimePlatform platform = Application.platform;
                // Escape fades out the open ranking only on Android or in the Windows editor; on
                // other platforms this handler ignores the key.
                if (platform == RuntimePlatform.Android || platform == RuntimePlatform.WindowsEditor) {
                    tournamentRanking.GetComponent<Animator>().SetTrigger("FadeOut");
                }
            }
        }
    }

    /// <summary>
    /// Creates one panel per tournament under tournamentsGrid, in list order, and enables one of
    /// three child layouts: Locked, Unlocked or Gold.
    /// </summary>
    void InitializeTournaments() {
        LanguageController c = FindObjectOfType<LanguageController>();
        string lvlToUnlockTranslation = c.GetLocalizedString("Tournament_LevelNeededToUnlock");
        string lockedCupTranslation = c.GetLocalizedString("Tournament_Locked");

        for (int i = 0, size = manager.tours.Count; i < size; i++) {
            GameObject tournamentObject = Instantiate(Resources.Load("Tournaments/TournamentObject")) as GameObject;
            tournamentObject.transform.SetParent(tournamentsGrid);
            tournamentObject.transform.localScale = Vector3.one;

            // The panel keeps this TournamentInfo and hands it back through OnTournamentPanelClick
            // when clicked.
            tournamentObject.GetComponent<TournamentsPanelController>().tournamentInfo = manager.tours[i];
            
            if (manager.tours[i].unlocked)
            {
                // Fewer than four wins uses the unlocked layout with three trophy slots; four or
                // more switches to the gold layout.
                if (manager.tours[i].timesWon < 4) {

                    tournamentObject.transform.Find("Unlocked").gameObject.SetActive(true);
                    tournamentObject.transform.FindDeepChild("TournamentLabel").GetComponent<Text>().text = manager.tours[i].name;
                    // Artwork and trophy sprites are picked by list position plus one, so the
                    // first tournament uses the suffix 1.
                    tournamentObject.transform.FindDeepChild("MiddleImageUnlocked").GetComponent<Image>().sprite = Resources.Load<Sprite>("tournament_artwork_" + (i + 1).ToString());

                    Button tournamentButton = tournamentObject.transform.Find("ClickablePanel").GetComponent<Button>();
                    tournamentButton.interactable = true;
                    tournamentButton.targetGraphic = tournamentObject.transform.FindDeepChild("MiddleImageUnlocked").GetComponent<Graphic>();

                    int wonTimes = manager.tours[i].timesWon;
                    // Fills the three slots left to right: with timesWon 2, slots 1 and 2 get the
                    // trophy sprite and slot 3 the empty-slot sprite.
                    for (int j = 1; j <= 3; j++) {
                        if (wonTimes > 0) {
                            tournamentObject.transform.FindDeepChild("TrophySlot_" + j.ToString()).GetComponent<Image>().sprite = Resources.Load<Sprite>("trophy_" + (i + 1).ToString());
                            wonTimes -= 1;
                        } else {
                            tournamentObject.transform.FindDeepChild("TrophySlot_" + j.ToString()).GetComponent<Image>().sprite = Resources.Load<Sprite>("trophy_slot_" + (i + 1).ToString());
                        }
                    }
                }
                else
                {   // gold variation, when someone finished 1st 4 times.
                    tournamentObject.transform.Find("Gold").gameObject.SetActive(true);
                    tournamentObject.transform.FindDeepChild("MiddleImageGold").GetComponent<Image>().sprite = Resources.Load<Sprite>("tournament_artwork_" + (i + 1).ToString());
                    tournamentObject.transform.FindDeepChild("TournamentLabelGold").GetComponent<Text>().text = manager.tours[i].name;
                    // The gold layout replaces the slots with a single trophy and a count, for
                    // example " x 5" after five wins.
                    tournamentObject.transform.FindDeepChild("TrophyText").GetComponent<Text>().text = " x " + manager.tours[i].timesWon.ToString();
                    tournamentObject.transform.FindDeepChild("TrophyImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("trophy_" + (i + 1).ToString());

                    Button tournamentButton = tournamentObject.transform.Find("ClickablePanel").GetComponent<Button>();
                    tournamentButton.interactable = true;
                    tournamentButton.targetGraphic = tournamentObject.transform.FindDeepChild("MiddleImageGold").GetComponent<Graphic>();

                }
            }
            else
            {
                tournamentObject.transform.Find("Locked").gameObject.SetActive(true);
                tournamentObject.transform.FindDeepChild("MiddleImageLocked").GetComponent<Image>().sprite = Resources.Load<Sprite>("tournament_artwork_locked_" + (i + 1).ToString());
                tournamentObject.transform.FindDeepChild("TournamentLabelLocked").GetComponent<Text>().text = manager.tours[i].name;

                // Word order of the unlock hint depends on the language; for level 10, English
                // gives "text 10", Finnish and Norwegian give "10. text", and any other language
                // gives "10 text".
                if (c.userLanguageString == "English") {
                    tournamentObject.transform.FindDeepChild("LevelToUnlockText").GetComponent<Text>().text = lvlToUnlockTranslation + " " + manager.tours[i].lvlToUnlock.ToString();
                } else if (c.userLanguageString == "Finnish" || c.userLanguageString == "Norwegian") {
                    tournamentObject.transform.FindDeepChild("LevelToUnlockText").GetComponent<Text>().text = manager.tours[i].lvlToUnlock.ToString() + ". " + lvlToUnlockTranslation;
                } else {
                    tournamentObject.transform.FindDeepChild("LevelToUnlockText").GetComponent<Text>().text = manager.tours[i].lvlToUnlock.ToString() + " " + lvlToUnlockTranslation;
                }
                tournamentObject.transform.FindDeepChild("LockedText").GetComponent<Text>().text = lockedCupTranslation;

                // A locked panel stays non-interactive, so its click handler can't open the
                // ranking.
                tournamentObject.transform.Find("ClickablePanel").GetComponent<Button>().interactable = false;
            }
        }
    }

    /// <summary>
    /// Instantiates the ranking popup, has the TournamentsPlayerOrder found in the scene build its
    /// rows, then gives it the manager so its start button can read the hill lists.
    /// </summary>
    public void OnTournamentPanelClick(TournamentInfo tournamentInfo) {
        tournamentRanking = Instantiate(Resources.Load("Tournaments/UI_TournamentsRanking")) as GameObject;
        TournamentsPlayerOrder tournamentsPlayerOrder = FindObjectOfType<TournamentsPlayerOrder>();
        tournamentsPlayerOrder.GenerateObjects(tournamentInfo);
        tournamentsPlayerOrder.manager = manager;
        tournamentRanking.transform.FindDeepChild("TournamentName").GetComponent<Text>().text = tournamentInfo.name;
        // Shows the next hill one-based: currentHill 0 of 5 hills reads "1 / 5".
        tournamentRanking.transform.FindDeepChild("HillNumber").GetComponent<Text>().text = (tournamentInfo.currentHill + 1).ToString() + " / " + tournamentInfo.hills.Count.ToString();
        
        // An empty classification means no hill has been scored yet, so the proceed button reads
        // START and the restart button is hidden.
        if (tournamentInfo.classification.Count == 0) {
            tournamentRanking.transform.FindDeepChild("ProceedButtonText").GetComponent<Text>().text = "START";
            tournamentRanking.transform.Find("StartAgainButton").gameObject.SetActive(false);
        }
        tournamentRanking.GetComponent<Animator>().SetTrigger("FadeIn");
    }

    /// <summary>
    /// tourID indexes manager.tours by list position.
    /// </summary>
    public void onClickStart(int tourID) {
        List<string> names = new List<string>();
        LanguageController c = FindObjectOfType<LanguageController>();
        string playerName = c.GetLocalizedString("PlayerName");
        // An empty saved name falls back to the localized default player name.
        if (uPrefs.playerData.playerName != "") playerName = uPrefs.playerData.playerName;
        names.Add(playerName);
        List<string> hills = new List<string>();
        for (int i = 0; i < manager.tours[tourID].hills.Count; i++)
        {
            hills.Add(manager.tours[tourID].hills[i].id.ToString());
            Debug.Log(manager.tours[tourID].hills[i].id);
        }
            
        // Hill IDs go into GameInfo as strings, in the tournament's hill order, and the player is
        // the only name.
        globals.gameInfo = new GameInfo(GameType.TOURNAMENT, hills, names, false, tourID);
        FindObjectOfType<AudioController>().MuteBackgroundMusic();
        SceneManager.LoadSceneAsync("GameRoom");
    }

    /// <summary>
    /// Both toggles act on the map canvas stored in Start and do nothing if none was stored.
    /// </summary>
    public void DisableLowerCanvas() {
        if(mapCanvas != null) {
            mapCanvas.enabled = false;
        }
    }
    
    public void EnableLowerCanvas() {
        if (mapCanvas != null) {
            mapCanvas.enabled = true;
        }
    }
}
