using UnityEngine;

/// <summary>
/// Loads plain torso pieces; a section is skipped when its id, image or price is missing or
/// invalid.
/// </summary>
public class SkinsLoaderTorsos : SkinsLoaderBaseElement<TorsoSkin>
{
    // Поля на načítání z ini.
    private const string idTorsoKey = "id";
    private const string shopImageTorsoKey = "image";
    private const string shopPriceTorsoKey = "price";
    private const string isEliteTorsoKey = "is_elite";

    public SkinsLoaderTorsos(string pathToIniFile, string sectionPrefix, string pathToShopImage) : base(pathToIniFile, sectionPrefix, pathToShopImage)
    {
    }

    protected override TorsoSkin LoadItem(INIParser ini, string section)
    {
        if (!ini.IsSectionExists(section)) // Если плохая секция.
            return null;

        if (!ini.IsKeyExists(section, idTorsoKey)) // Если нет ключа id.
            return null;

        if (!ini.IsKeyExists(section, shopImageTorsoKey)) // Если нет ключа.
            return null;

        if (!ini.IsKeyExists(section, shopPriceTorsoKey)) // Если нет ключа.
            return null;

        // Id.
        string idStrTorso = ini.ReadValue(section, idTorsoKey, "0");
        int? idIntTorso = ConvertStringIdToIntId(idStrTorso);
        if (idIntTorso == null) // Если id не читается как число.
            return null;

        // ShopImage.
        string shopImage = pathToShopImages + ini.ReadValue(section, shopImageTorsoKey, string.Empty);
        if (!CanLoadSprite(shopImage)) // Если shopImage не загружается.
            return null;

        // ShopPrice.
        int shopPrice = ini.ReadValue(section, shopPriceTorsoKey, int.MaxValue);
        // Если shopPrice плохой.
        if (shopPrice <= 0 || shopPrice == int.MaxValue)
            return  null;

        // Грузим за деньги или за тики.
        bool isElite = ini.ReadValue(section, isEliteTorsoKey, false);
        
        // Создаем торс.
        TorsoSkin torsoSkin = new TorsoSkin((int)idIntTorso, shopImage, shopPrice, isElite);
        return torsoSkin;
    }
}
