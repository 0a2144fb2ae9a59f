/*
 * Decides which item sets still show a new tag: the ids listed in the NewItemTag INI resource,
 * minus the ids the player has tried on. The tried-on ids are kept as JSON in newItemTag.dat under
 * Application.persistentDataPath. Awake builds the lists, reads the INI, loads the file and
 * subtracts. TriedOnSet appends an id, rewrites the file and subtracts again, and IsNewTagNeeded
 * checks what remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class NewItemTagData
{
    public List<int> triedOnNewItems;
}

public class NewItemTagManager : MonoBehaviour 
{
    #region Private fields
    private NewItemTagData newItemTagData;
    private List<int> setsNeedingNewItemTag;
    private string fileName = "/newItemTag.dat";
    #endregion

    #region Unity methods
    void Awake()
    {
        // The lists are created before loading, so a missing or bad file still leaves usable empty
        // data; the subtraction runs last, after both sources are read.
        newItemTagData = new NewItemTagData();
        newItemTagData.triedOnNewItems = new List<int>();
        setsNeedingNewItemTag = new List<int>();
        GetSetsNeedingNewItemTagFromIniFile();
        LoadTriedOnNewItems();
        ReduceSetsNeedingNewItemTagWithTriedOnItems();
    }

    
    #endregion

    public bool IsNewTagNeeded(int setId)
    {
        if (setsNeedingNewItemTag.Exists(x => x == setId))
        {
            return true;
        }
        return false;
    }

    public void TriedOnSet(int setId)
    {
        // An id that was already tried on is added again, so the file can hold repeated ids.
        newItemTagData.triedOnNewItems.Add(setId);
        SaveTriedOnNewItems();
        ReduceSetsNeedingNewItemTagWithTriedOnItems();
    }

    /// <summary>
    /// Removing an id that is not in the list does nothing, so the whole tried-on list can be
    /// replayed on every call.
    /// </summary>
    private void ReduceSetsNeedingNewItemTagWithTriedOnItems()
    {
        foreach(int setId in newItemTagData.triedOnNewItems)
        {
            setsNeedingNewItemTag.Remove(setId);
        }
    }

    #region Save Load
    private void GetSetsNeedingNewItemTagFromIniFile()
    {
        INIParser parser = new INIParser();
        TextAsset text = Resources.Load("NewItemTag") as TextAsset;
        parser.Open(text);

        // Reads sections newSet_1, newSet_2 and so on, stopping at the first missing number, so
        // with sections 1, 2 and 4 only the first two are read; a section without an id adds -1.
        string sectionBeforeNumber = "newSet_";
        int number = 1;
        string currentSection = sectionBeforeNumber + number.ToString();

        while(parser.IsSectionExists(currentSection))
        {
            int setId = parser.ReadValue(currentSection, "id", -1);
            setsNeedingNewItemTag.Add(setId);
            number++;
            currentSection = sectionBeforeNumber + number.ToString();
        }

        parser.Close();
    }

    private void SaveTriedOnNewItems()
    {
        string json = JsonUtility.ToJson(newItemTagData);
        File.WriteAllText(Application.persistentDataPath + fileName, json);
    }

    /// <summary>
    /// A missing file, JSON that JsonUtility rejects with ArgumentException, or data without the
    /// list is replaced by writing the current empty data, so the next start finds a valid file.
    /// </summary>
    private void LoadTriedOnNewItems()
    {
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            NewItemTagData data = null;
            try
            {
                string json = File.ReadAllText(Application.persistentDataPath + fileName);
                data = JsonUtility.FromJson<NewItemTagData>(json);
            }
            catch (ArgumentException)
            {
                data = null;
            }

            if (data != null && data.triedOnNewItems != null)
            {
                newItemTagData = data;
            }
            else
            {
                SaveTriedOnNewItems();
            }
        }
        else
        {
            SaveTriedOnNewItems();
        }
    }
    #endregion
}
