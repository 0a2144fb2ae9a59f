/*
 * Swaps this object's Image sprite between its EnabledSprite and DisabledSprite fields when
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPPopularButton : MonoBehaviour {

    public Sprite DisabledSprite;
    public Sprite EnabledSprite;


    public void SetImageToEnabled()
    {
        GetComponent<Image>().sprite = EnabledSprite;
    }

    public void SetImageToDisabled()
    {
        GetComponent<Image>().sprite = DisabledSprite;
    }

}
