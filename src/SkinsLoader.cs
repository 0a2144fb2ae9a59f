/*
 * Reads skin definitions for helmets, feet, torsos, trails and sets from INI text assets under
 * Resources and turns each valid section into a skin object. SkinsLoader builds one loader per
 * part type from its INI path, section prefix and shop image folder, and forwards each call to
 * that loader. The generic base walks the numbered sections and a single lord section. It
 * delegates field parsing to each subclass's LoadItem, which rejects a section by returning null.
 * Invalid and duplicate entries are logged and left out rather than thrown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * Loads skins from .ini files
 */
public class SkinsLoader
{
    //Paths to resource folders with description file
    private const string pathToIniFiles = "Skins/";

    //Helmets
    private const string pathHelmets = pathToIniFiles + "Helmets"; //Skins/Helmets
    /// <summary>
    /// All part types share this shop image folder, and image names from the INI are appended to
    /// it.
    /// </summary>
    private const string pathToShopImagesHelmets = "SkinsMenu/";
    private const string sectionHelmet = "helmet_";

    //Feet
    private const string pathFeet = pathToIniFiles + "Feet"; //Skins/Feet
    private const string pathToShopImagesFeet = "SkinsMenu/";
    private const string sectionFoot = "foot_";

    //Torsos
    private const string pathToShopImagesTorsos = "SkinsMenu/";
    private const string pathTorsos = pathToIniFiles + "Torsos"; //Skins/Torsos
    private const string sectionTorso = "torso_";

    //Trails
    private const string pathToShopImagesTrails = "SkinsMenu/";
    private const string pathTrails = pathToIniFiles + "Trails"; //Skins/Trails
    private const string sectionTrail = "trail_"; 

    //Sets
    private const string pathToShopImagesSets = "SkinsMenu/";
    private const string pathSets = pathToIniFiles + "Sets"; //Skins/Sets
    private const string sectionSet = "set_"; 


    /// <summary>
    /// Only passed on to the set loader.
    /// </summary>
    private SkinsManager skinsManager;

    private SkinsLoaderHelmets skinLoaderHelmets;
    private SkinsLoaderFeet skinLoaderFeet;
    private SkinsLoaderTorsos skinsLoaderTorsos;
    private SkinsLoaderTrails skinsLoaderTrails;
    private SkinsLoaderSets skinsLoaderSets;

    public SkinsLoader(SkinsManager skinsManager, LanguageController languageController)
    {
        this.skinsManager = skinsManager;
        this.skinLoaderHelmets = new SkinsLoaderHelmets(pathHelmets, sectionHelmet, pathToShopImagesHelmets);
        this.skinLoaderFeet = new SkinsLoaderFeet(pathFeet, sectionFoot, pathToShopImagesFeet);
        this.skinsLoaderTorsos = new SkinsLoaderTorsos(pathTorsos, sectionTorso, pathToShopImagesTorsos);
        this.skinsLoaderTrails = new SkinsLoaderTrails(pathTrails, sectionTrail, pathToShopImagesTrails);
        // The set loader alone also receives the manager and the language controller.
        this.skinsLoaderSets = new SkinsLoaderSets(pathSets, sectionSet, pathToShopImagesSets, this.skinsManager, languageController);
    }

    //Helmets
    public List<HelmetSkin> LoadAllNormalHelmets()
    {
        return skinLoaderHelmets.LoadAll();
    }

    public HelmetSkin LoadLordHelmet()
    {
        return skinLoaderHelmets.LoadLord();
    }

    //Feet
    public List<FootSkin> LoadAllNormalFeet()
    {
        return skinLoaderFeet.LoadAll();
    }

    public FootSkin LoadLordFoot()
    {
        return skinLoaderFeet.LoadLord();
    }

    // Torso
    public List<TorsoSkin> LoadAllNormalTorsos()
    {
        return skinsLoaderTorsos.LoadAll();
    }

    public TorsoSkin LoadLordTorso()
    {
        return skinsLoaderTorsos.LoadLord();
    }

    // Trail
    public List<TrailSkin> LoadAllNormalTrails()
    {
        return skinsLoaderTrails.LoadAll();
    }

    public TrailSkin LoadLordTrail()
    {
        return skinsLoaderTrails.LoadLord();
    }

    // Set
    public List<SetSkin> LoadAllNormalSets()
    {
        return skinsLoaderSets.LoadAll();
    }

    public SetSkin LoadLordSet()
    {
        return skinsLoaderSets.LoadLord();
    }

}

//=========== Skins loaders class ===========//
/**
 * Loads skins from .ini files, abstract class for inharitance 
 * for purpose to add new type of equpments faster
 */
public abstract class SkinsLoaderBaseElement<T> where T : BaseSkinObject
{
    /// <summary>
    /// Rebuilt on each LoadAll call, so a list returned earlier is not changed by a later call.
    /// </summary>
    protected List<T> skins = new List<T>();

    //Paths and sections
    protected readonly string pathToIniFile;
    /// <summary>
    /// Section names are this prefix followed by 1, 2, and so on, or by lord.
    /// </summary>
    protected readonly string sectionPrefix;
    protected readonly string pathToShopImages;

    public SkinsLoaderBaseElement(string pathToIniFile, string sectionPrefix, string pathToShopImages)
    {
        this.pathToIniFile = pathToIniFile;
        this.sectionPrefix = sectionPrefix;
        this.pathToShopImages = pathToShopImages;
    }
    
    public List<T> LoadAll() 
    {
        skins = new List<T>();
        
        TextAsset textAsset = Resources.Load<TextAsset>(pathToIniFile);
        INIParser ini = new INIParser();
        ini.Open(textAsset);

        // The loop stops at the first missing number. With helmet_1, helmet_2 and helmet_4
        // present, helmet_4 is never read.
        int helmetsIndex = 1;
        while (true)
        {
            string section = sectionPrefix + helmetsIndex.ToString();
            if (!ini.IsSectionExists(section))
            {
                break;
            }

            T helmetSkin = LoadItem(ini, section);
            // An invalid section is logged and skipped, but numbering continues past it.
            if (helmetSkin == null)
            {
                Debug.LogError("Can't load correct info for " + pathToIniFile + " section=" + section);
            }
            else
            {
                // Ids must be unique within a file. A later section repeating an id is dropped,
                // and the first one is kept.
                if (IsDuplicate(skins, helmetSkin))
                {
                    Debug.LogError("Duplicate id=" + helmetSkin.id + " for " + pathToIniFile + "section=" + section);
                }
                else
                {
                    skins.Add(helmetSkin);
                }
            }

            helmetsIndex++;
        }

        return skins;
    }

    private bool IsDuplicate(List<T> skins, T skinToAdd) 
    {
        for (int i = 0; i < skins.Count; i++)
        {
            if (skins[i].id == skinToAdd.id) 
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads only the section named prefix plus lord and returns null, after logging, when it is
    /// missing or invalid.
    /// </summary>
    public T LoadLord()
    {
        TextAsset textAsset = Resources.Load<TextAsset>(pathToIniFile);
        INIParser ini = new INIParser();
        ini.Open(textAsset);

        string section = sectionPrefix + "lord";
        T helmetSkin = LoadItem(ini, section);
        if (helmetSkin == null)
        {
            Debug.LogError("Can't load correct info for " + pathToIniFile + " section=" + section);
        }
        
        ini.Close();
        return helmetSkin;
    }

    protected abstract T LoadItem(INIParser ini, string section);
    
    
    /// <summary>
    /// Loads the sprite only to confirm it exists. Callers store the path, not the sprite.
    /// </summary>
    protected bool CanLoadSprite(string path)
    {
        Sprite sprite = Resources.Load<Sprite>(path);
        if (sprite == null)
        {
            Debug.LogError("Can't load image [path =" + path + "]");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Examples: 12 gives 12, while 0, -3 or abc give null, so valid ids start at 1.
    /// </summary>
    protected int? ConvertStringIdToIntId(string idString)
    {
        int id = 0;
        bool isIdCorrect = Int32.TryParse(idString, out id);
        if (!isIdCorrect || id <= 0)
        {
            return null;
        }
        return id;
    }

    /// <summary>
    /// Linear search by id that returns null when nothing matches.
    /// </summary>
    protected T GetBaseSkinObject(int id, List<T> collection)
    {
        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].id == id)
            {
                return collection[i];
            }
        }

        return null;
    }
}
// FEET
public class SkinsLoaderFeet : SkinsLoaderBaseElement<FootSkin>
{
    private const string idFootKey = "id";
    private const string shopImageFootKey = "image";
    private const string shopPriceFootKey = "price";
    private const string isEliteFootKey = "is_elite";

    public SkinsLoaderFeet(string pathToFile, string sectionPrefix, string pathToShopImage) : base(pathToFile, sectionPrefix, pathToShopImage)
    {
    }

    /// <summary>
    /// The id, image and price keys are required. is_elite is optional and defaults to false.
    /// </summary>
    protected override FootSkin LoadItem(INIParser ini, string section)
    {
        if (!ini.IsSectionExists(section))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, idFootKey))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, shopImageFootKey))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, shopPriceFootKey))
        {
            return null;
        }

        // Id
        string idString = ini.ReadValue(section, idFootKey, "0");
        int? id = ConvertStringIdToIntId(idString);
        if (id == null)
        {
            return null;
        }

        // Shop Image
        string shopImagePath = pathToShopImages + ini.ReadValue(section, shopImageFootKey, string.Empty);
        // The path is the shared folder plus the INI value, so image=boots gives SkinsMenu/boots.
        if (!CanLoadSprite(shopImagePath))
        {
            return null;
        }

        // Shop Price
        int shopPrice = ini.ReadValue(section, shopPriceFootKey, Int32.MaxValue);
        // Int32.MaxValue is the read default, so a missing price is rejected together with zero or
        // negative prices.
        if (shopPrice <= 0 || shopPrice == Int32.MaxValue)
        {
            return null;
        }

        // Is Elite
        bool isElite = ini.ReadValue(section, isEliteFootKey, false);

        // Create new foot skin
        FootSkin footSkin = new FootSkin((int)id, shopImagePath, shopPrice, isElite);
        return footSkin;
    }
};

// HELMETS
public class SkinsLoaderHelmets : SkinsLoaderBaseElement<HelmetSkin>
{
    private const string idHelmetKey = "id";
    private const string shopImageHelmetKey = "image";
    private const string shopPriceHelmetKey = "price";
    private const string genderHelmetKey = "gender";
    private const string aColorHelmetKey = "a_colour";
    private const string bColorHelmetKey = "b_colour";
    private const string isEliteHelmetKey = "is_elite";

    public SkinsLoaderHelmets(string pathToFile, string sectionPrefix, string pathToShopImage) : base(pathToFile, sectionPrefix, pathToShopImage)
    {
    }

    /// <summary>
    /// Requires the id, image, price, gender and both colour keys. is_elite defaults to false.
    /// </summary>
    protected override HelmetSkin LoadItem(INIParser ini, string section)
    {
        if (!ini.IsSectionExists(section))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, idHelmetKey))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, shopImageHelmetKey))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, shopPriceHelmetKey))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, genderHelmetKey))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, aColorHelmetKey))
        {
            return null;
        }

        if (!ini.IsKeyExists(section, bColorHelmetKey))
        {
            return null;
        }

        // Id
        string idString = ini.ReadValue(section, idHelmetKey, "0");
        int? id = ConvertStringIdToIntId(idString);
        if (id == null)
        {
            return null;
        }

        // Shop Image (male + female)
        string shopImagePath = pathToShopImages + ini.ReadValue(section, shopImageHelmetKey, string.Empty);
        // One image value names two sprites: image=cap needs both SkinsMenu/cap_male and
        // SkinsMenu/cap_female.
        string shopImagePathMale = shopImagePath + "_male";
        if (!CanLoadSprite(shopImagePathMale))
        {
            return null;
        }
        string shopImagePathFemale = shopImagePath + "_female";
        if (!CanLoadSprite(shopImagePathFemale))
        {
            return null;
        }

        // Shop Price
        int shopPrice = ini.ReadValue(section, shopPriceHelmetKey, Int32.MaxValue);
        if (shopPrice <= 0 || shopPrice == Int32.MaxValue)
        {
            return null;
        }

        // Gender
        string genderString = ini.ReadValue(section, genderHelmetKey, string.Empty).ToLower();
        // Gender is case-insensitive and must be m or f; anything else rejects the section.
        if (genderString != "m" && genderString != "f")
        {
            return null;
        }
        Globals.GENDER gender = Globals.GENDER.MALE;
        if (genderString == "f")
        {
            gender = Globals.GENDER.FEMALE;
        }

        // Color A
        string aColorInString = ini.ReadValue(section, aColorHelmetKey, string.Empty);
        Color aColor;
        // Colours use notation accepted by ColorUtility, such as #FF8800.
        bool isAColorCorrect = ColorUtility.TryParseHtmlString(aColorInString, out aColor);
        if (!isAColorCorrect)
        {
            return null;
        }

        // Color B
        string bColorInString = ini.ReadValue(section, bColorHelmetKey, string.Empty);
        Color bColor;
        bool isBColorCorrect = ColorUtility.TryParseHtmlString(bColorInString, out bColor);
        if (!isBColorCorrect)
        {
            return null;
        }

        // Is Elite
        bool isElite = ini.ReadValue(section, isEliteHelmetKey, false);

        // Create new helmet skin
        HelmetSkin helmetSkin = new HelmetSkin((int)id, shopImagePathMale, shopImagePathFemale, shopPrice, gender, aColor, bColor, isElite);
        return helmetSkin;
    }
};
