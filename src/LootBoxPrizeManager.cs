/*
 * Grants a loot box prize to the player's saved data and reports the outcome as a nullable bool:
 * true when something new was granted, false when a skin was already owned and money was paid
 * instead, and null when the item type or skin id is not recognised. Currency and card prizes add
 * item.value to a counter on playerData. Skin prizes either come from a random pick by
 * SkinsManager (normal or elite pool) or use a fixed id taken from item.value. Those skin prizes
 * go through AddConstUnifromPart, or through AddConstSet for whole sets. Every branch that changes
 * player data calls UserPreferences.Save right away. The skinId ref parameter tells the caller
 * which skin was involved, or null for non-skin prizes.
 */
using UnityEngine.UI;
using UnityEngine;

public class LootBoxPrizeManager
{
    /// <summary>
    /// Owns the persisted player data; every grant below writes into userPreferences.playerData and
    /// then saves it.
    /// </summary>
    UserPreferences userPreferences;
    /// <summary>
    /// Used to pick random skins, to check whether ids exist and to resolve a set into its parts.
    /// </summary>
    SkinsManager skinsManager;

    public LootBoxPrizeManager(UserPreferences userPreferences, SkinsManager skinsManager)
    {
        this.userPreferences = userPreferences;
        this.skinsManager = skinsManager;
    }

    /// <summary>
    /// Dispatches on item.itemType, and every supported branch overwrites skinId: null for currency
    /// and cards, otherwise the granted skin id. An unsupported type leaves skinId untouched, logs
    /// an error and returns null. Example: CONST_TORSO with value 7 sets skinId to 7 and buys torso
    /// part 7. If part 7 is already owned, it pays item.alternativePrize in money and returns
    /// false.
    /// </summary>
    public bool? AddPrizeToPlayer(ItemInfo item, ref int? skinId)
    {
        switch (item.itemType)
        {
            case ItemType.MONEY:
                skinId = null;
                return AddMoney(item);
            case ItemType.DIAMONDS:
                skinId = null;
                return AddDiamonds(item);
            case ItemType.CARD_FOOT:
                skinId = null;
                return AddCardsFoot(item);
            case ItemType.CARD_TRAIL:
                skinId = null;
                return AddCardsTrail(item);
            case ItemType.CARD_TORSO:
                skinId = null;
                return AddCardsTorso(item);
            case ItemType.CARD_HELMET:
                skinId = null;
                AddCardsHelmet(item);
                return true;
            case ItemType.CARD_SET:
                skinId = null;
                return AddCardsSet(item);
            case ItemType.CARD_GOLD_HILL:
                skinId = null;
                return AddCardsGoldHill(item);

            // Normal branches pass false to the SkinsManager random getters and elite branches
            // pass true. The picked id is written to skinId before granting, so the caller learns
            // it even when the result is a duplicate.
            case ItemType.RANDOM_NORMAL_FOOT:
            {
                FootSkin footSkin = skinsManager.GetRandomFootSkin(false);
                skinId = footSkin.id;

                return AddConstUnifromPart(footSkin.id, SkinParts.FOOT, true, item.alternativePrize);
            }

            case ItemType.RANDOM_NORMAL_TRAIL:
            {
                TrailSkin trailSkin = skinsManager.GetRandomTrailSkin(false);
                skinId = trailSkin.id;

                return AddConstUnifromPart(trailSkin.id, SkinParts.TRAIL, true, item.alternativePrize);
            }

            case ItemType.RANDOM_NORMAL_TORSO:
            {
                TorsoSkin torsoSkin = skinsManager.GetRandomTorsoSkin(false);
                skinId = torsoSkin.id;

                return AddConstUnifromPart(torsoSkin.id, SkinParts.TORSO, true, item.alternativePrize);
            }

            case ItemType.RANDOM_NORMAL_HELMET:
            {
                HelmetSkin helmetSkin = skinsManager.GetRandomHelmetSkin(false);
                skinId = helmetSkin.id;

                return AddConstUnifromPart(helmetSkin.id, SkinParts.HELMET, true, item.alternativePrize);
            }

            case ItemType.RANDOM_NORMAL_SET:
            {
                SetSkin setSkin = skinsManager.GetRandomSetSkin(false);
                skinId = setSkin.id;

                return AddConstSet(setSkin.id, item.alternativePrize);
            }

            case ItemType.RANDOM_ELITE_FOOT:
            {
                FootSkin footSkin = skinsManager.GetRandomFootSkin(true);
                skinId = footSkin.id;

                return AddConstUnifromPart(footSkin.id, SkinParts.FOOT, true, item.alternativePrize);
            }

            case ItemType.RANDOM_ELITE_TRAIL:
            {
                TrailSkin trailSkin = skinsManager.GetRandomTrailSkin(true);
                skinId = trailSkin.id;

                return AddConstUnifromPart(trailSkin.id, SkinParts.TRAIL, true, item.alternativePrize);
            }

            case ItemType.RANDOM_ELITE_TORSO:
            {
                TorsoSkin torsoSkin = skinsManager.GetRandomTorsoSkin(true);
                skinId = torsoSkin.id;

                return AddConstUnifromPart(torsoSkin.id, SkinParts.TORSO, true, item.alternativePrize);
            }

            case ItemType.RANDOM_ELITE_HELMET:
            {
                HelmetSkin helmetSkin = skinsManager.GetRandomHelmetSkin(true);
                skinId = helmetSkin.id;

                return AddConstUnifromPart(helmetSkin.id, SkinParts.HELMET, true, item.alternativePrize);
            }

            case ItemType.RANDOM_ELITE_SET:
            {
                SetSkin setSkin = skinsManager.GetRandomSetSkin(true);
                skinId = setSkin.id;

                return AddConstSet(setSkin.id, item.alternativePrize);
            }

            // Fixed-skin branches take the skin id straight from item.value, so an id missing from
            // SkinsManager makes the grant return null.
            case ItemType.CONST_FOOT:
                skinId = item.value;
                return AddConstUnifromPart(item.value, SkinParts.FOOT, true, item.alternativePrize);

            case ItemType.CONST_TRAIL:
                skinId = item.value;
                return AddConstUnifromPart(item.value, SkinParts.TRAIL, true, item.alternativePrize);

            case ItemType.CONST_TORSO:
                skinId = item.value;
                return AddConstUnifromPart(item.value, SkinParts.TORSO, true, item.alternativePrize);

            case ItemType.CONST_HELMET:
                skinId = item.value;
                return AddConstUnifromPart(item.value, SkinParts.HELMET, true, item.alternativePrize);

            case ItemType.CONST_SET:
                skinId = item.value;
                return AddConstSet(item.value, item.alternativePrize);
        }

        // Reached only for ItemType values not matched by any case above.
        Debug.LogError("Not supported type of ItemType = " + item.ToString() + "in LootBoxPrizeManager.AddPrizeToPlayer");
        return null;
    }

    /// <summary>
    /// Grants each part of the set with addAlternativePrize false, so no money is paid per part. It
    /// then pays alternativePrizeMoney once, only when every part result is exactly false, meaning
    /// all parts were already owned. Example: foot owned and helmet new gives helmetAdded true, so
    /// it returns true and pays nothing.
    /// </summary>
    private bool? AddConstSet(int id, int alternativePrizeMoney)
    {
        // An unknown set id returns null before any player data changes.
        if (!skinsManager.IsSetExists(id))
            return null;

        SetSkin setSkin = skinsManager.GetSetSkin(id);

        bool? feetAdded = AddConstUnifromPart(setSkin.footSkin.id, SkinParts.FOOT, false);
        bool? helmetAdded = AddConstUnifromPart(setSkin.helmetSkin.id, SkinParts.HELMET, false);
        bool? tourtsoAdded = AddConstUnifromPart(setSkin.torsoSkin.id, SkinParts.TORSO, false);
        bool? trailAdded = null;

        // The trail is optional in a set; a missing trail counts as already owned, so a trail-less
        // set can still end in the alternative prize.
        if (setSkin.trailSkin != null)
            trailAdded = AddConstUnifromPart(setSkin.trailSkin.id, SkinParts.TRAIL, false);
        else
            trailAdded = false;

        // Each nested check requires an exact false. A null from a part that does not exist breaks
        // the chain, and the method then returns true without paying money.
        if (feetAdded == false && feetAdded != null)
            if (helmetAdded == false && helmetAdded != null)
                if (tourtsoAdded == false && tourtsoAdded != null)
                    if (trailAdded == false && trailAdded != null)
                    {
                        AddAlternativePrize(alternativePrizeMoney);
                        return false;
                    }

        return true;
    }

    /// <summary>
    /// Returns null when the part does not exist for that slot and true after buying and saving an
    /// unowned part. It returns false for an owned part, and in that case pays
    /// alternativePrizeMoney only if addAlternativePrize is set; the money defaults to 0.
    /// </summary>
    private bool? AddConstUnifromPart(int id, SkinParts skinPart, bool addAlternativePrize, int alternativePrizeMoney = 0)
    {
        if (!skinsManager.IsPartExists(id, skinPart))
            return null;

        if(!userPreferences.playerData.purchaseItemsData.IsSkinPartPurchased(id, skinPart))
        {
            // Ownership is recorded first and then saved at once, so the prize survives even if
            // the game closes during the animation.
            userPreferences.playerData.purchaseItemsData.BuyItem(id, skinPart);
            userPreferences.Save();
            return true;
        }
        else
        {
            if (addAlternativePrize)
                AddAlternativePrize(alternativePrizeMoney);

            return false;
        }
    }

    /// <summary>
    /// Card grants add item.value with no range check, save, and report true regardless of the
    /// amount.
    /// </summary>
    private bool? AddCardsGoldHill(ItemInfo item)
    {
        userPreferences.playerData.cardsGoldHill += item.value;

        userPreferences.Save();
        return true;
    }

    private bool? AddCardsSet(ItemInfo item)
    {
        userPreferences.playerData.cardsSet += item.value;

        userPreferences.Save();
        return true;
    }

    private bool? AddCardsHelmet(ItemInfo item)
    {
        userPreferences.playerData.cardsHelmet += item.value;

        userPreferences.Save();
        return true;
    }

    private bool? AddCardsTorso(ItemInfo item)
    {
        userPreferences.playerData.cardsTorso += item.value;

        userPreferences.Save();
        return true;
    }

    private bool? AddCardsTrail(ItemInfo item)
    {
        userPreferences.playerData.cardsTrail += item.value;

        userPreferences.Save();
        return true;
    }

    private bool? AddCardsFoot(ItemInfo item)
    {
        userPreferences.playerData.cardsFoot += item.value;

        userPreferences.Save();
        return true;
    }

    /// <summary>
    /// Diamonds are credited to jumperData.unusedPoints rather than to a separate diamond field.
    /// </summary>
    private bool? AddDiamonds(ItemInfo item)
    {
        userPreferences.playerData.jumperData.unusedPoints += item.value;

        userPreferences.Save();
        return true;
    }

    private bool? AddMoney(ItemInfo item)
    {
        userPreferences.playerData.money += item.value;

        userPreferences.Save();
        return true;
    }

    /// <summary>
    /// Pays duplicate compensation as plain money and saves immediately; callers ignore the
    /// returned value.
    /// </summary>
    private bool? AddAlternativePrize(int money)
    {
        userPreferences.playerData.money += money;

        userPreferences.Save();
        return true;
    }
}
