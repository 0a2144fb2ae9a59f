/*
 * Keeps tournament progress in a BinaryFormatter file under the persistent data path and merges it
 * with tournament definitions. Awake loads the saved data and replaces any null lists. It then
 * appends an entry for each new tournament index that has a localized name and saves. Start then
 * unlocks each tournament whose lvlToUnlock is at or below the jumper's character level.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class TournamentsData {
	public List<TourData> tournaments;
}

[System.Serializable]
public class TourData {
	public int id;
	public string name = string.Empty;
	public bool unlocked = false;
	public int currentHill = 0;
	public int timesWon = 0;

	public List<PlayerScore> classification = new List<PlayerScore>();

	/// <summary>
	/// The classification defaults to null, so callers such as Awake must assign a list.
	/// </summary>
	public TourData(int _id, string name = "", bool _unlocked = false, int _currentHill=0, int _timesWon =0, List<PlayerScore> list = null){
		id =  _id;
		this.name = name;
		this.unlocked = _unlocked;
		this.currentHill = _currentHill;
		this.timesWon = _timesWon;
		this.classification = list;
	}
}

public class Tournaments : MonoBehaviour {
	public static Tournaments tournaments;

	public TournamentsData tournamentsData = new TournamentsData();

	Globals globals;
	UserPreferences uPrefs;

	void Awake()
	{
		globals = GetComponent<Globals>();
		uPrefs = FindObjectOfType<UserPreferences>();

		Load ();
		INIParser parser = new INIParser();
		TextAsset tourInfo = Resources.Load("Tournaments/tournaments") as TextAsset;
		LanguageController lc = FindObjectOfType<LanguageController>();

		parser.Open(tourInfo);
		// A fresh save written by Load holds a null list, which is created here.
		if(tournamentsData.tournaments == null){
			tournamentsData.tournaments = new List<TourData>();
		}else{
			for (int i=0; i<tournamentsData.tournaments.Count; i++){
				if (tournamentsData.tournaments[i].classification == null){
					tournamentsData.tournaments[i].classification = new List<PlayerScore>();
				}
			}
		}

		// Entries are matched to tournaments by list position, so only indices at or beyond the
		// saved count are appended. For example, 3 saved entries and a tourCount of 5 add indices
		// 3 and 4. The loop stops at the first index without a localized name.
		for (int tourIndex = 0; tourIndex < parser.ReadValue ("info", "tourCount", 0); tourIndex++) {
			string tmpTourName = lc.GetLocalizedString ("Tournament_" + tourIndex.ToString ());
			if (tmpTourName == string.Empty) {
				break;
			}
			if (tourIndex > tournamentsData.tournaments.Count - 1) {
				Debug.Log("addedNewTournament" + tmpTourName);
				TourData newTour = new TourData(tourIndex);
				newTour.classification = new List<PlayerScore>();
				newTour.name = tmpTourName;
				tournamentsData.tournaments.Add(newTour);
			}
		}

		parser.Close();
		Save ();
	}

	void Start()
	{
		INIParser parser = new INIParser();
		TextAsset tourInfo = Resources.Load("Tournaments/tournaments") as TextAsset;
		parser.Open(tourInfo);
		for(int i = 0; i < tournamentsData.tournaments.Count;++i){
			// Reads sections "turniej_<i>". A missing key reads as 0 and unlocks at any level.
			// This step only unlocks and does not save, so the change is written on the next Save.
			if (parser.ReadValue ("turniej_" + i.ToString(), "lvlToUnlock", 0) <= uPrefs.playerData.jumperData.characterLevel) {
				tournamentsData.tournaments [i].unlocked = true;
			}
		}
		parser.Close();
	}

	public void Save(){
		BinaryFormatter bf = new BinaryFormatter();
		// File.Create overwrites any existing file.
		FileStream file = File.Create(Application.persistentDataPath + "/tournaments.dat");
		bf.Serialize(file, tournamentsData);
		file.Close();
	}

	public void Load(){
		if(File.Exists(Application.persistentDataPath+"/tournaments.dat")){
			
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Open(Application.persistentDataPath+"/tournaments.dat", FileMode.Open);
			TournamentsData t = (TournamentsData)bf.Deserialize (file);
			file.Close();
			tournamentsData = t;
		}
		else{
			// A missing file is created straight away from the current, still empty, data.
			Save();
		}
	}
}
