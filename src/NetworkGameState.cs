/// <summary>
/// Phases of a networked game room, from waiting for players to finished.
/// </summary>
public enum NetworkGameState {
	WaitingForPlayers = 1,
	PauseBetweenRounds = 2,
	InGame = 3,
	Finished = 4
}
