/*
 * Fills the end-of-event screen in Start: a heading chosen by player gender, the finishing place
 * formatted for the device language, the money and experience gained, and a trophy when a
 * tournament was won. It also hooks the Next button to a return to the main menu and, for friends
 * games, has the network controller forget the room.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadMainMenu : MonoBehaviour
{

    // Use this for initialization
    public void Start()
    {

        Globals g = FindObjectOfType<Globals>();

        // Push data
        Globals.GENDER gender = FindObjectOfType<UserPreferences>().playerData.playerGender;
        LanguageController lang = FindObjectOfType<LanguageController>();
        int myPositon = g.playerExpInfo.position;
        Text placeHeading = GameObject.Find("Text_YourPlace").GetComponent<Text>();
        if (gender == Globals.GENDER.MALE)
            placeHeading.text = lang.GetLocalizedString("YourPlaceMen");
        else
            placeHeading.text = lang.GetLocalizedString("YourPlaceWoman");

        Text placeNumber = GameObject.Find("Text_PlaceNumber").GetComponent<Text>();

        // Get the system language for this device
        SystemLanguage systemLanguage = GameLanguage.GetSystemLanguageForDevice();

        // Correct the text for the place
        switch (systemLanguage)
        {
            // German and Norwegian write ordinals with a trailing dot, so place 3 shows "3.";
            // languages other than English get the bare number.
            case SystemLanguage.German:
            case SystemLanguage.Norwegian:
                placeNumber.text = myPositon.ToString() + ".";
                break;
            case SystemLanguage.English:
                placeNumber.text = GetEnglishPlace(myPositon);
                break;
            default:
                placeNumber.text = myPositon.ToString();
                break;
        }

        Text moneyBeforeRace = GameObject.Find("CountMoney").GetComponent<Text>();

        moneyBeforeRace.text = g.playerExpInfo.moneyGainedFromPosition.ToString();

        Text expBeforeRace = GameObject.Find("CountExp").GetComponent<Text>();

        expBeforeRace.text = g.playerExpInfo.expGained.ToString();

        if (g.gameInfo.gameType == GameType.TOURNAMENT && g.playerExpInfo.position == 1)
        {
            // The player won the tournament
            GameObject prizeGroup = GameObject.Find("Prizes");
            // The third child of Prizes holds the win info shown only for a tournament win. Its
            // trophy sprite name uses tourID plus one, so tourID 0 loads trophy_1_big.
            GameObject winInfo = prizeGroup.GetComponent<RectTransform>().GetChild(2).gameObject;
            winInfo.SetActive(true);

            Image trophyImage = winInfo.GetComponent<RectTransform>().Find("Image").GetComponent<Image>();
            trophyImage.sprite = Resources.Load<Sprite>("trophy_" + (g.gameInfo.tourID + 1).ToString() + "_big");
        }


        GameObject nextEndGame = GameObject.Find("Next_End_Game");
        nextEndGame.GetComponent<Button>().onClick.AddListener(() => { onClick(); });

        if (g.gameInfo.gameType == GameType.FRIENDS_GAME)
        {
            // The cast relies on friends games using GameInfoMultiplayerFriends. A component is
            // added to this object only to make the forget-room call.
            GameInfoMultiplayerFriends giMultiFriends = (GameInfoMultiplayerFriends)g.gameInfo;
            int roomID = giMultiFriends.orginalgameRoomData.room_id;
            FriendsGameControllerNetwork friendsGame = gameObject.AddComponent<FriendsGameControllerNetwork>();
            friendsGame.ForgetFriendsRoom(roomID);
        }
    }

    public void StartAnim()
    {

    }

    public void onClick()
    {
        // Start is called by hand because the object is created with new, not by the engine.
        ChangeSceneScript scene = new ChangeSceneScript();
        scene.Start();
        scene.ChangeScene("MainMenu");

    }

    public string GetEnglishPlace(int place)
    {
        // Places ending in 11–13 take th whatever their last digit: 11 gives 11th and 112 gives
        // 112th, while 21 gives 21st and 102 gives 102nd.
        if (place % 100 >= 11 && place % 100 <= 13)
            return place.ToString() + "th";
        else if (place % 10 == 1)
            return place.ToString() + "st";
        else if (place % 10 == 2)
            return place.ToString() + "nd";
        else if (place % 10 == 3)
            return place.ToString() + "rd";
        else
            return place.ToString() + "th";
    }

    public void Load()
    {

    }


}
