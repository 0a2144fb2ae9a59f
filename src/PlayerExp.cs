/*
 * Tracks player experience and money rewards and works out level-ups. The constructor reads a
 * level threshold table and a per-position bonus table from INI text assets. The addExp,
 * addExpTour and AddClearExp methods each reset the per-award counters and add experience to the
 * saved jumper data. They then call checkIfLevelUp, which consumes thresholds from getNextLevel
 * while enough experience remains, credit position and level money through AddMoney, and save. The
 * public counters hold the results of the last award only, for code that reports them afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelExp
{
	public int level;
	public int exp;
	public int money;

	public LevelExp(int level, int exp, int money)
	{
		this.level = level;
		this.exp = exp;
		this.money = money;
	}
}

public class PositionBonus
{
	public int position;
	public int normalExp;
	public int bossExp;
	public int money;

	public PositionBonus(int position, int normalExp, int bossExp, int money)
	{
		this.position = position;
		this.normalExp = normalExp;
		this.bossExp = bossExp;
		this.money = money;
	}

}

public class PlayerExp
{
	private Globals globals;
	private UserPreferences userPreferences;
	/// <summary>
	/// Entries from the "level_N" sections; the reader starts at N = 2 and stops at the first
	/// missing number.
	/// </summary>
	private List<LevelExp> levelExp = new List<LevelExp>();
	public List<PositionBonus> positionBonus = new List<PositionBonus>();
	public int expGained;
	public int moneyGainedFromPosition;
	public int moneyGainedFromLevel;
	public int levelGained;
	public int position;
	/// <summary>
	/// Fallback threshold returned once the table has no entry for the next level; its level field
	/// is -1.
	/// </summary>
	LevelExp defaultLevelExp;
	
	public PlayerExp()
	{
		findGlobals();
		loadLevelExp();
		loadPositionBonus();
	}
	
	void loadLevelExp()
	{

		INIParser ini = new INIParser();
		TextAsset txt = Resources.Load("PlayerExp") as TextAsset;
		// Sections are read consecutively, so a gap ends the table: with level_2, level_3 and
		// level_5 present, level_5 is never loaded.
		int i = 2;
		ini.Open(txt);
		
		while (true)
		{
			string sectionName = "level_" + i;
			if (ini.IsSectionExists(sectionName))
			{
				// A section without an "exp" key gets a threshold of 10000000, which in effect
				// blocks that level.
				int exp = int.Parse(ini.ReadValue(sectionName, "exp", "10000000"));
				int money = int.Parse(ini.ReadValue(sectionName, "money", "0"));
				levelExp.Add(new LevelExp(i, exp, money));
				i++;
			}
			else
			{
				break;
			}
		}
		
		string defaultExpSectionName = "default";
		int defaultExp = int.Parse(ini.ReadValue(defaultExpSectionName, "exp", "10000000"));
		int defaultMoney = int.Parse(ini.ReadValue(defaultExpSectionName, "money", "0"));
		defaultLevelExp = new LevelExp(-1, defaultExp, defaultMoney);
		
		ini.Close();
	}
	
	
	void loadPositionBonus()
	{
		INIParser ini = new INIParser();
		TextAsset txt = Resources.Load("PositionBonus") as TextAsset;
		// Positions are numbered from 1 and, like the level table, stop at the first missing
		// "place_N" section.
		int i = 1;
		ini.Open(txt);
		
		while (true)
		{
			string sectionName = "place_" + i;
			if (ini.IsSectionExists(sectionName))
			{
				int normalExp = int.Parse(ini.ReadValue(sectionName, "normalExp", "0"));
				int bossExp = int.Parse(ini.ReadValue(sectionName, "bossExp", "0"));
				int money = int.Parse(ini.ReadValue(sectionName, "money", "0"));
				positionBonus.Add(new PositionBonus(i, normalExp, bossExp, money));
				i++;
			}
			else
			{
				break;
			}
		}
		
		ini.Close();
	}
	
	
	void findGlobals()
	{
		if (globals == null)
		{
			globals = Object.FindObjectOfType(typeof(Globals)) as Globals;
		}
		if (userPreferences == null)
		{
			userPreferences = Object.FindObjectOfType(typeof(UserPreferences)) as UserPreferences;
		}
	}
	
	/// <summary>
	/// Position is not reset here, so AddClearExp leaves the previous value in place.
	/// </summary>
	public void clearData()
	{
		moneyGainedFromLevel = 0;
		expGained = 0;
		moneyGainedFromPosition = 0;
		levelGained = 0;
	}


	/// <summary>
	/// The pos argument picks the keys and tourId the section.
	/// </summary>
	public void addExpTour(int pos, int tourId)
	{
		findGlobals();
		INIParser ini = new INIParser();
		TextAsset txt = Resources.Load("Tournaments/tournaments") as TextAsset;
		ini.Open(txt);

		position = pos;
		clearData();
		// Keys are suffixed with the position, e.g. pos 3 in tour 7 reads "exp3" and "money3" from
		// section "turniej_7", both defaulting to 0.
		expGained += ini.ReadValue("turniej_" + tourId, "exp" + pos, 0);
		moneyGainedFromPosition = ini.ReadValue("turniej_" + tourId, "money" + pos, 0);

		JumperStatistic stat = JumperStatistics.GetStatistic("Negotiation", false);
		// Negotiation scales only position money: 1000 money at level 2 with a ratio of 0.05 gives
		// 1000 + round(1000 × 0.1) = 1100. Level-up money added later is not scaled.
		moneyGainedFromPosition += Mathf.RoundToInt(moneyGainedFromPosition * (userPreferences.playerData.jumperData.negotiationsLevel * stat.ratio));

		userPreferences.playerData.jumperData.currentExp += expGained;
		checkIfLevelUp();

		AddMoney(moneyGainedFromPosition, moneyGainedFromLevel);

		userPreferences.Save(false);

		ini.Close();
	}	
	
	public void addExp(int position, bool isBoss = false)
	{
		findGlobals();
		this.position = position;
		clearData();
		int i;
		// A position not in the table leaves experience and position money at 0, but the data is
		// still saved.
		for (i = 0; i < positionBonus.Count; i++)
		{
			if (positionBonus[i].position == position)
			{
				if (isBoss)
				{
					expGained += positionBonus[i].bossExp;
				}
				else
				{
					expGained += positionBonus[i].normalExp;
				}
				moneyGainedFromPosition = positionBonus[i].money;
				break;
			}
		}

		JumperStatistic stat = JumperStatistics.GetStatistic("Negotiation", false);
		moneyGainedFromPosition += Mathf.RoundToInt(moneyGainedFromPosition * (userPreferences.playerData.jumperData.negotiationsLevel * stat.ratio));

		userPreferences.playerData.jumperData.currentExp += expGained;
		checkIfLevelUp();

		AddMoney(moneyGainedFromPosition, moneyGainedFromLevel);
		
		userPreferences.Save(false);
	}
	
	public void AddClearExp(int exp)
	{
		findGlobals();
		clearData();
		expGained = exp;
		userPreferences.playerData.jumperData.currentExp += expGained;
		checkIfLevelUp();
		AddMoney(0, moneyGainedFromLevel);
		userPreferences.Save(false);
	}

	private void AddMoney(int positionMoney, int levelMoney)
	{
		var money = positionMoney + levelMoney;
		userPreferences.playerData.money += money;
	}
	
	/// <summary>
	/// Each pass subtracts the next threshold and keeps the remainder. With 150 exp and thresholds
	/// 100 then 200, one level is gained and 50 exp stays. The loop relies on unlockNextLevel
	/// raising characterLevel, since getNextLevel reads it for each step.
	/// </summary>
	void checkIfLevelUp()
	{
		int level = userPreferences.playerData.jumperData.characterLevel;
		int currentExp = userPreferences.playerData.jumperData.currentExp;
		while (true)
		{
			LevelExp nextLevelExp = getNextLevel();
			// getNextLevel falls back to defaultLevelExp rather than null after construction, so
			// past the table every further level uses the default threshold and money.
			if (nextLevelExp != null)
			{
				if (currentExp >= nextLevelExp.exp)
				{
					userPreferences.playerData.jumperData.unlockNextLevel();
					currentExp -= nextLevelExp.exp;
					userPreferences.playerData.jumperData.currentExp = currentExp;
					moneyGainedFromLevel += nextLevelExp.money;
					levelGained++;
				}
				else
				{
					break;
				}
			}
			else
			{
				break;
			}
		}
	}
	
	public LevelExp getNextLevel()
	{
		findGlobals();
		int level = userPreferences.playerData.jumperData.characterLevel;
		for (int i = 0; i < levelExp.Count; i++)
		{
			if (levelExp[i].level == level + 1)
			{
				return levelExp[i];
			}
		}
		return defaultLevelExp;
	}
	
}
