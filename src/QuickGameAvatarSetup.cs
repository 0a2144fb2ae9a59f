/*
 * Fills one lobby player banner with a name and a helmet sprite, and gives the local player a
 * highlighted name bar. On its first setup the banner scales in. Awake sets the scale to zero, so
 * the banner stays hidden until InitializeAvatar runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuickGameAvatarSetup : MonoBehaviour
{
    public Sprite localPlayerNameBarSprite;
    private UserPreferences userPreferences;
    private Image nameBarImage;
    private Text playerName;
    private Image playerHeadImage;
    private bool playedScaleUpAnimation;

    private void Awake()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
        nameBarImage = transform.FindDeepChild("NameBar").GetComponent<Image>();
        playerName = transform.FindDeepChild("Name").GetComponent<Text>();
        playerHeadImage = transform.FindDeepChild("PlayerHead").GetComponent<Image>();
        transform.localScale = Vector3.zero;
    }
    public void InitializeAvatar(string name, int gender, int helmetId)
    {
        if (userPreferences == null)
        {
            userPreferences = FindObjectOfType<UserPreferences>();
        }

        string playerNickname = userPreferences.playerData.playerName;

        // Matching is by name, so any player whose name equals the local nickname gets the local
        // name bar.
        if (playerNickname == name)
        {
            nameBarImage.sprite = localPlayerNameBarSprite;
        }
        playerName.text = FitTextOnNameBar(name);
        string resourcesPath = string.Empty;
        // Gender 0 selects the male helmet sprite; any other value selects the female one.
        if (gender == 0)
        {
            resourcesPath = "SkinsMenu/shop_helmet_" + helmetId.ToString() + "_male";
        }
        else
        {
            resourcesPath = "SkinsMenu/shop_helmet_" + helmetId.ToString() + "_female";
        }
        playerHeadImage.sprite = Resources.Load<Sprite>(resourcesPath);
        if (!playedScaleUpAnimation)
        {
            playedScaleUpAnimation = true;
            StartCoroutine(ScalingUp());
        }
    }
    /// <summary>
    /// The scale grows by 6 * fixedDeltaTime once per frame, so the speed depends on the number of
    /// frames rather than on elapsed time.
    /// </summary>
    IEnumerator ScalingUp()
    {
        float scale = 0;
        while (scale < 1)
        {
            scale += 6 * Time.fixedDeltaTime;
            transform.localScale = Vector3.one * scale;
            yield return new WaitForEndOfFrame();
        }
    }

    private string FitTextOnNameBar(string name)
    {
        // A name of 15 or more characters keeps its first 13 and gets three dots added, making 16
        // characters; a 14-character name stays unchanged.
        if (name.Length >= 15)
        {
            name = name.Substring(0, 13) + "...";
        }
        return name;
    }
}
