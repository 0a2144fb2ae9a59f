/*
 * Holds one tournament's hills, current hill, classification, trophy sprite, unlock state and win
 * count.
 */
using System.Collections.Generic;

public class TournamentInfo{

	public int tournamentID;
	public int lvlToUnlock = 5;

	public string name = null;

	public List<Hill> hills = null;

	public int currentHill;

	public List<PlayerScore> classification = null;

	public string trophySprite = null;

	public bool unlocked;

	public int timesWon;
}
