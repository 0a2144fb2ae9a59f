/*
 * Counts rivalry notifications: Facebook friend game rooms that need the player's attention, plus
 * active online tournament notifications. The sum goes to the button. InitializeNotifications
 * stores the button and preferences, then posts a GetFriendsAllRoomsData request with this object
 * as receiver if the player is logged into Facebook. Otherwise it sends the count immediately.
 * OnMessageReceived handles only successful replies of that type; it recounts the rooms and sends
 * the count again.
 */
using UnityEngine;

public class MainMenuRivalryNotifications : MainMenuNoticationsInterface, INetworkReciver
{
	protected IMainMenuNotificator notificator;
	protected UserPreferences uPrefs;
	protected FacebookController fbController;

	protected int facebookNotifications;

	public override void InitializeNotifications(IMainMenuNotificator notificator)
	{
		DefineConnections(notificator);
		InitializeFacebookNotifications();
	}

	protected void DefineConnections(IMainMenuNotificator notificator)
	{
		this.notificator = notificator;
		uPrefs = FindObjectOfType<UserPreferences>();
	}

	protected void InitializeFacebookNotifications()
	{
		fbController = FindObjectOfType<FacebookController>();
		// Without preferences, a controller or a Facebook login, no request is made; the count is
		// sent with facebookNotifications at its current value, which starts at 0.
		if (uPrefs == null || fbController == null || !fbController.IsUserLoggedIn())
		{
			SendNotification();
			return;
		}

        HttpRequest httpRequest = new HttpRequest();
        httpRequest.requestType = HttpRequestType.GetFriendsAllRoomsData;
        httpRequest.sender = this;

        NetworkGetFriendsAllRoomsData getFriendsAllRoomsData = new NetworkGetFriendsAllRoomsData();
        getFriendsAllRoomsData.user_id = uPrefs.playerData.userId;
        getFriendsAllRoomsData.ios = Globals.instance.ios;

        httpRequest.data = JsonUtility.ToJson(getFriendsAllRoomsData);

        HttpNetworkManager.instance.HttpRequest(httpRequest);
	}

	public override void OnTargetButtonPressed(IMainMenuNotificator notificator)
	{
	}

	public void OnMessageReceived(HttpResponse response)
	{
		// A failed reply, or one of another type, leaves the button unchanged.
		if (response.result == HttpResponseResult.Ok && response.requestType == HttpRequestType.GetFriendsAllRoomsData)
		{
			OnFacebookGamesReceived(response.data);
		}
	}

	private void OnFacebookGamesReceived(string data)
	{
		NetworkFriendsAllRoomData allRooms = JsonUtility.FromJson<NetworkFriendsAllRoomData>(data);
		if (allRooms != null) {
			// Reset before counting so that repeated replies replace the count instead of adding
			// to it.
			facebookNotifications = 0;
			// Each room adds at most one. The first matching check (disconnected, finished or
			// player's turn) counts it and skips the rest.
			foreach (NetworkGameRoomData room in allRooms.user_games) {
				NetworkUser localUser = FindLocalUserFacebook(room);
				// jesli nie znajdujemy lokalnego uzytkownika wezla to nie interesuje nas taki pokoj
				if (localUser == null) {
					continue;
				}
				// jesli wykryta zostaje dyskwalifikacja to nie patrzymy na dalsze wskazniki
				if (IsDisqualificationFacebook(localUser)) {
					facebookNotifications++;
					continue;
				}
				// jesli wykryty zostaje koniec gry to nie interesuje nas dalsza analiza rozgrywki
				if (IsGameEndedFacebook(room)) {
					facebookNotifications++;
					continue;
				}
				// jesli wykryty zostaje ruch na planszy w ktorym nie bierzemy udzialu badz rozpoczecie gry to wyswietlamy wskaznik
				if (IsYourTurnFacebook(room, localUser)) {
					facebookNotifications++;
				}
			}
		}
		SendNotification();
	}

	private bool IsYourTurnFacebook(NetworkGameRoomData room, NetworkUser localUser)
	{
		// The player has already moved this round when their move count equals current_round + 1.
		// With current_round 2, three moves means it is not their turn and two moves means it is.
		if (localUser.moves.Count == room.current_round + 1) {
			return false;
		}
		return true;
	}

	private bool IsGameEndedFacebook(NetworkGameRoomData room)
	{
		if (room.finished == 1) {
			return true;
		}
		return false;
	}

	private bool IsDisqualificationFacebook(NetworkUser localUser)
	{
		if (localUser.is_connected == 0) {
			return true;
		}
		return false;
	}

	private NetworkUser FindLocalUserFacebook(NetworkGameRoomData roomData)
	{
		for (int i = 0; i < roomData.users.Count; i++) {
			// The player is matched by Facebook id; the first matching user is returned.
			if (roomData.users[i].facebook_id == fbController.GetUserId()) {
				return roomData.users[i];
			}
		}
		return null;
	}

	protected virtual void SendNotification()
	{
		int notifications = facebookNotifications;
		// Tournament notifications are evaluated against the local clock.
		notifications = notifications + Globals.instance.onlineTournamentActiveNotifications.ActiveNotifications(System.DateTime.Now);
		notificator.SetNotifications(notifications);
	}
}
