/*
 * Runs the friends-game summary flow for an online tournament by switching the HTTP request types
 * to the tournament endpoints. It sends its own room-state request keyed by tournament id, and it
 * stamps every cached move with that id while clearing the local reminder and active-tournament
 * notifications for the current round.
 */
using System.Collections.Generic;

public class GameInfoMultiplayerOnlineTournament : GameInfoMultiplayerFriends
{
	public NetworkOnlineTournament tournamentData;

	public GameInfoMultiplayerOnlineTournament(GameType gameType, List<string> hillsId, List<string> localHumanPlayerNames, NetworkGameRoomData gameRoom, NetworkOnlineTournament tournamentData)
		: base(gameType, hillsId, localHumanPlayerNames, gameRoom)
	{
		// Every request and cached move reads this tournament's id.
		this.tournamentData = tournamentData;
	}
	
	override protected void SetHttpRequestTypes()
	{
		getRoomState = HttpRequestType.GetTournamentGame;
		setNewData = HttpRequestType.SetTournamentMove;
	}
	
	public override void SendGetRoomStateRequest()
	{
		HttpRequest setReq = new HttpRequest();
		setReq.requestType = getRoomState;
		setReq.sender = this;

		// The request body carries the tournament id, the local user id and the platform flag from
		// Globals, serialized with JsonUtility.
		NetworkGetTournamentGame request = new NetworkGetTournamentGame();
		request.tournament = tournamentData.id;
		request.user_id = userPreferences.playerData.userId;
		request.ios = globals.ios;

		setReq.data = UnityEngine.JsonUtility.ToJson(request);

		HttpNetworkManager.instance.HttpRequest(setReq);
	}
	
	override protected void CreateCachedMove(float distance, float score)
	{
		// The base move is built first so the tournament id is added to the finished cachedMove.
		base.CreateCachedMove(distance, score);
		cachedMove.tournament = tournamentData.id;
		// Both the local push reminder and the active-notification entry are removed for this
		// tournament and round_id.
		Singleton<Globals>.instance.localPushNotificationsController.RemoveJumpReminderNotificationOnTournament(tournamentData.id, round_id);
		Singleton<Globals>.instance.onlineTournamentActiveNotifications.RemoveTournamentAction(tournamentData.id, round_id);
	}

}
