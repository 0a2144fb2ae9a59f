/*
 * Reads the per-place bonus rewards for online tournaments from an INI text resource once, when
 * the object is constructed, and hands them out by finishing place. GetPrize does a linear search
 * over the loaded list and returns null for a place that has no section.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdditionalPrizesOnlineTournament
{
	private List<AdditionalPrizeDTO> prizesList;


	public AdditionalPrizesOnlineTournament()
    {
		prizesList = new List<AdditionalPrizeDTO> ();
		LoadPrizesFromFile();
    }

	public AdditionalPrizeDTO GetPrize(int position)
    {
		foreach(AdditionalPrizeDTO dto in prizesList)
        {
			if(dto.place == position)
            {
				return dto;
            }
        }
		return null;
    }

	private void LoadPrizesFromFile()
    {
        INIParser iniParser = new INIParser();
        TextAsset asset = Resources.Load("AdditionalPrizesOnlineTournaments") as TextAsset;
        int id = 1;

        iniParser.Open(asset);
        // Sections are read from place_1 upward, and reading stops at the first missing one. A gap
        // such as place_1 then place_3 therefore drops place_3 and every place after it.
        while (true)
        {
            string nameSection = "place_" + id.ToString();

            if (iniParser.IsSectionExists(nameSection))
            {
				AdditionalPrizeDTO additionalPrize = new AdditionalPrizeDTO();
                additionalPrize.place = id;
				// A missing key falls back to "0". A value that is not numeric makes int.Parse
				// throw.
				additionalPrize.exp = int.Parse(iniParser.ReadValue(nameSection, "exp", 0.ToString()));
				additionalPrize.money = int.Parse(iniParser.ReadValue(nameSection, "money", 0.ToString()));
                prizesList.Add(additionalPrize);
                id++;
            }
            else
                break;
        }

        iniParser.Close();
    }
}

public class AdditionalPrizeDTO
{
	public int place;
	public int exp;
	public int money;
}
