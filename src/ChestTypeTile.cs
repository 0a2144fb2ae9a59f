/*
 * Supplies the shared background sprite for chest tiles and loads each loot box type's chest
 * sprite from Resources, returning null for any type besides common, epic and legendary.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestTypeTile : MonoBehaviour
{
    public Sprite chestTile;

    public Sprite GetChestTileSprite()
    {
        return chestTile;
    }

    public Sprite GetChestTypeSprite(LootBoxType lootBoxType)
    {
        switch (lootBoxType)
        {
            case LootBoxType.COMMON:
                return Resources.Load<Sprite>("chest_1");
            case LootBoxType.EPIC:
                return Resources.Load<Sprite>("chest_2");
            case LootBoxType.LEGENDARY:
                return Resources.Load<Sprite>("chest_3");
        }
        return null;
    }
}
