/*
 * Loads hill definitions from an INI text resource into a static list shared by every HillsManager
 * instance, then answers lookups by id or world and works out which hills are locked. The first
 * constructor call reads sections "skocznia_0", "skocznia_1" and so on until one is missing, then
 * computes lock state from region order, the player's best rankings and the all-levels purchase
 * flag. Later instances reuse both the list and the lock state. Queries hand out the shared Hill
 * objects, so setting isLocked on a returned hill changes it for every caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class HillsManager{

	private const string hillsFilePath = "Hills/hills";

	private static bool initialized = false;
	/// <summary>
	/// Filled once by the first instance and never cleared here, so every later HillsManager sees
	/// the same Hill objects.
	/// </summary>
	private static List<Hill> hills = new List<Hill>();

	#region Constructors
	public HillsManager(){

		// InitializeHills sets the flag at its end, so later instances neither reload the file nor
		// recompute locks.
		if(!initialized){
			InitializeHills();
			CheckUnlockedLevels();
		}
	}
	#endregion

	#region Private Methods
	private void InitializeHills(){

		TextAsset hillsFile = Resources.Load<TextAsset>(hillsFilePath);
		INIParser parser = new INIParser();
		parser.Open(hillsFile);

		int index = 0;
		// Section indices must run without gaps from 0, because the first missing index ends
		// loading. Each hill's id is its section index.
		while(true){
			string sectionName = "skocznia_" + index;
			bool isSectionExists = parser.IsSectionExists(sectionName);

			if(!isSectionExists){
				break;
			}

			Hill hill = new Hill();
			hill.id = index;
			// The INI value is a localization key, translated once at load time.
			hill.name = Singleton<LanguageController>.instance.GetLocalizedString(parser.ReadValue(sectionName, "name", string.Empty));
			hill.prefab = parser.ReadValue(sectionName, "prefab", string.Empty);
			hill.constructionPoint = parser.ReadValue(sectionName, "constructionPoint", 0);
			hill.sprite = parser.ReadValue(sectionName, "sprite", string.Empty);
			hill.hillSize = parser.ReadValue(sectionName, "hillSize", 0);
			hill.worldName = parser.ReadValue(sectionName, "worldName", string.Empty);
			hill.lineScale = (float)parser.ReadValue(sectionName, "lineScale", 1d);
			hill.hillPositionInWorld = parser.ReadValue(sectionName, "hillPositionInWorld", 0);
			hill.hillPreviewBackground ="HillPreviews/" + parser.ReadValue(sectionName, "hill_preview_background", "hill_prev_green");
			hill.hillPreviewStyle = "HillPreviews/" + parser.ReadValue(sectionName, "hill_preview_style", "hill_prev_style_special");

			// background_sprite names another section, and that section's "sprite" key supplies
			// the hill's background.
			string sectionBackgroundSprite = parser.ReadValue(sectionName, "background_sprite", string.Empty);
			hill.backgroundSprite = parser.ReadValue(sectionBackgroundSprite, "sprite", string.Empty);

			hills.Add(hill);

			index++;
		}

		initialized = true;
	}
	#endregion

	#region Public Methods
	public Hill GetHill(int id){
		// Returns null when no hill has this id.
		return hills.Find(x => x.id == id);
	}

	/// <summary>
	/// Get list of hills located in given world
	/// </summary>
	public List<Hill> GetHills(string worldName){
		List<Hill> hills = HillsManager.hills.FindAll(x => x.worldName == worldName);
		return hills;
	}

	/// <summary>
	/// Get list of hills located in given world sorted by their positions in world
	/// </summary>
	public List<Hill> GetHillsSortedByHillPositionInWorld(string worldName){
		List<Hill> hills = GetHills(worldName);
		// OrderBy is stable, so hills with equal positions keep their file order.
		return hills.OrderBy(x => x.hillPositionInWorld).ToList();
	}

	public List<Hill> GetAllHills(){
		return hills;
	}

	public List<Hill> GetUnlockedAllHills() {
		List<Hill> list = new List<Hill>();
		List<Hill> allHills = GetAllHills();
		for (int i = 0; i < hills.Count; ++i) {
			if (!allHills[i].isLocked) {
				list.Add(allHills[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Hills start locked and this method only unlocks them. Regions are walked in id order and
	/// hills in position order. The first hill of a region opens when the previous region's last
	/// hill reached ranking 30 or better, or when it is the first region. Any later hill opens when
	/// the hill before it reached that ranking. For example, best rankings of 12 and 31 on the
	/// first two hills open the second hill but not the third.
	/// </summary>
	public void CheckUnlockedLevels()
	{
		RegionsManager regionsManager = new RegionsManager();
		Globals globals = GameObject.FindObjectOfType<Globals>();
		UserPreferences userPreferences = GameObject.FindObjectOfType<UserPreferences>();
		int lastestHillId = userPreferences.playerData.levelsUnlocked;
		List<Region> regions = regionsManager.GetSortedRegionsById();
		bool nextLevelInNextRegionUnlocked = true;

		for (int i = 0; i < regions.Count; ++i)
		{
			List<Hill> hills = GetHillsSortedByHillPositionInWorld(regions[i].worldName);
			for (int j = 0; j < hills.Count; ++j)
			{
				if (userPreferences.playerData.allLevelsUnlocked_IAP)
				{
					hills[j].isLocked = false;
					continue;
				}
				if (j == 0)
				{
					if (nextLevelInNextRegionUnlocked)
					{
						hills[j].isLocked = false;
						// A one-hill region's first hill is also its last, so its own ranking
						// decides whether the next region opens. For a longer region the flag
						// drops to false here and only the last hill can raise it again.
						nextLevelInNextRegionUnlocked = hills.Count == 1 && userPreferences.playerData.unlockedLevels.GetBestRankingPosition(hills[j].id.ToString()) <= 30; // 30 is point in point ranking when medal is won
						continue;
					}
				}
				else
				{
					int rankingPositionOnPrevHill = userPreferences.playerData.unlockedLevels.GetBestRankingPosition(hills[j - 1].id.ToString());
					if (rankingPositionOnPrevHill <= 30) // 30 is point in point ranking when medal is won
					{
						hills[j].isLocked = false;
					}
					// A ranking of 30 or better on the region's last hill opens the first hill of
					// the next region.
					if (j == hills.Count - 1)
					{
						int rankingPositionOnCurrentHill = userPreferences.playerData.unlockedLevels.GetBestRankingPosition(hills[j].id.ToString());
						
						if (rankingPositionOnCurrentHill <= 30) // 30 is point in point ranking when medal is won)
						{
							nextLevelInNextRegionUnlocked = true;
						}
					}
				}
			}
		}
	}
	#endregion
}

/// <summary>
/// Plain record filled by InitializeHills. isLocked stays true until CheckUnlockedLevels clears it.
/// </summary>
public class Hill{

	public int id;
	public string name = string.Empty;
	public string prefab = string.Empty;
	public int constructionPoint;
	public string sprite;
	public int hillSize;
	public string worldName = string.Empty;
	public float lineScale;
	public string backgroundSprite;
	public string hillPreviewBackground;
	public string hillPreviewStyle;
	public int hillPositionInWorld;
	public bool isLocked = true;
}
