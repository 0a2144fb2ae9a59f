using UnityEngine;

/// <summary>
/// Loads plain trail pieces with the same rules as torsos; the id is not checked for duplicates
/// here.
/// </summary>
public class SkinsLoaderTrails : SkinsLoaderBaseElement<TrailSkin>
{
    // Поля на načítání z ini.
    private const string idTrailKey = "id";
    private const string shopImageTrailKey = "image";
    private const string shopPriceTrailKey = "price";
    private const string isEliteTrailKey = "is_elite";

    public SkinsLoaderTrails(string pathToIniFile, string sectionPrefix, string pathToShopImage) : base(pathToIniFile, sectionPrefix, pathToShopImage)
    {
    }

    protected override TrailSkin LoadItem(INIParser ini, string section)
    {
        if (!ini.IsSectionExists(section)) // Если плохая секция.
            return null;

        if (!ini.IsKeyExists(section, idTrailKey)) // Если нет ключа id.
            return null;

        if (!ini.IsKeyExists(section, shopImageTrailKey)) // Если нет ключа.
            return null;

        if (!ini.IsKeyExists(section, shopPriceTrailKey)) // Если нет ключа.
            return null;

        // Id.
        string idStrTrail = ini.ReadValue(section, idTrailKey, "0");
        int? idIntTrail = ConvertStringIdToIntId(idStrTrail);
        if (idIntTrail == null) // Если id не читается как число.
            return null;

        // ShopImage.
        string shopImage = pathToShopImages + ini.ReadValue(section, shopImageTrailKey, string.Empty);
        if (!CanLoadSprite(shopImage)) // Если shopImage не загружается.
            return null;

        // ShopPrice.
        int shopPrice = ini.ReadValue(section, shopPriceTrailKey, int.MaxValue);
        // Если shopPrice плохой.
        if (shopPrice <= 0 || shopPrice == int.MaxValue)
            return null;

        // Грузим за деньги или за тики.
        bool isElite = ini.ReadValue(section, isEliteTrailKey, false);

        // Создаем трейл.
        TrailSkin trailSkin = new TrailSkin((int)idIntTrail, shopImage, shopPrice, isElite);
        return trailSkin;
    }
}
