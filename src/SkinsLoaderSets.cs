using UnityEngine;

/// <summary>
/// Builds outfit sets from ini sections; every piece must already be loaded in skinsManager, so
/// sets have to be loaded after helmets, feet, torsos and trails.
/// </summary>
public class SkinsLoaderSets : SkinsLoaderBaseElement<SetSkin>
{
    // Поля на načítání z ini.
    private SkinsManager skinsManager;
    private LanguageController languageController;
    private const string idSetSetKey = "id_set";
    private const string idHelmetSetKey = "id_helmet";
    private const string idFootSetKey = "id_foot";
    private const string idTorsoSetKey = "id_torso";
    private const string idTrailSetKey = "id_trail";
    private const string shopImageSetKey = "image";
    private const string shopPriceSetKey = "price";
    private const string isEliteSetKey = "is_elite";
    private const string nameTagKey = "name_tag"; // Ключ в LanguageController.

    public SkinsLoaderSets(string pathToIniFile, string sectionPrefix, string pathToShopImage,
       SkinsManager skinsManager, LanguageController languageController) : base(pathToIniFile, sectionPrefix, pathToShopImage)
    {
        this.skinsManager = skinsManager;
        this.languageController = languageController;
    }

    /// <summary>
    /// Returns null for any section with a missing key, an unparsable id, an unknown piece, an
    /// unloadable image, a bad price or a piece already used by another set.
    /// </summary>
    protected override SetSkin LoadItem(INIParser ini, string section)
    {
        if (!ini.IsSectionExists(section)) // Если плохая секция.
            return null;

        if (!ini.IsKeyExists(section, idSetSetKey)) // Если нет ключа.
            return null;

        if (!ini.IsKeyExists(section, idHelmetSetKey)) // Если нет ключа.
            return null;

        if (!ini.IsKeyExists(section, idFootSetKey)) // Если нет ключа.
            return null;

        if (!ini.IsKeyExists(section, idTorsoSetKey)) // Если нет ключа.
            return null;

        if (!ini.IsKeyExists(section, shopImageSetKey)) // Если нет ключа.
            return null;

        if (!ini.IsKeyExists(section, shopPriceSetKey)) // Если нет ключа.
            return null;

        // Грузим id сета.
        string idStrSet = ini.ReadValue(section, idSetSetKey, "0");
        // The "0" default is never used here, because the key was checked to exist just above.
        int? idIntSet = ConvertStringIdToIntId(idStrSet);
        if (idIntSet == null) // Если id не читается как число.
            return null;

        // Грузим id шлема.
        string idStrHelmet = ini.ReadValue(section, idHelmetSetKey, "0");
        int? idIntHelmet = ConvertStringIdToIntId(idStrHelmet);
        if (idIntHelmet == null) // Если id не читается как число.
            return null;

        if (!skinsManager.IsHelmetExists((int)idIntHelmet)) // Если шлем не существует.
            return null;

        // Грузим id ботинок.
        string idStrFoot = ini.ReadValue(section, idFootSetKey, "0");
        int? idIntFoot = ConvertStringIdToIntId(idStrFoot);
        if (idIntFoot == null) // Если id не читается как число.
            return null;

        if (!skinsManager.IsFootExists((int)idIntFoot)) // Если ботинок не существует.
            return null;

        // Грузим id торса.
        string idStrTorso = ini.ReadValue(section, idTorsoSetKey, "0");
        int? idIntTorso = ConvertStringIdToIntId(idStrTorso);
        if (idIntTorso == null) // Если id не читается как число.
            return null;

        if (!skinsManager.IsTorsoExists((int)idIntTorso)) // Если торса не существует.
            return null;

        // Грузим shopImage.
        string shopImage = pathToShopImages + ini.ReadValue(section, shopImageSetKey, string.Empty);
        if (!CanLoadSprite(shopImage)) // Если shopImage не загружается.
            return null;

        // Грузим id трейла (необязательный). 
        string idStrTrail = ini.ReadValue(section, idTrailSetKey, "-1");
        int? idIntTrail = ConvertStringIdToIntId(idStrTrail);
        TrailSkin trailSkin = null;
        if (idIntTrail != null)
        {
            if (!skinsManager.IsTrailExists((int)idIntTrail)) // Если трейл не существует.
                return null;
            trailSkin = skinsManager.GetTrailSkin((int)idIntTrail); // Получем скин трейла.
        }

        // Грузим остальные части сета.
        HelmetSkin helmetSkin = skinsManager.GetHelmetSkin((int)idIntHelmet);
        FootSkin footSkin = skinsManager.GetFootSkin((int)idIntFoot);
        TorsoSkin torsoSkin = skinsManager.GetTorsoSkin((int)idIntTorso);

        // Грузим имя.
        string gottenNameTag = ini.ReadValue(section, nameTagKey, string.Empty);
        string nameTag = string.Empty;
        if (!string.IsNullOrEmpty(gottenNameTag))  // Если имя то грузим.
           nameTag = languageController.GetLocalizedStringWithNewLineCharacters(gottenNameTag);
        

        // Грузим за деньги или за тики.
        bool isElite = ini.ReadValue(section, isEliteSetKey, false);
        int shopPrice = 0;
        // Если за тики.
        if (isElite)
        {
            // То грузим шоп прайс из файла.
            shopPrice = ini.ReadValue(section, shopPriceSetKey, int.MaxValue);
        }
        else
        {
            // Иначе считаем шоп прайс на основе частей скинов, чтобы был выгодный комплект и получаем сумму стоимости всего комплекта, потом округляем всегда в большую сторону.
            shopPrice += helmetSkin.shopPrice;
            shopPrice += footSkin.shopPrice;
            shopPrice += torsoSkin.shopPrice;

            if (trailSkin != null)
                shopPrice += trailSkin.shopPrice;

            // И уменьшаем дополнительно на 20% для более выгодной привлекательности для покупки.
            shopPrice = Mathf.CeilToInt(shopPrice * 0.8f);
        }

        // Если шоп прайс плохой.
        if (shopPrice <= 0 || shopPrice == int.MaxValue)
            return null;

        // Создаем сет.
        SetSkin setSkin = new SetSkin((int)idIntSet, shopImage, shopPrice, isElite, helmetSkin, footSkin, torsoSkin, trailSkin, gottenNameTag, nameTag);

        // Если сет неуникальные части.
        if (!IsSetUnique(setSkin))
        {
            Debug.LogError("Duplicate item/items in set for " + pathToIniFile + " section=" + section);
            return null;
        }

        return setSkin;
    }

    /// <summary>
    /// Reads skins, the list this loader is filling, so only earlier sets count; two sets without a
    /// trail never clash on the trail.
    /// </summary>
    private bool IsSetUnique(SetSkin setSkin)
    {
        // Проверяем есть ли дубликат части в существующих сетах. Если есть, то этот сет нам не нужен.
        for (int i = 0; i < skins.Count; i++)
        {
            if (skins[i].helmetSkin.id == setSkin.helmetSkin.id)
                return false;

            if (skins[i].footSkin.id == setSkin.footSkin.id)
                return false;

            if (skins[i].torsoSkin.id == setSkin.torsoSkin.id)
                return false;

            if (skins[i].trailSkin != null && setSkin.trailSkin != null &&
                skins[i].trailSkin.id == setSkin.trailSkin.id)
                return false;
        }

        return true;
    }
}
