/*
 * Tracks which skin parts a player owns, in two serializable forms. UserItems keeps one
 * SkinPurchaseData record per skin id, with a flag each for helmet, torso and foot. UserItemsNew
 * keeps a separate list of owned ids for helmets, torsos, feet and trails. UserItemsNew also works
 * with whole sets: it asks SkinsManager which part ids make up a set and buys or checks each part
 * in turn. Purchases that add an id report to AnalyticsController.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable()]
public class UserItems
{
    /// <summary>
    /// Holds at most one record per skinId, because buyItem reuses an existing record before adding
    /// a new one.
    /// </summary>
    [SerializeField] protected List<SkinPurchaseData> purchaseSkinsData = new List<SkinPurchaseData>();

    /// <summary>
    /// When no record exists, a fresh all-false record is returned without being stored, so setting
    /// its flags changes nothing saved.
    /// </summary>
    public SkinPurchaseData getSkinPurchaseData(int skinId)
    {
        int foundIndex = purchaseSkinsData.FindIndex(x => x.skinId == skinId);
        if(foundIndex != -1)
        {
            return purchaseSkinsData[foundIndex];
        }
        SkinPurchaseData newSkinData = new SkinPurchaseData();
        newSkinData.skinId = skinId;
        return newSkinData;
    }

    public bool isSkinPartPurchased(int skinId, SkinParts skinPart)
    {
        SkinPurchaseData skinPurchaseData = getSkinPurchaseData(skinId);
        switch (skinPart)
        {
            case SkinParts.HELMET: return skinPurchaseData.helmet;
            case SkinParts.TORSO: return skinPurchaseData.torso;
            case SkinParts.FOOT: return skinPurchaseData.foot;
            default: return false;
        }
    }

    /// <summary>
    /// Returns the live list, so a caller's edits change this object.
    /// </summary>
    public List<SkinPurchaseData> getPurchaseSkinsData()
    {
        return purchaseSkinsData;
    }

    /// <summary>
    /// Finds the stored record or creates and stores one, then sets the part's flag; returns false
    /// only for parts other than helmet, torso and foot.
    /// </summary>
    public bool buyItem(int skinId, SkinParts skinPart)
    {
        int foundIndex = purchaseSkinsData.FindIndex(x => x.skinId == skinId);
        SkinPurchaseData skinPurchaseData;
        if (foundIndex == -1)
        {
            skinPurchaseData = new SkinPurchaseData();
            skinPurchaseData.skinId = skinId;
            purchaseSkinsData.Add(skinPurchaseData);
        }
        else
        {
            skinPurchaseData = purchaseSkinsData[foundIndex];
        }

        switch (skinPart)
        {
            case SkinParts.HELMET: skinPurchaseData.helmet = true; break;
            case SkinParts.TORSO: skinPurchaseData.torso = true; break;
            case SkinParts.FOOT: skinPurchaseData.foot = true; break;
            default: return false;
        }
        return true;
    }

    public override string ToString()
    {
        // Each record is followed by a newline with spaces around it.
        string debugInfo = string.Empty;
        for (int i = 0; i < purchaseSkinsData.Count; i++)
        {
            debugInfo += purchaseSkinsData[i].ToString() + "   \n  ";
        }
        return debugInfo;
    }
}

[Serializable()]
public class SkinPurchaseData
{
    public int skinId;
    public bool torso;
    public bool helmet;
    public bool foot;

    public override string ToString()
    {
        return "Id: " + skinId + " Torso: " + torso + " Helmet: " + helmet + " Foot: " + foot;
    }
}

[Serializable()]
public class UserItemsNew
{
    /// <summary>
    /// Each list holds owned part ids; BuyItem never adds an id that is already present.
    /// </summary>
    [SerializeField] private List<int> helmetsSkins = new List<int>();
    [SerializeField] private List<int> feetSkins = new List<int>();
    [SerializeField] private List<int> torsosSkins = new List<int>();
    [SerializeField] private List<int> trailsSkins = new List<int>();

    public bool IsSkinPartPurchased(int skinPartId, SkinParts skinPart)
    {
        switch (skinPart)
        {
            case SkinParts.HELMET: return IsSkinPartPurchased(skinPartId, helmetsSkins);
            case SkinParts.TORSO: return IsSkinPartPurchased(skinPartId, torsosSkins);
            case SkinParts.FOOT: return IsSkinPartPurchased(skinPartId, feetSkins);
            // Trails go through IsTrailSkinPurchased, which treats id 0 as always owned.
            case SkinParts.TRAIL: return IsTrailSkinPurchased(skinPartId, trailsSkins);
            default: return false;
        }
    }

    public List<int> GetPurchasedSkinsData(SkinParts skinPart)
    {
        switch (skinPart)
        {
            case SkinParts.HELMET: return helmetsSkins;
            case SkinParts.TORSO: return torsosSkins;
            case SkinParts.FOOT: return feetSkins;
            case SkinParts.TRAIL: return trailsSkins;
            // Lists are returned live; any other part gives null, so callers must check for it.
            default: return null;
        }
    }

    public int GetPurchasedSkinsPartsCount(SkinParts skinPart)
    {
        switch (skinPart)
        {
            case SkinParts.HELMET: return helmetsSkins.Count;
            case SkinParts.TORSO: return torsosSkins.Count;
            case SkinParts.FOOT: return feetSkins.Count;
            // The +1 counts trail id 0, which is owned implicitly and never stored: with trails 3
            // and 5 bought, the count is 3.
            case SkinParts.TRAIL: return trailsSkins.Count + 1;
            default: return 0;
        }
    }

    public bool BuyItem(int skinPartId, SkinParts skinPart)
    {
        switch (skinPart)
        {
            case SkinParts.HELMET: return BuyItem(skinPartId, skinPart, helmetsSkins);
            case SkinParts.TORSO: return BuyItem(skinPartId, skinPart, torsosSkins);
            case SkinParts.FOOT: return BuyItem(skinPartId, skinPart, feetSkins);
            case SkinParts.TRAIL: return BuyItem(skinPartId, skinPart, trailsSkins);
            default: return false;
        }
    }

    /// <summary>
    /// Individual BuyItem results are ignored, so parts already owned are skipped and only new ones
    /// fire OutfitPartBought; SetBought is sent whenever the set exists, even if nothing new was
    /// added.
    /// </summary>
    public bool BuySet(int setId)
    {
        SetSkin setSkin = SkinsManager.instance.GetSetSkin(setId);
        if(setSkin == null)
        {
            return false;
        }
        BuyItem(setSkin.footSkin.id, SkinParts.FOOT);
        BuyItem(setSkin.helmetSkin.id, SkinParts.HELMET);
        BuyItem(setSkin.torsoSkin.id, SkinParts.TORSO);
        // Sets without a trail skip the trail part.
        if (setSkin.trailSkin != null)
        {
            BuyItem(setSkin.trailSkin.id, SkinParts.TRAIL);
        }
        AnalyticsController.PlayerDevelopementEvents(AnalyticsController.PlayerDevelopementEvent.SetBought);
        return true;
    }

    /// <summary>
    /// The lord set is looked up separately and appended after the regular sets.
    /// </summary>
    public List<int> GetPurchasedSetsData()
    {
        List<int> purchasedSetsIds = new List<int>();
        List<SetSkin> setSkins = SkinsManager.instance.GetSetSkins();
        for(int i = 0; i < setSkins.Count; i++)
        {
            if (IsSkinSetPurchased(setSkins[i].id))
            {
                purchasedSetsIds.Add(setSkins[i].id);
            }
        }

        SetSkin lordSetSkin = SkinsManager.instance.GetLordSet();
        if (IsSkinSetPurchased(lordSetSkin.id))
        {
            purchasedSetsIds.Add(lordSetSkin.id);
        }

        return purchasedSetsIds;
    }

    /// <summary>
    /// Rebuilds the full list on each call.
    /// </summary>
    public int GetPurchasedSetsCount()
    {
        return GetPurchasedSetsData().Count;
    }

    public bool IsSkinSetPurchased(int setId)
    {
        // Checks parts in the order foot, helmet, torso, then trail if the set has one, and
        // returns false at the first part not owned; a trail with id 0 counts as owned.
        SetSkin setSkin = SkinsManager.instance.GetSetSkin(setId);
        if(setSkin==null)
        {
            return false;
        }

        bool footPurchased = IsSkinPartPurchased(setSkin.footSkin.id, SkinParts.FOOT);
        if (!footPurchased)
        {
            return false;
        }

        bool helmetPurchased = IsSkinPartPurchased(setSkin.helmetSkin.id, SkinParts.HELMET);
        if (!helmetPurchased)
        {
            return false;
        }

        bool torsoPurchased = IsSkinPartPurchased(setSkin.torsoSkin.id, SkinParts.TORSO);
        if (!torsoPurchased)
        {
            return false;
        }

        if(setSkin.trailSkin!=null)
        {
            bool trailPurchased = IsSkinPartPurchased(setSkin.trailSkin.id, SkinParts.TRAIL);
            if (!trailPurchased)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Refuses duplicates by asking the public check, which also refuses trail id 0, so buying
    /// trail 0 returns false and stores nothing.
    /// </summary>
    protected bool BuyItem(int skinPartId, SkinParts skinPart, List<int> addList)
    {
        if (IsSkinPartPurchased(skinPartId, skinPart))
        {
            return false;
        }
        addList.Add(skinPartId);
        AnalyticsController.PlayerDevelopementEvents(AnalyticsController.PlayerDevelopementEvent.OutfitPartBought);
        return true;
    }

    private bool IsSkinPartPurchased(int skinPartId, List<int> searchList)
    {
        for (int i=0; i< searchList.Count; i++)
        {
            if(searchList[i] == skinPartId)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsTrailSkinPurchased(int skinPartId, List<int> searchList)
    {
        if(skinPartId == 0)
        {
            return true;
        }
        return IsSkinPartPurchased(skinPartId, searchList);
    }
}
