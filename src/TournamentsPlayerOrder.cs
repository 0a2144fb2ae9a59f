/*
 * Fills the tournament ranking list and starts or restarts the tournament from it. GenerateObjects
 * first copies the player's current name and outfit into every player entry of the saved
 * standings. It then creates one row per standing, or the player plus a shuffled list of named
 * opponents when nothing is stored. Finally it starts a coroutine that scrolls the list toward the
 * player's row. onClickStart and OnStartAgainButtonClick need GenerateObjects to have set
 * userPreferences and tournamentInfo, and the controller to have set manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static Globals;

public class TournamentsPlayerOrder : MonoBehaviour {

    UserPreferences userPreferences;
    Tournaments tournaments;
    LoadingCanvasController loadingCanvasController;
    /// <summary>
    /// Set by TournamentsController right after GenerateObjects; onClickStart reads hill lists from
    /// it.
    /// </summary>
    public TournamentsManager manager;
    public TournamentInfo tournamentInfo;
    Globals globals;
    int playersCount;
    GameObject rankingRow;
    Coroutine scrollingCoroutine;

    void Start() {
        globals = FindObjectOfType<Globals>();
        tournaments = FindObjectOfType<Tournaments>();
        loadingCanvasController = FindObjectOfType<LoadingCanvasController>();
    }

    /// <summary>
    /// Entries with unique_id &gt;= 0 are taken as the player. Saved standings get the current
    /// name, avatar and outfit IDs and are saved, while the passed TournamentInfo only gets name
    /// and avatar.
    /// </summary>
    public TournamentInfo UpdatePlayerNameAndHead(TournamentInfo tournamentInfo) {
        string name = userPreferences.playerData.playerName;
        string avatar = string.Empty;
        // The avatar stays empty for a gender other than female or male.
        if (userPreferences.playerData.playerGender == GENDER.FEMALE)
        {
            avatar = "shop_helmet_" + userPreferences.playerData.jumperData.head.ToString() + "_female";
        }
        else if (userPreferences.playerData.playerGender == GENDER.MALE)
        {
            avatar = "shop_helmet_" + userPreferences.playerData.jumperData.head.ToString() + "_male";
        }

        if (tournaments == null)
            tournaments = GameObject.FindObjectOfType<Tournaments>();
        if (tournaments != null) {
            // Indexes the saved list by tournamentID, so IDs have to match list positions.
            List<PlayerScore> classification = tournaments.tournamentsData.tournaments[tournamentInfo.tournamentID].classification; // in tournaments file

            foreach (PlayerScore p in classification) {
                if (p.unique_id >= 0) {
                    p.playerName = name;
                    p.avatar = avatar;
                    p.helmetID = userPreferences.playerData.jumperData.head;
                    p.suitID = userPreferences.playerData.jumperData.torso;
                    p.skisID = userPreferences.playerData.jumperData.foot;
                    p.gender = userPreferences.playerData.playerGender;
                }
            }
            tournaments.Save();
            foreach (PlayerScore p in tournamentInfo.classification) { // in tournament info
                if (p.unique_id >= 0) {
                    p.playerName = name;
                    p.avatar = avatar;
                }
            }
        }

        return tournamentInfo;
    }

    /// <summary>
    /// Builds rows under this transform in ranking order, marks the player's row with the player
    /// prefab, and records the player's normalized position for scrolling.
    /// </summary>
    public void GenerateObjects(TournamentInfo info) {
        // userPreferences is first assigned here, not in Start, and UpdatePlayerNameAndHead and
        // onClickStart depend on it.
        userPreferences = FindObjectOfType<UserPreferences>();

        rankingRow = Resources.Load("Tournaments/UI_TournamentRankingBar") as GameObject;
        tournamentInfo = info;
        Transform tr = this.transform;
        tournamentInfo = UpdatePlayerNameAndHead(tournamentInfo);

        int size = info.classification.Count;

        float playerNormalizedPosition = 1f;
        RectTransform playerTransform = new RectTransform();

        //if classification is empty
        if (size == 0) {
            // With no standings yet, the player is shown first with 0 points, followed by
            // opponents read from the "names" resource.
            GameObject playerRow = Instantiate(Resources.Load("Tournaments/UI_TournamentRankingBar_Player")) as GameObject;
            playerRow.transform.SetParent(tr);
            playerRow.transform.localScale = Vector3.one;
            playerRow.transform.Find("PlayerName").GetComponent<Text>().text = userPreferences.playerData.playerName;
            playerRow.transform.Find("PlayerPosition").GetComponent<Text>().text = (1).ToString();
            playerRow.transform.Find("PlayerPoints").GetComponent<Text>().text = (0).ToString();
            playerTransform = playerRow.GetComponent<RectTransform>();

            string avatar = string.Empty;
            if (userPreferences.playerData.playerGender == GENDER.FEMALE)
            {
                avatar = "shop_helmet_" + userPreferences.playerData.jumperData.head.ToString() + "_female";
            }
            else if (userPreferences.playerData.playerGender == GENDER.MALE)
            {
                avatar = "shop_helmet_" + userPreferences.playerData.jumperData.head.ToString() + "_male";
            }
            playerRow.transform.FindDeepChild("HeadImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("SkinsMenu/" + avatar);

            List<PlayerScore> players = new List<PlayerScore>();
                    int c = 0;
                    INIParser ini = new INIParser();
                    TextAsset heads = Resources.Load("names") as TextAsset;
                    ini.Open(heads);
                    string partOfName = "name_" + c.ToString();
                    // The condition tests the key read in the previous pass, so one extra entry is
                    // added from the first missing index. With name_0 to name_9 present, eleven
                    // entries result, and the last one has an empty name.
                    while(ini.IsKeyExists("names", partOfName)) {
                        PlayerScore player = new PlayerScore(string.Empty, null, 0, 0, 0, 0, 0, 0, 0, GENDER.MALE);
                        partOfName = "name_" + c.ToString();
                        player.playerName = ini.ReadValue("names", partOfName, string.Empty);
                        player.avatar = ini.ReadValue("heads","head_" + c.ToString(), string.Empty);
                        players.Add(player);
                        c++;
                    }
                    ini.Close();

                    //random order
                    int count = players.Count - 1;
                    for (int i = 0; i < count; i++) {
                        int rnd = UnityEngine.Random.Range(0, count);
                        PlayerScore tempGO = players[i];
                        players[i] = players[rnd];
                        players[rnd] = tempGO;
                    }

                    // Shows every entry but the last, numbered from 2 because the player holds
                    // position 1.
                    for (int i = 0; i < players.Count - 1; i++) {
                        GameObject playerRowBot = Instantiate(rankingRow);
                        playerRowBot.transform.SetParent(tr);
                        playerRowBot.transform.localScale = Vector3.one;

                        playerRowBot.transform.Find("PlayerName").GetComponent<Text>().text = players[i].playerName;
                        playerRowBot.transform.Find("PlayerPosition").GetComponent<Text>().text = (i + 2).ToString();
                        playerRowBot.transform.Find("PlayerPoints").GetComponent<Text>().text = "0";
                        playerRowBot.transform.FindDeepChild("HeadImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("SkinsMenu/" + players[i].avatar);
                    }
                    // With 11 entries this gives 1/12.
                    playerNormalizedPosition = (float)1 / (players.Count + 1);
        } else { //if tournaments classification is not empty
            for (int i = 0; i < size; i++) {

                GameObject playerRow;
                if (info.classification[i].unique_id >= 0) {
                    playerRow = Instantiate(Resources.Load("Tournaments/UI_TournamentRankingBar_Player")) as GameObject;
                    // Player at index 2 of 10 rows gives 0.3.
                    playerNormalizedPosition = (float)(i+1) / size;

                    playerTransform = playerRow.GetComponent<RectTransform>();
                } else {
                    playerRow = Instantiate(rankingRow);
                }
                playerRow.transform.SetParent(tr);
                playerRow.transform.localScale = Vector3.one;

                playerRow.transform.Find("PlayerName").GetComponent<Text>().text = info.classification[i].playerName;
                // Position and points come from the stored score, not the row index.
                playerRow.transform.Find("PlayerPosition").GetComponent<Text>().text = info.classification[i].position.ToString();
                playerRow.transform.Find("PlayerPoints").GetComponent<Text>().text = info.classification[i].score.ToString();
                playerRow.transform.FindDeepChild("HeadImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("SkinsMenu/" +  info.classification[i].avatar);
            }

            

            
        }
        SetScrollOnPlayerPosition(playerNormalizedPosition, playerTransform);
    }

    /// <summary>
    /// Same flow as TournamentsController.onClickStart, but the scene is loaded through the loading
    /// canvas animation.
    /// </summary>
    public void onClickStart() {
        int tourID = tournamentInfo.tournamentID;
        List<string> names = new List<string>();
        LanguageController c = FindObjectOfType<LanguageController>();
        string playerName = c.GetLocalizedString("PlayerName");
        if (userPreferences.playerData.playerName != "") playerName = userPreferences.playerData.playerName;
        names.Add(playerName);
        List<string> hills = new List<string>();
        for (int i = 0; i < manager.tours[tourID].hills.Count; i++)
        {
            hills.Add(manager.tours[tourID].hills[i].id.ToString());
        }

        globals.gameInfo = new GameInfo(GameType.TOURNAMENT, hills, names, false, tourID);
        FindObjectOfType<AudioController>().MuteBackgroundMusic();
        loadingCanvasController.StartLoadingCanvasAnimation("GameRoom");
    }

    /// <summary>
    /// Clears the saved standings and rewinds to the first hill, saves, then starts the tournament
    /// at once.
    /// </summary>
    public void OnStartAgainButtonClick() {
        TourData data = tournaments.tournamentsData.tournaments[tournamentInfo.tournamentID];
        data.classification.Clear();
        data.currentHill = 0;
        tournaments.Save();
        onClickStart();
    }

    public void SetScrollOnPlayerPosition(float playerNormalizedPosition, RectTransform playerTransform) {
        
        // The search starts at the parent, so a ScrollRect on this object itself is not found;
        // without one, no scrolling happens.
        ScrollRect parentRect = transform.parent.GetComponentInParent<ScrollRect>();
        RectTransform parentTransform = transform.parent.GetComponent<RectTransform>();
        float viewportCenter = parentTransform.rect.center.y;

        if (parentRect != null) {
            
        scrollingCoroutine = StartCoroutine(ScrollingCoroutine(parentRect, playerTransform));
        }
    }

    /// <summary>
    /// Moves the content upward until the player's row sits about half a viewport lower, easing
    /// toward the target each frame.
    /// </summary>
    IEnumerator ScrollingCoroutine(ScrollRect scroll, RectTransform playerTransform) {
        // Waits one frame so the layout has sized and placed the rows before positions are read.
        yield return null;

        RectTransform viewportTransform = transform.parent.GetComponent<RectTransform>();
        float viewportCenter = viewportTransform.position.y - viewportTransform.rect.height / 2f;
                
        RectTransform rectTransform = GetComponent<RectTransform>();
        float rectHeight = rectTransform.rect.height;
        // Turning off the ContentSizeFitter and fixing sizeDelta to the measured height stops the
        // layout from resizing the content while it is moved.
        GetComponent<ContentSizeFitter>().enabled = false;
        rectTransform.sizeDelta = new Vector2(0, rectHeight);

        float delta = (rectTransform.position.y - playerTransform.position.y);
        float startPoint = rectTransform.position.y;

        // Content at y 500, player row at y 200 and viewport height 400 give delta 300 and
        // endPoint 500 + 300 - 200 = 600.
        float endPoint = startPoint + delta - viewportTransform.rect.height / 2f;

        Debug.Log("StartPoint: " + startPoint.ToString());
        Debug.Log("End point: " + endPoint.ToString());

        // A target below the start means the player row is already near the top, so the list stays
        // put.
        if(endPoint < startPoint) {
            yield break;
        }

        // Ends within 1 unit of the target or once the scroll view reports the bottom.
        while (Mathf.Abs(rectTransform.position.y - endPoint) > 1f) {
            //if player is on the bottom - scroll is 0
            if(scroll.verticalNormalizedPosition <= 0) {
                yield break;
            }

            // Lerp with factor 2 * deltaTime covers about 2 percent of the remaining distance per
            // frame at 100 fps, so movement slows as it nears the target.
            float smoothStep = Mathf.Lerp(rectTransform.position.y, endPoint, 2 * Time.deltaTime);
            Debug.Log(smoothStep.ToString());
            rectTransform.position = new Vector2(rectTransform.position.x, smoothStep);
            yield return null;
        }
    }

    /// <summary>
    /// Only stops the most recently started scroll, if one was started.
    /// </summary>
    public void StopScrollingCoroutine() {
        if(scrollingCoroutine != null)
        StopCoroutine(scrollingCoroutine);
    }
    
}
