/*
 * Runs the tournament info panel: it fades in after creation, callers fill in tournament details,
 * the rank requirement, prize slots per place and a schedule, and it fades out on the back action.
 * iTween drives the fade and sets the CanvasGroup alpha on each update; the completion callback
 * either enables interaction or destroys the panel. Prize slots are instantiated under the rect of
 * place 1, 2 or 3 and tinted with that place's colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentInfoPanelController : MonoBehaviour, IBackAction {

    [Header("General")]
    public float FadingAnimationTime;

    public RectTransform SliderRectTransform;
    public RectTransform ScrollViewRectTransform;
    public RectTransform Content;
    public RectTransform TournamentsInfoPanelContent;

    private CanvasGroup canvasGroup;

    [Header("Tournament Data")]
    public Text TournamentName;
    public Text TournamentStartDate;
    public string TournamentStartSectionName;
    public Text TournamentStartTime;
    public Text TournamentHill;

    [Header("Rank")]
    public Image RequiredRankImage;
    public Text RequiredRankName;

    [Header("Prizes")]
    public Color FirstPlaceColor;
    public Color SecondPlaceColor;
    public Color ThirdPlaceColor;

    public RectTransform FirstPlaceRect;
    public RectTransform SecondPlaceRect;
    public RectTransform ThirdPlaceRect;

    public GameObject LargeSlotChest;

    public GameObject SmallSlotOnlyImage;
    public GameObject SmallSlotImageAndText;
    public GameObject SmallSlotExp;

    [Header("Schedule")]
    public RectTransform ScheduleSectionPanel;

    public GameObject ComingTournamentPrefab;

    /// <summary>
    /// Set by the first back action, so later back presses do not start another fade-out.
    /// </summary>
    private bool exitClicked;

    private const string prefabPath = "OnlineTournaments/UI_Tournament_InfoPanel";

    private readonly float smallSlotStartOffsetX = 20f;
    private readonly float smallSlotOffsetX = 63f;
    private readonly float smallSlotLeftX = 51.5f;
    private readonly float smallSlotCenterX = 84f;

    private readonly float comingTournamentStartOffset = 100f;
    private readonly float comingTournamentOffset = 170f;

    private readonly float scheduleSectionStartOffset = 100f;

    /// <summary>
    /// Starting transparent and non-interactive keeps the panel hidden and unclickable until the
    /// fade-in from Start reaches full alpha.
    /// </summary>
    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
    }

    private void Start()
    {
        Singleton<Globals>.instance.backManager.RegisterObject(this);

        // iTween calls the named methods on this object with values from 0 to 1 over
        // FadingAnimationTime; completion at alpha 1 enables interaction.
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 0,
                "to", 1,
                "time", FadingAnimationTime,
                "onupdate", "OnFadingAnimationUpdate",
                "oncomplete", "OnFadingAnimationCompleted"
        ));

        UpdateSliderPosition();
    }

    /// <summary>
    /// Loads and instantiates the panel prefab from Resources only when no panel is present in the
    /// scene; otherwise it returns null, so callers must check the result before filling the panel.
    /// </summary>
    public static GameObject CreateTournamentInfoPanel()
    {
        if (FindObjectOfType<TournamentInfoPanelController>() == null)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            GameObject instantiatedPrefab = Instantiate(prefab);

            TournamentInfoPanelController tournamentInfoPanelController = instantiatedPrefab.GetComponent<TournamentInfoPanelController>();

            return instantiatedPrefab;
        }

        return null;
    }

    /// <summary>
    /// Plays the reverse fade from 1 to 0; its completion callback then sees an alpha below 1 and
    /// destroys the panel.
    /// </summary>
    public void OnBackAction()
    {
        if (exitClicked == false)
        {
            iTween.ValueTo(gameObject,
                iTween.Hash(
                    "from", 1,
                    "to", 0,
                    "time", FadingAnimationTime,
                    "onupdate", "OnFadingAnimationUpdate",
                    "oncomplete", "OnFadingAnimationCompleted"
            ));

            exitClicked = true;
        }
    }

    /// <summary>
    /// Maps the content's scroll offset to a 0–1 fraction of its scrollable range and moves the
    /// slider down by that fraction of the free track. For example, content 1000 tall in a 400
    /// viewport, scrolled to 300, gives 300/600 = 0.5; a slider 100 tall then sits at
    /// -(400-100)*0.5 = -150. Offsets past the range clamp to the ends of the track.
    /// </summary>
    public void UpdateSliderPosition()
    {
        float pos = Mathf.Clamp(Content.anchoredPosition.y / (Content.rect.height - ScrollViewRectTransform.rect.height), 0, 1);

        float yPos = -(ScrollViewRectTransform.rect.height - SliderRectTransform.rect.height) * pos;

        SliderRectTransform.anchoredPosition = new Vector2(SliderRectTransform.anchoredPosition.x, yPos);
    }

    public void SetTournamentData(string tournamentName, string tournamentDate, string tournamentTime, string tournamentHill)
    {
        TournamentName.text = tournamentName;

        // Without a LanguageController the prefix stays empty, so the date text starts with a
        // space.
        string localizedStartDate = string.Empty;
        LanguageController lc = FindObjectOfType<LanguageController>();
        if (lc != null)
        {
            localizedStartDate = lc.GetLocalizedString(TournamentStartSectionName);
        }


        TournamentStartDate.text = localizedStartDate + " " + tournamentDate;
        TournamentStartTime.text = tournamentTime;
        TournamentHill.text = tournamentHill;
    }

    public void SetRequiredRankInfo(string rankName, Sprite rankImage)
    {
        RequiredRankName.text = rankName;
        RequiredRankImage.sprite = rankImage; ;
        RequiredRankImage.SetNativeSize();
    }

    /// <summary>
    /// Maps places 1 to 3 to their colours; any other place gets a Color with all components zero,
    /// which is fully transparent.
    /// </summary>
    private Color GetPlaceColor(int place)
    {
        switch (place)
        {
            case 1:
                return FirstPlaceColor;

            case 2:
                return SecondPlaceColor;

            case 3:
                return ThirdPlaceColor;
        }

        return new Color();
    }

    /// <summary>
    /// Maps places 1 to 3 to their prize rects; any other place gives null.
    /// </summary>
    private RectTransform GetPlaceRect(int place)
    {
        switch (place)
        {
            case 1:
                return FirstPlaceRect;

            case 2:
                return SecondPlaceRect;

            case 3:
                return ThirdPlaceRect;
        }

        return null;
    }

    /// <summary>
    /// Creates one large chest slot under the place's rect. GetComponentsInChildren includes the
    /// slot's own Image, which takes the place colour, while every child Image takes the chest
    /// sprite.
    /// </summary>
    public void CreateChestSlot(int place, Sprite chestImage)
    {
        Color placeColor = GetPlaceColor(place);
        RectTransform placeRect = GetPlaceRect(place);

        GameObject largeSlotChest = Instantiate<GameObject>(LargeSlotChest, placeRect);
        largeSlotChest.name = "LargeSlotChest";

        Image[] images = largeSlotChest.GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            if (image.gameObject == largeSlotChest.gameObject)
            {
                image.color = placeColor;
            }
            else
            {
                image.sprite = chestImage;
            }
        }
    }

    public GameObject CreateSmallOnlyImageSlot(int place, Sprite iconImage, int slotNumber, int targetSlotNumber)
    {
        Color placeColor = GetPlaceColor(place);
        RectTransform placeRect = GetPlaceRect(place);

        return CreateSmallSlot(placeColor, placeRect, iconImage, slotNumber, targetSlotNumber, SmallSlotOnlyImage);
    }

    public GameObject CreateSmallImageAndTextSlot(int place, Sprite iconImage, string valueText, int slotNumber, int targetSlotNumber)
    {
        Color placeColor = GetPlaceColor(place);
        RectTransform placeRect = GetPlaceRect(place);

        GameObject smallSlotImageAndText = CreateSmallSlot(placeColor, placeRect, iconImage, slotNumber, targetSlotNumber, SmallSlotImageAndText);
        smallSlotImageAndText.GetComponentInChildren<Text>().text = valueText;

        return smallSlotImageAndText;
    }

    /// <summary>
    /// Shared builder for small slots: targetSlotNumber is how many slots the place shows, and
    /// slotNumber is this slot's index. For 3 slots, x = 20 + 63 * n gives 20, 83 and 146; for 2
    /// slots, x = 51.5 + 63 * n gives 51.5 and 114.5; a single slot is centred at 84. Any other
    /// count keeps the prefab's position.
    /// </summary>
    private GameObject CreateSmallSlot(Color placeColor, RectTransform placeRect, Sprite iconImage, int slotNumber, int targetSlotNumber, GameObject slotPrefab)
    {
        GameObject smallSlot = Instantiate<GameObject>(slotPrefab, placeRect);
        smallSlot.name = "SmallSlotImageAndText" + slotNumber.ToString();

        RectTransform rt = smallSlot.GetComponent<RectTransform>();
        if (targetSlotNumber == 3)
        {
            rt.anchoredPosition = new Vector2(smallSlotStartOffsetX + smallSlotOffsetX * slotNumber, rt.anchoredPosition.y);
        }
        else if (targetSlotNumber == 2)
        {
            rt.anchoredPosition = new Vector2(smallSlotLeftX + smallSlotOffsetX * slotNumber, rt.anchoredPosition.y);
        }
        else if (targetSlotNumber == 1)
        {
            rt.anchoredPosition = new Vector2(smallSlotCenterX, rt.anchoredPosition.y);
        }

        // The root Image takes the place colour; child Images take the icon and resize to its
        // native size.
        Image[] images = smallSlot.GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            if (image.gameObject == smallSlot.gameObject)
            {
                image.color = placeColor;
            }
            else
            {
                image.sprite = iconImage;
                image.SetNativeSize();
            }
        }

        return smallSlot;
    }


    /// <summary>
    /// Stacks one entry per schedule item downwards, with entry i at y = -(100 + 170 * i), so
    /// entries 0 and 1 sit at -100 and -270. The schedule panel then becomes 100 + 170 * count tall
    /// (610 for three entries), and the scroll content is sized to the info section plus that
    /// height minus 60.
    /// </summary>
    public void CreateComingTournamentsSchedule(List<TournamentInfoSchedule> tournamentInfoSchedules)
    {
        for (int i = 0; i < tournamentInfoSchedules.Count; i++)
        {
            GameObject tournament = Instantiate<GameObject>(ComingTournamentPrefab, ScheduleSectionPanel.transform);
            tournament.name = "Tournament" + i.ToString();

            RectTransform rt = tournament.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -(comingTournamentStartOffset + comingTournamentOffset * i));

            tournament.GetComponent<ComingTournament>().SetTournamentData(tournamentInfoSchedules[i].dateAndHill, tournamentInfoSchedules[i].firstRoundDate, tournamentInfoSchedules[i].secondRoundDate);
        }

        ScheduleSectionPanel.sizeDelta = new Vector2(ScheduleSectionPanel.sizeDelta.x, scheduleSectionStartOffset + comingTournamentOffset * tournamentInfoSchedules.Count);

        Content.sizeDelta = new Vector2(Content.sizeDelta.x, TournamentsInfoPanelContent.sizeDelta.y + ScheduleSectionPanel.sizeDelta.y - 60f);
    }

    private void OnFadingAnimationUpdate(float value)
    {
        canvasGroup.alpha = value;
    }

    /// <summary>
    /// Tells a fade-in from a fade-out by the final alpha: exactly 1 enables interaction, and
    /// anything else destroys the panel.
    /// </summary>
    private void OnFadingAnimationCompleted()
    {
        if (canvasGroup.alpha == 1)
        {
            canvasGroup.interactable = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Builds the experience prize. The slot's own Image takes the place colour, and its text reads
    /// a plus sign, the amount and the localized suffix, for example +250 followed by the
    /// TournamentInfoPanel_Exp string.
    /// </summary>
    public void CreateSmallSlotExp(int place, int exp)
    {
        Color placeColor = GetPlaceColor(place);
        RectTransform placeRect = GetPlaceRect(place);

        GameObject smallSlotExp = Instantiate<GameObject>(SmallSlotExp, placeRect);
        smallSlotExp.name = "SmallSlotExp";
        Image image = smallSlotExp.GetComponent<Image>();
        image.color = placeColor;

        Text smallSlotExpText = smallSlotExp.GetComponentInChildren<Text>();
        smallSlotExpText.text = "+" + exp + Singleton<LanguageController>.instance.GetStringWithNewLinesAndSpaces("TournamentInfoPanel_Exp");
    }
}
