/*
 * Holds one shop entry's id, texture, two prices, name and texts.
 */
using UnityEngine;

public struct VIPShopData
{
    public string Id;

    public Texture2D Image;

    public float Price;

    public float ZZPrice;

    public string ZZText;

    public string Name;

    public string Sum;
}
