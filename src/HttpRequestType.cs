/// <summary>
/// Labels each kind of HTTP request with a fixed numeric code, 1 to 34 plus Test, while Error takes
/// 0; a second enum below classifies how a request ended.
/// </summary>
public enum HttpRequestType {
	Error = 0,
	Register = 1,
	Login = 2,
	SaveHillRecord = 3,
	SaveHillsRecords = 4,
	SaveUserPreferences = 5,
	GetHillRecord = 6,
	GetHillRecords = 7,
	GetUserRecords = 8,
	SetFacebookId = 9,
	CreateNewGame = 10,
	GetRoomState = 11,
	SetNewData = 12,
	SetNewUserName = 13,
	CreateNewFriendsGame = 14,
	GetFriendsAllRoomsData = 15,
	ForgetFriendsRoom = 16,
	PushNotificationRegisterDevice = 17,
	GetRankRangeResponse = 18,
	GetRankPointsResponse = 19,
	WipeoutDataForNewSeasonSucess = 20,
	GetRanksRanking = 21,
	GetFriendsRanking = 22,
	GetServerTime = 23,
	GetActiveTournaments = 24,
	RegisterToTournament = 25,
	GetTournamentGame = 26,
	SetTournamentMove = 27,
	GetFacebookGameState = 28,
	SetFacebookNewMove = 29,
	ForgetOnlineTournament = 30,
	GetActionMessages = 31,
	RemoveActionMessage = 32,
	GetFriendsRecordsOnHill = 33,
	SetFacebookFriends = 34,

	/// <summary>
	/// Test sits at 666, well apart from the contiguous 0 to 34 codes.
	/// </summary>
	Test					= 666
}

/// <summary>
/// Request outcome; Ok is 3, and the three failure kinds take 0 to 2.
/// </summary>
public enum HttpResponseResult {
	Error = 0,
	HttpError = 1,
	NetworkError = 2,
	Ok = 3
}
