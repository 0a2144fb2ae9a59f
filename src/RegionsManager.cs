/*
 * Reads sections "region_1", "region_2" and so on from the same INI resource as the hills into a
 * static list shared by all instances, stopping at the first missing index. It answers lookups by
 * id or world name. The id comes from the regionId key, or -1 if that key is missing, and not from
 * the section index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RegionsManager{

	private const string regionsFilePath = "Hills/hills";

	private static bool initialized = false;
	private static List<Region> regions = new List<Region>();

	#region Constructors
	public RegionsManager(){

		if(!initialized){
			LoadRegions();
		}
	}
	#endregion

	#region Private Methods
	private void LoadRegions(){

		TextAsset regionsFile = Resources.Load<TextAsset>(regionsFilePath);
		INIParser parser = new INIParser();
		parser.Open(regionsFile);

		// Region sections are numbered from 1, while hill sections start at 0.
		int index = 1;
		while(true){
			string sectionName = "region_" + index;
			bool isSectionExists = parser.IsSectionExists(sectionName);

			if(!isSectionExists){
				break;
			}

			regions.Add(new Region(parser.ReadValue(sectionName, "regionId", -1), parser.ReadValue(sectionName, "worldName", string.Empty)));

			index++;
		}

		initialized = true;
	}
	#endregion

	#region Public Methods
	public List<Region> GetRegions(){		
		return regions;
	}

	/// <summary>
	/// Get sorted regions list by their's ids
	/// </summary>
	public List<Region> GetSortedRegionsById(){		
		List<Region> regions = GetRegions();
		// Returns a new sorted list, so the shared list keeps its file order.
		return regions.OrderBy(x => x.id).ToList();
	}

	public Region GetRegion(int id){
		// Both GetRegion overloads return null when nothing matches.
		return regions.Find(x => x.id == id);
	}

	public Region GetRegion(string worldName){
		return regions.Find(x => x.worldName == worldName);
	}
	#endregion
}

public class Region{

	public int id = -1;
	public string worldName = string.Empty;

	public Region(int id, string worldName){
		this.id = id;
		this.worldName = worldName;
	}
}
