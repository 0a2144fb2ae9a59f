/// <summary>
/// Shows the number of pending friend messages on the career button. InitializeNotifications stores
/// the button, cast to OverlayButtonAnimator, and sets the first count. Each friend-beat-record
/// event then refreshes that count. The handler is subscribed in Awake and removed in OnDisable,
/// and refreshes are skipped until a button is stored.
/// </summary>
public class MainMenuCareerNotifications : MainMenuNoticationsInterface
{
	private UserPreferences userPreferences;
	private OverlayButtonAnimator buttonInstance;

	private void Awake()
	{
		FriendsActionsMessages.OnFriendBeatRecordAction += OnFriendBeatRecord;
	}

	public override void InitializeNotifications(IMainMenuNotificator notificator)
	{
		buttonInstance = (OverlayButtonAnimator)notificator;
		userPreferences = FindObjectOfType<UserPreferences>();
		int notifications = Globals.instance.friendsMessaging.MessagesCount();
		notificator.SetNotifications(notifications);
	}

	public override void OnTargetButtonPressed(IMainMenuNotificator notificator)
	{
	}

	public void UpdateNotificationNumber()
	{
		int notifications = Globals.instance.friendsMessaging.MessagesCount();
		if (buttonInstance != null) {
			buttonInstance.SetNumberOnNotification(notifications);
		}
	}
	
	private void OnFriendBeatRecord(FriendBeatRecordMessage message)
	{
		UpdateNotificationNumber();
	}
	
	private void OnDisable()
	{
		FriendsActionsMessages.OnFriendBeatRecordAction -= OnFriendBeatRecord;
	}
}
