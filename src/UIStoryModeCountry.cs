/*
 * Drives one country tile on the story-mode screen. Intialize stores the region, its unlock state
 * and the missing medal count, then fills in the flag, panel sprite, medals panel and localized
 * name. Selecting the tile either opens the region map or shows the locked popup. While the tile
 * is enabled it listens for friend record messages and keeps a badge showing how many messages
 * concern the region's hills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIStoryModeCountry : MonoBehaviour {

	[Header("Sprites")]
	[SerializeField]
	private Sprite unlockedPanelSprite, lockedPanelSprite;

	private bool unlocked;
	private int missingMedals = 0;

	[Header("Panel content")]
	[SerializeField]
	private Image countryFlagImage;
	[SerializeField]
	private UIStoryModeMedalsPanel medalsPanel;
	[SerializeField]
	private Text countryNameText;
	[SerializeField]
	private UnityEngine.UI.Image padlockImage;
	[SerializeField]
	private Transform notificationOrigin;

	private Region region;
	private GameObject notificationObject;
	private UIStoryModeController storyModeController;

	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable means only enabled tiles react to
		// messages.
		FriendsActionsMessages.OnFriendBeatRecordAction += OnFriendBeatRecord;	
	}

	#region Public Methods
	public void Intialize(Region region, bool unlocked, int missingMedals){
		this.region = region;
		this.unlocked = unlocked;
		this.missingMedals = missingMedals;

		InitializeUI();

		// OnCountrySelected depends on this lookup, so Intialize must run before the tile can be
		// clicked.
		storyModeController = GameObject.FindObjectOfType<UIStoryModeController>();
	}

	private void InitializeUI(){
		CountryFlagsManager countryFlagsManager = GameObject.FindObjectOfType<CountryFlagsManager>();
		CountryFlag countryFlag = countryFlagsManager.GetCountryFlag(region.worldName);

		if(unlocked){
			countryFlagImage.sprite = countryFlag.unlockedSprite;
			GetComponent<Image>().sprite = unlockedPanelSprite;
		}
		else{
			countryFlagImage.sprite = countryFlag.lockedSprite;
			GetComponent<Image>().sprite = lockedPanelSprite;
			// The padlock is only ever switched on here, because a tile is set up once.
			padlockImage.enabled = true;
		}

		medalsPanel.Initialize(region.worldName, unlocked);

		countryNameText.text = Singleton<LanguageController>.instance.GetLocalizedString(region.worldName);
	}

	public void OnCountrySelected(){

		// Clicks are ignored while the controller reports its animation as running, and the button
		// sound plays only when the selection goes ahead.
		if(!storyModeController.IsAnimationEnded()) {
			return;
		}

		SelectCountry();

		Singleton<AudioController>.instance.Play("snd_button");
	}

	public void SelectCountry(){

		if(unlocked){

			GameObject.FindObjectOfType<MainMenuMapController>().LoadRegionPrefab(region.id);
			GameObject.FindObjectOfType<MainMenuMapController>().ClickedCountryObject = this;

			GameObject.FindObjectOfType<UIStoryModeController>().FadeOut();
			GameObject.FindObjectOfType<UIStoryModeController>().SerializeScrollRectPosition();

			LastActiveMenu.Set(LastActiveMenu.Menu.Map);
			Singleton<Globals>.instance.lastActiveMapRegion = region.id;

		}else{
			// Only one popup can exist at a time, so clicking while one is open does nothing.
			if(GameObject.FindObjectOfType<LockedCountryPopUpController>() == null){
				LockedCountryPopUpController lockedCountryPopUpController = GameObject.Instantiate(Resources.Load<LockedCountryPopUpController>("UI/LockedCountryPopUp"));
				lockedCountryPopUpController.Initialize(missingMedals);
			}
		}
	}

	private List<int> CreateListOfHillsInRegion(){
		List<int> idList = new List<int>();
		HillsManager hillsManager = new HillsManager();
		List<Hill> hillsList = hillsManager.GetHills(region.worldName);
		foreach(Hill hill in hillsList){
			idList.Add(hill.id);
		}
		return idList;
	}

	public int GetRegionId(){
		return region.id;
	}

	public void SetupNotification(int value)
	{
		// Zero or negative values create no badge.
		if( value > 0)
		{
			notificationObject = Instantiate(Resources.Load("Overlay/NotificationObjectOnCountry"), notificationOrigin) as GameObject;
			SetNotificationNumber(value);
			return;
		}
	}
	/// <summary>
	/// Updates, removes or creates the badge. With a badge showing 3, passing 0 destroys it. With
	/// no badge, passing 0 does nothing, and passing 4 creates one showing 4.
	/// </summary>
	public void SetNotificationNumber(int number)
	{
		if (notificationObject != null) {
			if (number > 0) {
                notificationObject.transform.FindDeepChild("NotificationPanelText").GetComponent<Text>().text = number.ToString();
            } else {
				Destroy(notificationObject);
				notificationObject = null;
			}
		} else {
			SetupNotification(number);
		}
	}

	public void UpdateNotificationsNumberInRegion()
	{
		List<Hill> hills = new HillsManager().GetHills(region.worldName);
		List<int> ids = new List<int>();

		foreach(Hill hill in hills)
		{
			ids.Add (hill.id);
		}

		// Recounts from Globals on every friend message, whatever hill the message is about.
		SetNotificationNumber (Singleton<Globals>.instance.friendsMessaging.MessagesForHillsCount(ids));
	}

	public void OnFriendBeatRecord(FriendBeatRecordMessage message)
	{
		UpdateNotificationsNumberInRegion();
	}

	#endregion

	public void OnDisable()
	{
		FriendsActionsMessages.OnFriendBeatRecordAction -= OnFriendBeatRecord;	
	}
}
