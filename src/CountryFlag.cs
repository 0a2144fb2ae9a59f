/*
 * Asset type pairing a world name with its locked and unlocked flag sprites.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SCJ/Country Flag")]
public class CountryFlag : ScriptableObject
{
    public Sprite unlockedSprite;
    public Sprite lockedSprite;

    public string worldName;
}
