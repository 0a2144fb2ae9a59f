/*
 * Immutable data holders for skins. The base holds an id and an elite flag. Foot, helmet and set
 * skins add shop image paths and a price, and a set also bundles one skin per part with a name tag
 * and a translated name.
 */
using UnityEngine;

/**
 * Base class for skins data
 */
public class BaseSkinObject
{
    public readonly int id;
    public readonly bool isElite;

    public BaseSkinObject(int id, bool isElite)
    {
        this.id = id;
        this.isElite = isElite;
    }
}

// Foot Skin
public class FootSkin : BaseSkinObject
{
    public readonly string shopImage;
    public readonly int shopPrice;

    public FootSkin(int id, string shopImage, int shopPrice, bool isElite) : base(id, isElite)
    {
        this.shopImage = shopImage;
        this.shopPrice = shopPrice;
    }
}

public class HelmetSkin : BaseSkinObject
{
    public readonly string shopImageMale;
    public readonly string shopImageFemale;
    public readonly int shopPrice;
    /// <summary>
    /// Holds m or f from the INI gender field, parsed by SkinsLoaderHelmets.
    /// </summary>
    private readonly Globals.GENDER orginalGender;
    /// <summary>
    /// Parsed from the a_colour and b_colour INI keys and converted from Color to Color32 on
    /// construction.
    /// </summary>
    public readonly Color32 AColor;
    public readonly Color32 BColor;

    public HelmetSkin(int id, string shopImageMale, string shopImageFemale, int shopPrice, Globals.GENDER orginalGender, Color32 AColor, Color32 BColor, bool isElite) : base(id, isElite)
    {
        this.shopImageMale = shopImageMale;
        this.shopImageFemale = shopImageFemale;
        this.shopPrice = shopPrice;
        this.orginalGender = orginalGender;
        this.AColor = AColor;
        this.BColor = BColor;
    }

    /// <summary>
    /// Any gender other than MALE, not only FEMALE, gets the female image.
    /// </summary>
    public string GetShopImage(Globals.GENDER gender)
    {
        if (gender == Globals.GENDER.MALE)
        {
            return shopImageMale;
        }
        return shopImageFemale;
    }
}
//Set

public class SetSkin : BaseSkinObject 
{
    public readonly string shopImage;
    public readonly int shopPrice;
    /// <summary>
    /// Always equal to id, because both are set from the same constructor argument.
    /// </summary>
    public readonly int skinId;

    /// <summary>
    /// One skin for each part, handed over already built by whoever constructs the set.
    /// </summary>
    public readonly HelmetSkin helmetSkin;
    public readonly FootSkin footSkin;
    public readonly TorsoSkin torsoSkin;
    public readonly TrailSkin trailSkin;

    public readonly string setNameTag;
    public readonly string setNameTranslated;

    public SetSkin(int id, string shopImage, int shopPrice, bool isElite, HelmetSkin helmetSkin, FootSkin footSkin, TorsoSkin torsoSkin, TrailSkin trailSkin, string setNameTag, string setNameTranslated) : base(id, isElite)
    {
        this.shopImage = shopImage;
        this.shopPrice = shopPrice;
        this.skinId = id;
        this.helmetSkin = helmetSkin;
        this.footSkin = footSkin;
        this.torsoSkin = torsoSkin;
        this.trailSkin = trailSkin;
        this.setNameTag = setNameTag;
        this.setNameTranslated = setNameTranslated;
    }
}
