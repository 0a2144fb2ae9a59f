/*
 * Summary screen for online tournaments. Prizes come from the tournament's prize list for the
 * player's place. A place with no entry gets consolation money, raised by the player's negotiation
 * level. "CHEST" rewards become loot boxes. Other reward types are parsed as ItemType names and
 * granted through LootBoxesManager, and any reward that fails is skipped. Exp for the place and
 * ranking points are added next, and the result goes into globals.prizeDataDTO. The mode text is
 * blank, and next hill dates are read from the tournament's series times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SummaryScreenInGameControllerOnlineTournament : SummaryScreenInGameControllerFriendsGame
{
	protected override void SetGameModeText()
	{
		gameModeText.text = string.Empty;
	}

    public override void CreatePrizeDataDTO(List<PlayerScore> podiumPlayers)
	{
		// Throws InvalidCastException if gameInfo is not tournament data.
		GameInfoMultiplayerOnlineTournament gameInfoMultiplayerOnlineTournament = (GameInfoMultiplayerOnlineTournament)gameInfo;

		int place = gameInfo.getHumanData().position;
		NetworkOnlineTournamentPrize prize = GetPrizesForPlace(gameInfoMultiplayerOnlineTournament.tournamentData, place);

		List<PrizeTypeItem> prizesToScene = new List<PrizeTypeItem>();
		List<PrizeTypeLootBox> prizeTypeLootBoxes = new List<PrizeTypeLootBox>();

		if (prize != null)
		{
			for (var i = 0; i < prize.Rewards.Count; i++)
			{
				NetworkOnlineTournamentReward reward = prize.Rewards[i];
				// Compared after ToUpper, so "chest" and "Chest" both count as a loot box reward.
				if (reward.Type.ToUpper() == "CHEST")
				{
					try
					{
                        // The numeric reward value is cast straight to LootBoxType; any exception
                        // while adding skips only this reward and the loop goes on.
                        var e = (LootBoxType)reward.Value;
                        var wasBoxAdded = Singleton<LootBoxesManager>.instance.AddLootBoxToInventory(e);
                        prizeTypeLootBoxes.Add(new PrizeTypeLootBox(e, wasBoxAdded));
                    }
					catch { }
				}
				else
				{
					try
					{
                        // The type name is uppercased before parsing, so "money" maps to
                        // ItemType.MONEY; an unknown name throws ArgumentException, which is
                        // caught and the reward is skipped.
                        ItemType type = (ItemType)Enum.Parse(typeof(ItemType), reward.Type.ToUpper());
						ItemInfo item = new ItemInfo(type, 0, reward.Value, reward.AlternativePrice);

						int? finalPrice = null;

						// finalPrice is passed by ref and may be set by the call; a null result
						// leaves this reward off the prize screen.
						bool? successfullyAddedPrize = Singleton<LootBoxesManager>.instance.AddPrizeToPlayer(item, ref finalPrice);

						if (successfullyAddedPrize != null)
						{
                            // Shows the reward value unless a final price came back: value 500
                            // with finalPrice 650 shows 650.
                            int priceToShow = item.value;

                            if (finalPrice != null)
                            {
                                priceToShow = (int)finalPrice;
                            }

                            prizesToScene.Add(new PrizeTypeItem(item.itemType,
                                                                priceToShow,
																(bool)successfullyAddedPrize,
																item.alternativePrize));
						}
					}
					catch { }
				}
			}
		}

		// Exp for the place is added whether the prize came from the tournament list or the
		// consolation path.
		AddExpForOnlineTournament(gameInfo.getHumanData().position);

        HillsManager hillsManager = new HillsManager();
        Hill hill = hillsManager.GetHill(int.Parse(gameInfo.hillsId[gameInfo.hillsId.Count - 1]));

        globals.prizeDataDTO = new PrizeDataDTO(podiumPlayers, gameInfo.getHumanData().playerName, hill.backgroundSprite, prizesToScene, prizeTypeLootBoxes);
        globals.prizeDataDTO.gainedRankingPoints = gameInfoMultiplayerOnlineTournament.GetUserGainedRanking();
	}

    //Zwraca nagrody dla danego miejsca w turnieju, jezeli nagroda dla tego miejsca nie istnieje,
    //tworzy graczowi nagrode pocieszajaca
	private NetworkOnlineTournamentPrize GetPrizesForPlace(NetworkOnlineTournament tournament, int pos)
	{
		// Returns the first prize whose Place matches; with no match the player gets a generated
		// money-only prize.
		for (int i = 0; i < tournament.client_data.tournament_prizes.Count; i++)
		{
			if (tournament.client_data.tournament_prizes[i].Place == pos)
			{
				return tournament.client_data.tournament_prizes[i];
			}
		}

		return CreatePrizeForOutOfPodiumPlayer(pos);
	}

	protected override string GetDateNextHill(int indexHillIdInGameInfo)
	{
		GameInfoMultiplayerOnlineTournament gameInfoMultiplayerOnlineTournament = (GameInfoMultiplayerOnlineTournament)gameInfo;
		// Reads the series time at twice the hill index, e.g. hill index 2 reads series_times[4].
		var serverTime = gameInfoMultiplayerOnlineTournament.tournamentData.series_times[indexHillIdInGameInfo * 2].startTime;
		// The local time is formatted as hours:minutes on one line and day.month on the next.
		return Singleton<GlobalTimer>.instance.ConvertServerTimeToLocalTime(serverTime).ToString("HH:mm\ndd.MM");
	}

	private NetworkOnlineTournamentPrize CreatePrizeForOutOfPodiumPlayer(int place)
	{
		NetworkOnlineTournamentPrize prize = new NetworkOnlineTournamentPrize();
		prize.Place = place;
		prize.Rewards = new List<NetworkOnlineTournamentReward>();

		NetworkOnlineTournamentReward reward = new NetworkOnlineTournamentReward();
		reward.Type = ItemType.MONEY.ToString();

		int money = Singleton<Globals>.instance.additionalPrizesInOnlineTournaments.GetPrize(place).money;
		JumperStatistic negotiationStatistic = JumperStatistics.GetStatistic("Negotiation", false);
		UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
		// Money grows by level times ratio: base 100, level 3, ratio 0.05 gives 100 + round(15) =
		// 115.
		money += Mathf.RoundToInt(money * (userPreferences.playerData.jumperData.negotiationsLevel * negotiationStatistic.ratio));

		reward.Value = money;
		prize.Rewards.Add(reward);
		return prize;
	}

	private void AddExpForOnlineTournament(int place)
	{
		// Adds the exp looked up for this place in the additional tournament prizes.
		int exp = Singleton<Globals>.instance.additionalPrizesInOnlineTournaments.GetPrize(place).exp;
		Singleton<Globals>.instance.playerExpInfo.AddClearExp(exp);
	}
}
