/*
 * Serializable item record. New items start with id -1, an empty image and zero price.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemData
{
    public int id;
    public string image;
    public int price;

    public ItemData()
    {
        this.id = -1;
        this.image = string.Empty;
        this.price = 0;
    }
}
