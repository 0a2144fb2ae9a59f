/*
 * Places a trophy prefab loaded from Resources under this object and can switch its child Images
 * to a grayscale material.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Klasa wyświetlająca miniaturki trofeów turnieju oraz zmieniająca je na wersję szarą
/// </summary>
public class TrophyImageController : MonoBehaviour
{
    public Material grayScaleMaterial;

    public void SetTrophyImage(string trophyName)
    {
        Transform thisTransform = transform;
        Object trophyObject = Resources.Load("Trophies/" + trophyName);
        // An unknown name loads nothing and adds nothing; a found prefab sits at the parent origin
        // at 0.8 scale.
        if (trophyObject != null)
        {
            GameObject trophy = Instantiate(trophyObject, thisTransform) as GameObject;
            trophy.transform.localScale = Vector3.one * 0.8f;
            trophy.transform.localPosition = Vector3.zero;
        }
    }

    public void ChangeTrophyImageToGrayScale()
    {
        // Includes this object's own Image and only active children.
        Image[] trophyImages = GetComponentsInChildren<Image>();
        foreach (Image image in trophyImages)
        {
            image.material = grayScaleMaterial;
        }
    }
}
