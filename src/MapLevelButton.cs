/*
 * Drives one level button on a region map. Start sets the shadow sprite from the boss flag and
 * time of day, and the K-point and name text from the hill whose id is idSkoczni.
 * MainMenuMapController then calls SetLevelUnlocked, SetLevelUnlockingAnimation or SetLevelLocked,
 * which choose sprites and attach the click listener. Unlocked buttons open a hill info window
 * with the medal and clear any friends' record notification; locked ones show a locked-hill panel.
 * Sprites come from Resources under "Levels/", by names built from the boss flag, medal and time
 * of day.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapLevelButton : MonoBehaviour 
{
    Button button;

    public string idSkoczni;
    public bool isBossLevel;
    /// <summary>
    /// Set only in SetLevelUnlocked. Buttons set through the animation path keep the default value,
    /// which is passed to the info window as it is.
    /// </summary>
    MEDAL_TYPE medalType;

    public GameObject hillInfoWindow;
    HillInfo window;

    MainMenuMapController mapController;

    public enum DayTime : int { Day, Night, Sunset };
    public DayTime dayTime;

    /// <summary>
    /// When set, the first click shrinks it, removes the friend message for this hill and refreshes
    /// both notification counts, then clears it, so later clicks skip that step.
    /// </summary>
    [HideInInspector] public GameObject recordNotification;


    [Space(10)]
    public Color firstPlaceTextColor;
    public Color secondPlaceTextColor;
    public Color thirdPlaceTextColor;
    public Color noPlaceTextColour;


    #region Panel Content

    [Space(10)]

    [Header("Panel Content")]

    public Image shadowImage;

    public Image hillImage;

    public Text kPointText;
    public Text hillNameText;

    #endregion

    void Start ()
    {
        DefineConnections();

        SetShadow();

        HillsManager hillsManager = new HillsManager();
        // idSkoczni must parse as an int, or int.Parse throws.
        Hill hill = hillsManager.GetHill(int.Parse(this.idSkoczni));

        SetPointK(hill.constructionPoint);
        SetHillName(hill.name);
    }

    void DefineConnections()
    {
        button = GetComponent<Button>();

        mapController = FindObjectOfType<MainMenuMapController>();
    }

    void OnButtonClick()
    {
        InformMapController();
        // A new info window is instantiated on every click.
        window = Instantiate(hillInfoWindow).GetComponentInChildren<HillInfo>();
        window.ShowInfo(this.idSkoczni, this.isBossLevel, this.medalType);

        FindObjectOfType<AudioController>().Play("snd_button", null, true, false);

        if (recordNotification != null)
        {
            recordNotification.GetComponent<FriendsRecordNotificationAnimator>().ScaleDownNotification();
            Singleton<Globals>.instance.friendsMessaging.RemoveMessageForHill(int.Parse(idSkoczni));
            recordNotification = null;
            FindObjectOfType<MainMenuCareerNotifications>().UpdateNotificationNumber();

            if (mapController.ClickedCountryObject != null)
            {
                mapController.ClickedCountryObject.UpdateNotificationsNumberInRegion();
            }
        }
    }

    void InformMapController()
    {
        if (mapController != null)
        {
            mapController.OnLevelButtonPressed();
        }
    }

    void OnLockedButtonClick()
    {
        HillJumpInfoLocked hillJumpInfoLocked = GameObject.Find("UI_HillJumpLocked").GetComponent<HillJumpInfoLocked>();
        hillJumpInfoLocked.ShowLockedHillInfo();
    }

    public void SetLevelUnlocked(int bestRankingPosition)
    {
        // The medal is set before the listener is attached, so a click passes the correct medal to
        // the window.
        SetMedalType(bestRankingPosition);

        //Sometimes Unity tends to swap Start() and setting the button methods order so this is temporary fix
        if (this.button == null)
        {
            this.button = GetComponent<Button>();
        }

        if (this.button != null)
        { 
            this.button.onClick.AddListener(delegate { OnButtonClick(); });
        }

        SetButtonSprite(bestRankingPosition);
        SetFontColour(bestRankingPosition);
    }

    private void SetMedalType(int bestRankingPosition)
    {
        // Positions above 3 give NONE; 0 or negative positions match no case and leave medalType
        // unchanged.
        if (bestRankingPosition > 3)
        {
            medalType = MEDAL_TYPE.NONE;
        } else
        { 
            switch(bestRankingPosition)
            {
                case 1:
                    medalType = MEDAL_TYPE.GOLD;
                    break;
                case 2:
                    medalType = MEDAL_TYPE.SILVER;
                    break;
                case 3:
                    medalType = MEDAL_TYPE.BRONZE;
                    break;
            }
        }
    }

    void SetButtonSprite(int bestRankingPosition)
    {
        // setting spritePath
        string spritePath = "";

        if (isBossLevel)
        {
            spritePath = "epic_level";
        }
        else
        {
            spritePath = "normal_level";
        }

        // For example, a boss level with position 2 loads "epic_level_silver". Positions outside 1
        // to 3 keep plain "epic_level" or "normal_level".
        switch(bestRankingPosition)
        {
            case 1:
                spritePath += "_gold";
                break;

            case 2:
                spritePath += "_silver";
                break;

            case 3:
                spritePath += "_bronze";
                break;
        }

        Sprite newSprite = LoadSprite(spritePath);

        hillImage.sprite = newSprite;
    }

    void SetPointK(int kPoint)
    {
        if (kPointText == null)
            return;

        if (isBossLevel)
        {
            this.kPointText.text = "K-" + kPoint;
        }
        else
        {
            this.kPointText.text = "K" + kPoint;
        }
    }

    void SetFontColour(int place)
    {
        if (kPointText == null)
            return;

        // Text colour follows the same rule as the sprite: places outside 1 to 3 use
        // noPlaceTextColour.
        Color colour = noPlaceTextColour;

        switch(place)
        {
            case 1:
                colour = firstPlaceTextColor;
                break;
            case 2:
                colour = secondPlaceTextColor;
                break;
            case 3:
                colour = thirdPlaceTextColor;
                break;
        }

        kPointText.color = colour;
    }

    void SetHillName(string hillName)
    {
        if (hillNameText == null)
            return;

        this.hillNameText.text = hillName;
    }

    void SetShadow()
    {
        if (shadowImage == null)
            return;

        string spritePath = "";

        if (isBossLevel)
        {
            spritePath = "epic";
        }
        else
        {
            spritePath = "normal";
        }

        // For example, a normal level at sunset gives "normal_level_shadow_sunset"; Day adds no
        // suffix.
        spritePath += "_level_shadow";

        switch (dayTime)
        {
            case DayTime.Day:
 
                break;

            case DayTime.Night:
                spritePath += "_night";
                break;

            case DayTime.Sunset:
                spritePath += "_sunset";
                break;
        }

        Sprite newSprite = LoadSprite(spritePath);

        shadowImage.sprite = newSprite;
    }

    public void SetLevelLocked()
    {
        if (isBossLevel)
        {
            Sprite newSprite = LoadSprite("epic_level_locked");
            hillImage.sprite = newSprite;

            // Boss buttons hide both texts here without the null checks the setters use, so both
            // references must be assigned.
            kPointText.enabled = false;
            hillNameText.enabled = false;
        }
        else
        {
            // Normal levels keep their sprite and show the SnowLock overlay child instead.
            transform.FindDeepChild("SnowLock").gameObject.SetActive(true);
        }

        if (this.button == null)
        {
            this.button = GetComponent<Button>();
        }

        if (this.button != null)
        {
            this.button.onClick.AddListener(delegate { OnLockedButtonClick(); });
        }
    }

    public void SetLevelUnlockingAnimation()
    {
        // Boss levels get no snow lock fade, only the unlocked click listener.
        if (!isBossLevel)
        {
            Transform snowLock = transform.FindDeepChild("SnowLock");
            snowLock.gameObject.SetActive(true);
            Image snowLockImage = snowLock.GetComponent<Image>();

            StartCoroutine(UnlockingAnimation(snowLockImage));
        }

        if (this.button == null)
        {
            this.button = GetComponent<Button>();
        }

        if (this.button != null)
        {
            this.button.onClick.AddListener(delegate { OnButtonClick(); });
        }
    }

    IEnumerator UnlockingAnimation(Image snowLockImage)
    {
        float snowLockAlpha = snowLockImage.color.a;
        Color color = snowLockImage.color;

        // Alpha falls by 1 per second, so a fully opaque lock clears in about a second. The loop
        // ends at 0 or below, and the object stays active but transparent.
        while (snowLockAlpha > 0)
        {
            color.a -= 1f * Time.deltaTime;
            snowLockImage.color = color;
            snowLockAlpha = color.a;

            yield return null;
        }
    }

    Sprite LoadSprite(string name)
    {
        // Resources.Load returns null when no sprite exists at the path, which leaves the image
        // with no sprite.
        return Resources.Load<Sprite>("Levels/" + name);
    }


}
