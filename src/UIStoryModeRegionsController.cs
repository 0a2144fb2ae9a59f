using UnityEngine;
using System.Collections.Generic;

public class UIStoryModeRegionsController : MonoBehaviour {

	[SerializeField]
	private UIStoryModeCountry countryPrefab;
	[SerializeField]
	private RectTransform regionsContent;

	private List<int> missingGoldMedalsList = new List<int>();

	private void Awake () {
		bool allLevelsUnlocked = GameObject.FindObjectOfType<UserPreferences>().playerData.allLevelsUnlocked_IAP;
		int numberOfUnlockedRegions = GetNumberOfUnlockedRegions();

		RegionsManager regionsManager = new RegionsManager();
		HillsManager hillsManager = new HillsManager();
		UserPreferences uPrefs = GameObject.FindObjectOfType<UserPreferences>();

		List<Region> regions = regionsManager.GetRegions();
		foreach(Region region in regions){
			UIStoryModeCountry newCountry = GameObject.Instantiate(countryPrefab, regionsContent);

			int missingMedalsToUnlockCurrentCountry = 0;
			if(numberOfUnlockedRegions < region.id){
				missingMedalsToUnlockCurrentCountry = missingGoldMedalsList[0];
				missingGoldMedalsList.RemoveAt(0);
			}

			newCountry.Intialize(region, allLevelsUnlocked || numberOfUnlockedRegions >= region.id, missingMedalsToUnlockCurrentCountry);

			if (missingMedalsToUnlockCurrentCountry == 0)  //zeby byly widoczne skocznie ktore nie maja zdobytych wymaganych medali, ale kraj mialby byc odblokowany
			{
				hillsManager.GetHillsSortedByHillPositionInWorld(region.worldName)[0].isLocked = false;
			}

			List<int> hillsIds = GetHillsIdsInRegion(region);

			newCountry.SetupNotification(Singleton<Globals>.instance.friendsMessaging.MessagesForHillsCount(hillsIds));
		}
		if(regions.Count > uPrefs.playerData.countriesScrollRectPosition.Count){
			foreach(Region region in regions){
				if(uPrefs.playerData.countriesScrollRectPosition.Count <= region.id-1){
					uPrefs.playerData.countriesScrollRectPosition.Add(0.0f);
				}
			}
		}
		uPrefs.Save(); 
	}

	private List<int> GetHillsIdsInRegion(Region region)
	{
		List<Hill> hills = new HillsManager().GetHills(region.worldName);
		List<int> ids = new List<int>();
		
		foreach(Hill hill in hills)
		{
			ids.Add (hill.id);
		}

		return ids;
	}

	private int GetNumberOfUnlockedRegions(){
		UserPreferences uPrefs = GameObject.FindObjectOfType<UserPreferences>();
		Globals globals = Singleton<Globals>.instance;

		int missingMedals = 0;
		int numberOfUnlockedRegions = 0;
		int numberOfGoldMedals = 0;

		List<UnlockedLevels.Level> unlockedLevelsList = uPrefs.playerData.unlockedLevels.GetLevelsList();
		for(int i = 0; i < unlockedLevelsList.Count; ++i)
		{
			if(unlockedLevelsList[i].bestRankingPosition == 1) //sprawdzamy czy to zloty medal
			{
				numberOfGoldMedals++;	//zwiekszamy licznik zlotych medali
			}
		}

		int firstRegionToUnlockByProgress = 0;
		int regionToUnlockByGoldMedals = 0;
		INIParser parser = new INIParser ();

		TextAsset regionsUnlockRulesFile = Resources.Load ("regionsUnlockRules") as TextAsset;

		parser.Open (regionsUnlockRulesFile);

		//orientujemy sie czy jest na ktoryms z krajow na ktore musi progresowac dla odblokowania
		for (int i = 2; i <= globals.regionsNumber; ++i)
		{
			string regionName = "region_" + i.ToString ();
			int goldMedalsNumberToUnlock = parser.ReadValue ("General", regionName, 0);

			if (numberOfGoldMedals < goldMedalsNumberToUnlock)  //jezeli ilosc zebranych zlotych medali nie przekracza ilosci wymaganej w pliku do odblokowania danego kraju, to znaczy ze progresuje jeszcze na przedostatni kraj wymagany w pliku
			{
				firstRegionToUnlockByProgress = i - 1;  //zapamietujemy
				missingMedals = goldMedalsNumberToUnlock - numberOfGoldMedals;	//zapamietujemy 
				break;	//wychodzimy z petli
			}
			else if (i == globals.regionsNumber && numberOfGoldMedals >= goldMedalsNumberToUnlock) //a jezeli nie ma samych zlotych medali na odblokowanie wszystkich krajow progresujac to od razu otwieramy wszystko
			{
				firstRegionToUnlockByProgress = globals.regionsNumber;	//otwieramy wszystkie kraje
				missingMedals = 0;	//nie brakuje medali
				break;	//wychodzimy z petli
			}
		}

		for (int i = firstRegionToUnlockByProgress + 1; i <= globals.regionsNumber; ++i)	//orientujemy sie ile musi zdobyc zlotych medali, na pozostale kraje w ktorych nie progresowal
		{
			string regionName = "region_" + i.ToString ();
			int goldMedalsNumberToUnlock = parser.ReadValue ("General", regionName, 0);

			missingMedals = goldMedalsNumberToUnlock - numberOfGoldMedals;	//i zapamietujemy o ile ich brakuje dla kazdego z krajow w osobnej tablicy
			missingGoldMedalsList.Add(missingMedals);
		}

		parser.Close ();

		//obliczamy kraj do odblokowania przez medale
		regionToUnlockByGoldMedals = (numberOfGoldMedals / (globals.numberOfGoldMedalsToUnlockNewRegion )) + 1;
		regionToUnlockByGoldMedals = Mathf.Min (regionToUnlockByGoldMedals, globals.regionsNumber);

		if (firstRegionToUnlockByProgress >= regionToUnlockByGoldMedals)	//jezeli oba kraje na ktore sie orientujemy sa identyczne, to znaczy ze sposob odblokowania krajow jest juz ok
		{
			uPrefs.playerData.newWayOfComputingUnlockedRegions = true;
			uPrefs.Save ();
		}

		//zwracamy poprawna ilosc krajow do odblokowania, zaleznie od tego ktory sposob odblokowywania jest juz wdrozony
		int finalNumberOfUnlockedRegions = 0; 

		if (uPrefs.playerData.newWayOfComputingUnlockedRegions)
		{
			finalNumberOfUnlockedRegions = firstRegionToUnlockByProgress;  
		}
		else
		{
			finalNumberOfUnlockedRegions = regionToUnlockByGoldMedals;

			missingGoldMedalsList.Clear ();
			for (int i = regionToUnlockByGoldMedals; i <= globals.regionsNumber; ++i)
			{
				missingGoldMedalsList.Add (i * globals.numberOfGoldMedalsToUnlockNewRegion - numberOfGoldMedals);
			}
		}

		return finalNumberOfUnlockedRegions;
	}
}
