/*
 * Loads hill records from the "Hills/hills" INI resource, localizing each name and world name
 * through the scene's LanguageController, then gathers the distinct world names as groups. Callers
 * get a group's hills ordered by kPoint, or a single hill by id. checkUnlockedLevels reads the map
 * UI: each level whose SnowLock child is inactive clears the locked flag on the hill with the same
 * id, and hill "1" is unlocked either way. The constructor needs a LanguageController in the
 * scene, and the unlock check needs the map canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class HillInfoData
{
    public string id;
    public string name;
    public string sprite;
    public string worldName;
    public int kPoint;

    /// <summary>
    /// Starts true and is cleared only by checkUnlockedLevels; nothing here sets it back to true.
    /// </summary>
    public bool locked = true;
}
public class HillsInfoManager
{
	
    public List<HillInfoData> hills = new List<HillInfoData>();
    public List<string> groupNames = new List<string>();
    public List<string> unlockedLevels = new List<string>();
	
	public HillsInfoManager () {
        loadAllData();
        findGroupNames();
	}

    private void loadAllData()
    {
        hills.Clear();
        LanguageController lc = GameObject.FindObjectOfType<LanguageController>();
        INIParser ini = new INIParser();
        TextAsset file = Resources.Load("Hills/hills") as TextAsset;
        ini.Open(file);
        // The counter sets how many sections are read, named skocznia_0 up to skocznia_{n-1}; each
        // index becomes the hill id as a string, so three hills get ids "0", "1" and "2".
        int hillsCounter = int.Parse(ini.ReadValue("info", "hillsCounter", "0"));
        
        for (int i = 0; i < hillsCounter; i++)
        {
            HillInfoData newData = new HillInfoData();       
            string path = "skocznia_" + i;

            newData.id = i.ToString();
            newData.name = lc.GetLocalizedString(ini.ReadValue(path, "name", string.Empty));
            // A missing key gives 0, but a value that is present and not numeric makes int.Parse
            // throw.
            newData.kPoint =  int.Parse(ini.ReadValue(path, "constructionPoint", "0"));
            newData.sprite = ini.ReadValue(path, "sprite", string.Empty);
            newData.worldName = lc.GetLocalizedString(ini.ReadValue(path, "worldName", "0"));
            hills.Add(newData);
        }
       
        ini.Close();
    }

    private void findGroupNames()
    {
        groupNames.Clear();
        for (int i = 0; i < hills.Count; i++)
        {
            bool nameExist = false;

            // Comparison is on the localized world name, so groups keep first-seen order and
            // worlds that localize to the same text fall into one group.
            for(int j = 0; j < groupNames.Count; j++)
            {
                if(hills[i].worldName == groupNames[j])
                    nameExist = true;
            }

            if(!nameExist)
                groupNames.Add(hills[i].worldName);
        }
    }

    public List<HillInfoData> getHillsByGroup(string groupName)
    {
        List<HillInfoData> temp = new List<HillInfoData>();
        for(int i = 0; i < hills.Count; i++)
        {
            if(hills[i].worldName == groupName)
            {
                temp.Add(hills[i]);
            }
        }

        // OrderBy is a stable sort, so hills with equal kPoint keep their INI order.
        return sortHills(temp);
    }	
	
    private List<HillInfoData> sortHills(List<HillInfoData> h)
    {
        List<HillInfoData> sortedList = h.OrderBy(x => x.kPoint).ToList();

        return sortedList;
       
    }

    public void checkUnlockedLevels()
    {
        unlockedLevels.Clear();
        Globals g = GameObject.FindObjectOfType<Globals>();
        UnityEngine.Transform main = GameObject.Find("UI_Canvas_Map").transform.Find("Map").transform.Find("MapsList").transform;
        // Regions are numbered from 1 to regionsNumber; each Region_i needs a Levels child, and
        // each level a SnowLock child and a MapLevelButton, otherwise a NullReferenceException is
        // thrown.
        for(int i = 1; i <= g.regionsNumber; i++)
        {
            UnityEngine.Transform currentWorld = main.Find("Region_" + i).transform;           
            UnityEngine.Transform levelHolder = currentWorld.Find("Levels");
            for(int j = 0; j < levelHolder.childCount; j++)
            {
                UnityEngine.Transform currentLevel = levelHolder.GetChild(j);
                
                if (!currentLevel.Find("SnowLock").gameObject.activeSelf)
                {
                    MapLevelButton mapLevelButton = currentLevel.GetComponent<MapLevelButton>();
                    unlockedLevels.Add(mapLevelButton.idSkoczni);                  
                    Debug.Log("Region_" + i +" odblkowano lvl_id=" +mapLevelButton.idSkoczni);
                }
                
            }
        }

        // Each unlocked id clears the flag on the first hill with that id, then the inner loop
        // stops.
        for(int i = 0; i < unlockedLevels.Count; i++)
        {
            for (int j = 0; j < hills.Count; j++)
            {
                if (unlockedLevels[i] == hills[j].id)
                { 
                    hills[j].locked = false;
                    break;
                }
            }
        }


        // Hill "1" is unlocked even when no map button reports it.
        for (int j = 0; j < hills.Count; j++)
        {
            if (hills[j].id == "1")
            {
                hills[j].locked = false;
                break;
            }
        }
    }

    /// <summary>
    /// Linear search by string id; returns null when no hill matches.
    /// </summary>
    public HillInfoData getHill(string id)
    {
        for (int i = 0; i < hills.Count;i++ )
        {
            if (hills[i].id == id)
            {
                return hills[i];
            }
        }

        return null;
    }
}
