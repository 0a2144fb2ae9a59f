/*
 * Loads the shop's torso, foot and helmet definitions from INI text assets under Resources into
 * three lists when the component starts, and hands those lists out through getters. Each category
 * is read by walking numbered sections from 1 upward until one is missing. Helmets also read one
 * extra fixed section after the numbered ones, and they carry a gender and two colours. The lists
 * are created in Start, so the getters return null if they are called before Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemsDataController : MonoBehaviour {

    private List<ItemData> torsoItems;
    private List<ItemData> footsItems;
    private List<HelmetData> helmetsItems;

    private string helmetsFile = "Skins/Helmets";
    private string footsFile = "Skins/Feet";
    private string torsoFile = "Skins/Torsos";

    private string helmetLordSection = "helmet_lord";

    private void Start() {
        torsoItems = new List<ItemData>();
        footsItems = new List<ItemData>();
        helmetsItems = new List<HelmetData>();

        LoadItemsData();
    }

    // Files Loading

    protected void LoadItemsData() {
        LoadTorsoItems();
        LoadFootsItems();
        LoadHelmentsItems();
    }

    protected void LoadTorsoItems() {

        TextAsset textAsset = Resources.Load(torsoFile) as TextAsset;
        INIParser parser = new INIParser();
        parser.Open(textAsset);

        // Numbering starts at 1 and the loop stops at the first gap, so with torso_1, torso_2 and
        // torso_4 present only two items load.
        int id = 1;
        string itemSection = "torso_" + id.ToString();

        while (parser.IsSectionExists(itemSection)) {
            ItemData item = new ItemData();

            // A missing key falls back to -1 for id and price and to an empty image name, so a
            // section with only some keys still adds an item.
            item.id = parser.ReadValue(itemSection, "id", -1);
            item.image = parser.ReadValue(itemSection, "image", string.Empty);
            item.price = parser.ReadValue(itemSection, "price", -1);

            // The load methods append to the lists made in Start, so calling LoadItemsData a
            // second time would add every item again.
            torsoItems.Add(item);

            id++;
            itemSection = "torso_" + id.ToString();
        }

        parser.Close();
    }

    protected void LoadFootsItems() {

        TextAsset textAsset = Resources.Load<TextAsset>(footsFile);
        INIParser parser = new INIParser();
        parser.Open(textAsset);

        // Same walk as the torso loader, but over sections named foot_1, foot_2 and so on.
        int id = 1;
        string itemSection = "foot_" + id.ToString();

        while (parser.IsSectionExists(itemSection)) {
            ItemData item = new ItemData();

            item.id = parser.ReadValue(itemSection, "id", -1);
            item.image = parser.ReadValue(itemSection, "image", string.Empty);
            item.price = parser.ReadValue(itemSection, "price", -1);

            footsItems.Add(item);

            id++;
            itemSection = "foot_" + id.ToString();
        }

        parser.Close();
    }

    protected void LoadHelmentsItems() {

        TextAsset textAsset = Resources.Load<TextAsset>(helmetsFile);
        INIParser parser = new INIParser();
        parser.Open(textAsset);

        // Normal Helmets
        int id = 1;
        string itemSection = "helmet_" + id.ToString();

        while (parser.IsSectionExists(itemSection)) {
            LoadHelmetFromSection(parser, itemSection);

            id++;
            itemSection = "helmet_" + id.ToString();
        }

        // Lord Helmet
        if (parser.IsSectionExists(helmetLordSection)) {
            LoadHelmetFromSection(parser, helmetLordSection);
        }

        parser.Close();
    }

    /// <summary>
    /// Shared by both helmet paths so numbered and lord helmets are read with the same keys and
    /// defaults.
    /// </summary>
    private void LoadHelmetFromSection(INIParser parser, string section) {
        HelmetData helmet = new HelmetData();

        helmet.id = parser.ReadValue(section, "id", -1);
        helmet.image = parser.ReadValue(section, "image", string.Empty);
        helmet.price = parser.ReadValue(section, "price", -1);
        helmet.gender = parser.ReadValue(section, "gender", "m");

        Color aColour;
        // The #FFFFFF default applies only when the key is absent. The parse result is not
        // checked, so a malformed value still gets assigned.
        ColorUtility.TryParseHtmlString(parser.ReadValue(section, "a_colour", "#FFFFFF"), out aColour);
        Color bColour;
        ColorUtility.TryParseHtmlString(parser.ReadValue(section, "b_colour", "#FFFFFF"), out bColour);

        helmet.a_colour = aColour;
        helmet.b_colour = bColour;

        helmetsItems.Add(helmet);
    }

    // Data Access

    public List<HelmetData> GetHelmetsItems() {
        // Returns the stored list itself rather than a copy, so changes a caller makes show up for
        // every other user of this controller.
        return helmetsItems;
    }

    public List<ItemData> GetFootsItems() {
        return footsItems;
    }

    public List<ItemData> GetTorsoItems() {
        return torsoItems;
    }

    public HelmetData GetHelmetData(int skinId) {
        // Find returns the first helmet with a matching id, so with duplicate ids the earliest one
        // loaded wins. An unknown id yields the default value of HelmetData.
        HelmetData helmet = helmetsItems.Find(x => x.id == skinId);

        return helmet;
    }
}
