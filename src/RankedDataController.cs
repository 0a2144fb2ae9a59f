/*
 * Keeps the rank thresholds and the player's ranked points in step with the server and answers
 * rank queries from them. Start sends a threshold request and loads thresholds from a persistent
 * INI file, or from a bundled resource if the file is missing. It then asks for the player's
 * points. Replies come back through OnMessageReceived: new thresholds are written to the file and
 * read back, and new points are compared with the stored points to set the rank-up or rank-down
 * flags on Globals before being saved. A rank index is the count of thresholds the points have
 * reached, and it drives the icons, localized names, points to the next rank and progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankedDataController : MonoBehaviour, INetworkReciver
{
    private Globals globals;
    private UserPreferences userPreferences;
    /// <summary>
    /// The thresholds must be ascending for GetCurrentRank to work. Reaching entry i places the
    /// player at rank i + 1.
    /// </summary>
    private List<int> ranksRange = new List<int>();
    private string ranksImagesFolder = "RanksImages/";

	private void Awake()
	{
        // Start calls UpdateRankPoints, which needs both userPreferences (set here) and globals
        // (set in Start).
        if (userPreferences == null)
        {
            userPreferences = FindObjectOfType<UserPreferences>();
        }
	}

    private void Start()
    {
        globals = FindObjectOfType<Globals>();

        // The threshold request is sent first, but the cached thresholds are loaded right away so
        // queries work before the reply arrives. The reply replaces ranksRange.
        UpdateRankRange();
        ranksRange = GetRankRange();
        // When the points reply arrives, it is ranked against whatever ranksRange holds at that
        // moment, which may still be the cached list.
        UpdateRankPoints();
    }

	public void OnMessageReceived(HttpResponse response)
    {
        // OnMessageReceived switches on this same requestType value. Other response types are
        // ignored here.
        switch (response.requestType)
        {
            case HttpRequestType.GetRankRangeResponse:
                OnGetRankRangeResponse(response);
                break;

            case HttpRequestType.GetRankPointsResponse:
                OnGetRankPointsResponse(response);
                break;
        }
    }

    public void UpdateRankRange()
    {
        HttpRequest request = new HttpRequest();

        request.requestType = HttpRequestType.GetRankRangeResponse;
        request.sender = this;

        GameRankedData data = new GameRankedData();
        request.data = JsonUtility.ToJson(data);

        HttpNetworkManager.instance.HttpRequest(request);
    }

    public void UpdateRankPoints()
    {
        HttpRequest request = new HttpRequest();

        request.requestType = HttpRequestType.GetRankPointsResponse;
        request.sender = this;

        PlayerRankedData data = new PlayerRankedData();
        // If this runs before Awake and Start have filled userPreferences and globals, it throws a
        // null reference exception.
        data.user_id = userPreferences.playerData.userId;
        data.ios = globals.ios;
        request.data = JsonUtility.ToJson(data);

        HttpNetworkManager.instance.HttpRequest(request);
    }

    protected void OnGetRankRangeResponse(HttpResponse response)
    {
        if (response.IsError() == false)
        {
            GameRankedData gameRankedData = JsonDecoder.FromJson<GameRankedData>(response.data);

            INIParser ini = new INIParser();
            ini.Open(Application.persistentDataPath + "/RankedData.txt");

            // Each threshold is stored under its index as the key ("0", "1", …) in the RankRanges
            // section, which is the layout GetRankRange reads.
            for (int i = 0; i < gameRankedData.ranksRange.Count; i++)
            {
                ini.WriteValue("RankRanges", i.ToString(), gameRankedData.ranksRange[i]);
            }

            ini.Close();

            // Reading back from the file applies the same stop-at-zero rule that the startup load
            // uses.
            ranksRange = GetRankRange();
        }
    }

    protected void OnGetRankPointsResponse(HttpResponse response)
    {
        if (response.IsError() == false)
        {
            PlayerRankedData playerRankPointsData = JsonDecoder.FromJson<PlayerRankedData>(response.data);

            // With thresholds [100, 200], stored points of 150 (rank 1) and new points of 210
            // (rank 2), RankUp is set. If the rank is the same, neither flag changes. This method
            // only ever sets the flags to true.
            if (GetCurrentRank(playerRankPointsData.playerRankPoints) > GetCurrentRank(userPreferences.playerData.rankedPoints))
            {
                globals.RankUp = true;
            }
            else if (GetCurrentRank(playerRankPointsData.playerRankPoints) < GetCurrentRank(userPreferences.playerData.rankedPoints))
            {
                globals.RankDown = true;
            }

            // The stored points are overwritten after the comparison, because the comparison needs
            // the old value.
            userPreferences.playerData.rankedPoints = playerRankPointsData.playerRankPoints;
            userPreferences.Save(false);
        }
    }

    public Sprite GetRankIcon(bool smallImage)
    {
        // The overloads chain from points, to rank index, to sprite.
        return GetRankIcon(smallImage, userPreferences.playerData.rankedPoints);
    }

    public Sprite GetRankIcon(bool smallImage, int rankPoints)
    {
        return GetRankIconForRank(smallImage, GetCurrentRank(rankPoints));
    }

    public Sprite GetRankIconForRank(bool smallImage, int rankIndex)
    {
        Sprite imageReturned = null;
        string nameSuffix = string.Empty;

        if (smallImage)
        {
            nameSuffix = "_small";
        }

        // Indices 0–10 map to sprites under Resources/RanksImages. A small image adds "_small" to
        // the name. Any other index, or a missing asset, returns null.
        switch (rankIndex)
        {
            case 0:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_unranked" + nameSuffix);
                break;

            case 1:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_bronze_3" + nameSuffix);
                break;

            case 2:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_bronze_2" + nameSuffix);
                break;

            case 3:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_bronze_1" + nameSuffix);
                break;

            case 4:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_silver_3" + nameSuffix);
                break;

            case 5:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_silver_2" + nameSuffix);
                break;

            case 6:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_silver_1" + nameSuffix);
                break;

            case 7:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_gold_3" + nameSuffix);
                break;

            case 8:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_gold_2" + nameSuffix);
                break;

            case 9:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_gold_1" + nameSuffix);
                break;
            
            case 10:
                imageReturned = Resources.Load<Sprite>(ranksImagesFolder + "rank_master" + nameSuffix);
                break;
        }

        return imageReturned;
    }

    /// <summary>
    /// With thresholds [100, 200]: 99 points give rank 0, 100 give rank 1, 199 give rank 1, and 200
    /// or more give rank 2.
    /// </summary>
    public int GetCurrentRank(int playerRankPoints)
    {
        // With no thresholds loaded, every player is rank 0.
        if(ranksRange.Count <= 0)
        {
            return 0;
        }

        for (int i = 0; i < ranksRange.Count; i++)
        {
            if(playerRankPoints < ranksRange[i])
            {
                return i; 
            }
        }

        // Points at or above every threshold give Count. With ten thresholds that is 10, the last
        // icon case.
        return ranksRange.Count;
    }

    private List<int> GetRankRange()
    {
        List<int> pointsToRankRange = new List<int>();
        string RANK_SECTION_NAME = "RankRanges";

        INIParser ini = new INIParser();

        // The file written by OnGetRankRangeResponse takes priority. The bundled "RankedData" text
        // asset is used only when no file exists.
        if (System.IO.File.Exists(Application.persistentDataPath + "/RankedData.txt"))
            ini.Open(Application.persistentDataPath + "/RankedData.txt");
        else
            ini.Open(Resources.Load<TextAsset>("RankedData"));

        int rankIndex = 0;

        // Keys "0", "1", … are read until a key is missing or its value is 0. 0 is also the read
        // default, so a threshold stored as 0 ends the list.
        while (true)
        {
            if (ini.IsKeyExists(RANK_SECTION_NAME, rankIndex.ToString()))
            {
                int pointsToRank = ini.ReadValue(RANK_SECTION_NAME, rankIndex.ToString(), 0);

                if (pointsToRank != 0)
                {
                    pointsToRankRange.Add(pointsToRank);
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }

            rankIndex++;
        }

        ini.Close();

        return pointsToRankRange;
    }

    public int GetPointsToNextRank()
    {
        // With thresholds [100, 200] and 150 points, the rank is 1, the next threshold is 200, and
        // 200 − 150 + 1 = 51 points are returned.
        int nextRankPointsTo = ranksRange[GetCurrentRank(userPreferences.playerData.rankedPoints)];
        int pointsMissingToNextRank = nextRankPointsTo - userPreferences.playerData.rankedPoints + 1;

        return pointsMissingToNextRank;
    }

    public int GetPointsToPreviousRank()
    {
        // Rank 0 has no lower threshold, so it returns 0.
        if(GetCurrentRank(userPreferences.playerData.rankedPoints) == 0)
        {
            return 0;
        }

        // With thresholds [100, 200] and 150 points, the previous threshold is 100, and 150 − 100
        // − 1 = 49 is returned.
        int previousRankPointsTo = ranksRange[GetCurrentRank(userPreferences.playerData.rankedPoints) - 1];
        int pointsForPreviousRank = userPreferences.playerData.rankedPoints - previousRankPointsTo - 1;

        return pointsForPreviousRank;
    }

    public string GetCurrentRankName()
    {
        int rankPoints = userPreferences.playerData.rankedPoints;
        int rankIndex = GetCurrentRank(rankPoints);

        // The controller is looked up on every call. If none exists, an empty string is returned.
        // Localization keys take the form "Rank3".
        LanguageController languageController = FindObjectOfType<LanguageController>();
        string localizedString = string.Empty;

        if (languageController != null)
        {
            localizedString = languageController.GetLocalizedString("Rank" + rankIndex);
        }

        return localizedString;
    }

    public string GetRankNameByIndex(int index)
    {
        LanguageController languageController = FindObjectOfType<LanguageController>();
        string localizedString = string.Empty;

        if (languageController != null)
        {
            // The index is not checked against the number of ranks.
            localizedString = languageController.GetLocalizedString("Rank" + index);
        }

        return localizedString;
    }

    public string GetRankNameByPoints(int rankPoints)
    {
        int rankIndex = GetCurrentRank(rankPoints);

        LanguageController languageController = FindObjectOfType<LanguageController>();
        string localizedString = string.Empty;

        if (languageController != null)
        {
            localizedString = languageController.GetLocalizedString("Rank" + rankIndex);
        }

        return localizedString;
    }

    public float GetCurrentRankProgress()
    {
        int currentRank = GetCurrentRank(userPreferences.playerData.rankedPoints);

        // At the top rank (index equal to Count) there is no next threshold, so progress is 1.
        if (currentRank < ranksRange.Count)
        {
            int delta;

            // Rank 0 spans from 0 points to the first threshold.
            if (currentRank <= 0)
            {
                delta = ranksRange[currentRank];
            }
            else
            {
                delta = ranksRange[currentRank] - ranksRange[currentRank - 1];
            }

            // With thresholds [100, 200] and 150 points: delta is 100 and points to next rank is
            // 51, so (100 − 51) / 100 = 0.49. With 40 points: (100 − 61) / 100 = 0.39.
            float factor = (float)(delta - GetPointsToNextRank()) / (float)delta;
            return factor;
        }

        return 1f;
    }

    public int PlayerRankedScore()
    {
        // If no UserPreferences was found, the score is 0.
        return userPreferences != null ? userPreferences.playerData.rankedPoints : 0;
    }
}
