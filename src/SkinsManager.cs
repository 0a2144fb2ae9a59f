/*
 * Keeps every loaded skin in one scene-wide registry, split by category into a list of normal
 * skins plus one separate lord skin per category. Awake fills all of it once through SkinsLoader,
 * and the other methods only read it. Id lookups scan the normal list first and then fall back to
 * the lord, so every Is...Exists check and every Get...Skin call treat the lord as existing.
 * Counts add one for the lord. Random picks and the list getters cover normal skins only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinsManager : Singleton<SkinsManager>
{
    // Не префабы.
    private HelmetSkin lordHelmetSkin;
    /// <summary>
    /// Lord skins live outside the lists, so list scans, counts and random picks must handle them
    /// separately.
    /// </summary>
    private FootSkin lordFootSkin;
    private TorsoSkin lordTorsoSkin;
    private TrailSkin lordTrailSkin;
    private SetSkin lordSetSkin;
    // Не префабы.
    private List<HelmetSkin> helmetsSkins = new List<HelmetSkin>();
    private List<FootSkin> feetSkins = new List<FootSkin>();
    private List<TorsoSkin> torsosSkins = new List<TorsoSkin>();
    private List<TrailSkin> trailsSkins = new List<TrailSkin>();
    private List<SetSkin> setsSkins = new List<SetSkin>();

    private void Awake()
    {
        // The loader receives this manager. Parts are loaded before sets, and SkinsLoaderSets
        // validates a set's parts through a SkinsManager's Is...Exists and Get...Skin lookups.
        SkinsLoader skinsLoader = new SkinsLoader(this, LanguageController.instance);
        // Грузим все обычные.
        helmetsSkins = skinsLoader.LoadAllNormalHelmets();
        lordHelmetSkin = skinsLoader.LoadLordHelmet();

        feetSkins = skinsLoader.LoadAllNormalFeet();
        lordFootSkin = skinsLoader.LoadLordFoot();

        torsosSkins = skinsLoader.LoadAllNormalTorsos();
        lordTorsoSkin = skinsLoader.LoadLordTorso();

        trailsSkins = skinsLoader.LoadAllNormalTrails();
        lordTrailSkin = skinsLoader.LoadLordTrail();

        setsSkins = skinsLoader.LoadAllNormalSets();
        lordSetSkin = skinsLoader.LoadLordSet();
    }

    /// <summary>
    /// SkinParts.SET is not handled by GetPartSkin, so it always yields false here; use IsSetExists
    /// for sets.
    /// </summary>
    public bool IsPartExists(int id, SkinParts skinPart)
    {
        BaseSkinObject baseSkinObject = GetPartSkin(id, skinPart);
        if (baseSkinObject != null)
            return true;

        return false;
    }

    /// <summary>
    /// Uses the same lookup as GetHelmetSkin, so the lord helmet's id also counts as existing.
    /// </summary>
    public bool IsHelmetExists(int id)
    {
        HelmetSkin helmetSkin = GetHelmetSkin(id);
        if (helmetSkin != null)
            return true;

        return false;
    }

    public bool IsFootExists(int id)
    {
        FootSkin footSkin = GetFootSkin(id);
        if (footSkin != null)
            return true;

        return false;
    }

    public bool IsTorsoExists(int id)
    {
        TorsoSkin torsoSkin = GetTorsoSkin(id);
        if (torsoSkin != null)
            return true;

        return false;
    }

    public bool IsTrailExists(int id)
    {
        TrailSkin trailSkin = GetTrailSkin(id);
        if (trailSkin != null)
            return true;

        return false;
    }

    public bool IsSetExists(int id)
    {
        SetSkin setSkin = GetSetSkin(id);
        if (setSkin != null)
            return true;

        return false;
    }

    /// <summary>
    /// The first normal item with a matching id wins, and the lord is checked only after the whole
    /// list. If a list item shares the lord's id, that item is returned and the lord is shadowed.
    /// </summary>
    private T GetBaseSkinObject<T>(int id, List<T> collection, T lord) where T : BaseSkinObject
    {
        // Провереяем поиск среди обычных элементов.
        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].id == id)
                return collection[i];
        }

        // Если это lord-элемент, то возвращаем его.
        if (lord.id == id)
            return lord;

        return null;
    }

    /// <summary>
    /// A part that is not one of these four cases returns null.
    /// </summary>
    public BaseSkinObject GetPartSkin(int id, SkinParts skinParts)
    {
        switch (skinParts)
        {
            case SkinParts.HELMET:
                return GetHelmetSkin(id);               
            case SkinParts.TORSO:
                return GetTorsoSkin(id);               
            case SkinParts.FOOT:
                return GetFootSkin(id);
            case SkinParts.TRAIL:
                return GetTrailSkin(id);

            default:
                return null;
        }
    }

    /// <summary>
    /// The lord is counted in addition to the list. For example, 5 normal helmets give 6, and an
    /// unlisted part gives 0.
    /// </summary>
    public int GetSkinPartCount(SkinParts skinPart)
    {
        switch (skinPart)
        {
            case SkinParts.HELMET:
                return helmetsSkins.Count + 1; // +1 на lord-ов.

            case SkinParts.TORSO:
                return torsosSkins.Count + 1; // +1 на lord-ов.

            case SkinParts.FOOT:
                return feetSkins.Count + 1; // +1 на lord-ов.

            case SkinParts.TRAIL:
                return trailsSkins.Count + 1; // +1 на lord-ов.
            
            default:
                return 0;
        }
    }

    public int GetSetsCount()
    {
        // Counts the lord set in the same way as the part counts.
        return setsSkins.Count + 1; // +1 на lord-ов.
    }

    public HelmetSkin GetHelmetSkin(int id)
    {
        return GetBaseSkinObject<HelmetSkin>(id, helmetsSkins, lordHelmetSkin);
    }

    public FootSkin GetFootSkin(int id)
    {
        return GetBaseSkinObject<FootSkin>(id, feetSkins, lordFootSkin);
    }

    public TorsoSkin GetTorsoSkin(int id)
    {
        return GetBaseSkinObject<TorsoSkin>(id, torsosSkins, lordTorsoSkin);
    }

    public TrailSkin GetTrailSkin(int id)
    {
        return GetBaseSkinObject<TrailSkin>(id, trailsSkins, lordTrailSkin);
    }

    public SetSkin GetSetSkin(int id)
    {
        return GetBaseSkinObject<SetSkin>(id, setsSkins, lordSetSkin);
    }

    /// <summary>
    /// Returns the field itself rather than a copy, so callers share the manager's list. The lord
    /// is not in it.
    /// </summary>
    public List<HelmetSkin> GetHelmetSkins()
    {
        return helmetsSkins;
    }

    public List<FootSkin> GetFeetSkins()
    {       
        return feetSkins;
    }

    public List<TorsoSkin> GetTorsoSkins()
    {
        return torsosSkins;
    }

    public List<SetSkin> GetSetSkins()
    {
        return setsSkins;
    }

    public List<TrailSkin> GetTrailSkins()
    {
        return trailsSkins;
    }

    public SetSkin GetSetForSkinPart(int id, SkinParts skinParts)
    {
        // The loop runs one pass past the list. On index setsSkins.Count it uses the lord set, so
        // with 3 sets, indices 0 to 2 are normal and 3 is the lord.
        for (int i = 0; i <= setsSkins.Count; i++)
        {
            SetSkin set = i < setsSkins.Count ? setsSkins[i] : lordSetSkin;
            // A missing lord set ends the search with null.
            if (set == null)
                break;
            switch (skinParts)
            {
                case SkinParts.HELMET:
                    if (set.helmetSkin.id == id)
                        return set;
                    break;
                case SkinParts.TORSO:
                    if (set.torsoSkin.id == id)
                        return set;
                    break;
                case SkinParts.FOOT:
                    if (set.footSkin.id == id)
                        return set;
                    break;
                case SkinParts.TRAIL:
                    // A set without a trail never matches a trail id.
                    if (set.trailSkin != null && set.trailSkin.id == id)
                        return set;
                    break;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps only the skins whose elite flag equals the argument, then picks one uniformly. The
    /// integer Random.Range excludes its upper bound, so the index always falls inside the filtered
    /// list. The lord is never a candidate.
    /// </summary>
    private T GetRandomBaseSkinObject<T>(List<T> collection, bool isElite) where T : BaseSkinObject
    {
        // Получаем коллекцию указанных иконок в данным условием. Без елитных. Или наоборот.
        List<T> resultCollection = new List<T>();
        for (int i = 0; i < collection.Count; i++)
        {
            if (isElite)
            {
                if (collection[i].isElite)
                    resultCollection.Add(collection[i]);
            }
            else
            {
                if (!collection[i].isElite)
                    resultCollection.Add(collection[i]);
            }
        }
        
        // Возвращаем случайный из полученных.
        int getter = UnityEngine.Random.Range(0, resultCollection.Count);
        return resultCollection[getter];
    }

    public HelmetSkin GetRandomHelmetSkin(bool isElite)
    {
        return GetRandomBaseSkinObject<HelmetSkin>(helmetsSkins, isElite);
    }

    public FootSkin GetRandomFootSkin(bool isElite)
    {
        return GetRandomBaseSkinObject<FootSkin>(feetSkins, isElite);
    }

    public TorsoSkin GetRandomTorsoSkin(bool isElite)
    {
        return GetRandomBaseSkinObject<TorsoSkin>(torsosSkins, isElite);
    }

    public TrailSkin GetRandomTrailSkin(bool isElite)
    {
        return GetRandomBaseSkinObject<TrailSkin>(trailsSkins, isElite);
    }

    public SetSkin GetRandomSetSkin(bool isElite)
    {
        return GetRandomBaseSkinObject<SetSkin>(setsSkins, isElite);
    }

    /// <summary>
    /// Lord skins are reachable only through these getters or through id lookups.
    /// </summary>
    public HelmetSkin GetLordHelmetSkin()
    {
        return lordHelmetSkin;
    }

    public FootSkin GetLordFootSkin()
    {
        return lordFootSkin;
    }

    public TorsoSkin GetLordTorsoSkin()
    {
        return lordTorsoSkin;
    }

    public TrailSkin GetLordTrailsSkin()
    {
        return lordTrailSkin;
    }

    public SetSkin GetLordSet()
    {
        return lordSetSkin;
    }
}
