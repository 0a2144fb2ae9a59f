/*
 * Holds a torso skin's shop image path and price as readonly fields, passing the id and elite flag
 * to BaseSkinObject.
 */
using UnityEngine;

public class TorsoSkin : BaseSkinObject
{
    // Поля для магазина.
    public readonly string shopImage;
    public readonly int shopPrice;

    public TorsoSkin(int id, string shopImage, int shopPrice, bool isElite) : base(id, isElite) 
    {
        this.shopImage = shopImage;
        this.shopPrice = shopPrice;
    }
}
