/*
 * Plays a slot-machine style reveal on one hill miniature. Blurred preview sprites and country
 * names in the device language cycle quickly, then the real hill's background, style sprite and
 * name are shown. SetTargetHill must be called before StartAnimatingLottery, because the reveal at
 * the end reads the sprites and name that it stores. StartAnimatingLottery waits for the given
 * delay, grows the object from scale 0, then runs the 90-frame cycling loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HillMiniatureLottery : MonoBehaviour
{
    [HideInInspector]
    public string targetHillName;
    private List<Sprite> sprites;
    private Sprite targetBackgroundSprite;
    private Sprite targetStyleSprite;
    private string pathToSprites = "QuickGameLobby/BlurredHillMiniatures/";
    private List<string> hillNames;
    private int currentSprite;
    private int currentHillName;
    private Image hillMiniatureImage;
    private Image hillMiniatureStyleImage;
    private Text hillNameTextComponent;

    private void Awake()
    {
        DefineConnections();
        LoadSpritesFromResources();
        // Random starting indices mean that miniatures starting together show different frames and
        // names.
        currentSprite = Random.Range(0, sprites.Count);
        // The decoy names depend only on the device language; any language not listed falls to the
        // last, mixed list.
        if (Application.systemLanguage == SystemLanguage.Polish)
            hillNames = new List<string>() { "POLSKA", "NIEMCY", "FINLANDIA", "JAPONIA", "CZECHY" };
        else if (Application.systemLanguage == SystemLanguage.English)
            hillNames = new List<string>() { "POLAND", "GERMANY", "SUOMI", "JAPAN", "CZECH" };
        else if (Application.systemLanguage == SystemLanguage.German)
            hillNames = new List<string>() { "DEUTSCHLAND", "ÖSTERREICH", "FINNLAND", "JAPAN", "RUSSLAND" };
        else if (Application.systemLanguage == SystemLanguage.Czech)
            hillNames = new List<string>() { "ČESKO", "RAKOUSKO", "NĚMECKO", "ŠVÝCARSKO", "FINSKO" };
        else if (Application.systemLanguage == SystemLanguage.Finnish)
            hillNames = new List<string>() { "NORJA", "SLOVENIA", "SUOMI", "SAKSA", "TŠEKKI" };
        else if (Application.systemLanguage == SystemLanguage.Japanese)
            hillNames = new List<string>() { "日本", "オーストラリア", "フィンランド", "ポーランド", "ドイツ" };
        else if (Application.systemLanguage == SystemLanguage.Norwegian)
            hillNames = new List<string>() { "NORGE", "ØSTERRIKE", "SLOVENIA", "POLEN", "TYSKLAND" };
        else if (Application.systemLanguage == SystemLanguage.Russian)
            hillNames = new List<string>() { "РОССИЯ", "ШВЕЙЦАРИЯ", "ЧЕХИЯ", "СЛОВЕНИЯ", "ФИНЛЯНДИЯ" };
        else if (Application.systemLanguage == SystemLanguage.Slovenian)
            hillNames = new List<string>() { "NORVEŠKA", "SLOVENIJA", "FINSKA", "NEMČIJA", "POLJSKA" };
        else
            hillNames = new List<string>() { "POLSKA", "DEUTSCHLAND", "SUOMI", "ČESKO", "NORVEŠKA" };
        currentHillName = Random.Range(0, hillNames.Count);
    }

    private void LoadSpritesFromResources()
    {
        sprites = new List<Sprite>();
        // Loads 17 blurred previews, indices 0 to 16; Resources.Load returns null for a missing
        // asset, so such an entry is added as null.
        for (int i = 0; i <= 16; i++)
        {
            string spriteName = "sjc_hill_previews" + i.ToString();
            sprites.Add(Resources.Load<Sprite>(pathToSprites + spriteName));
        }
    }

    private void DefineConnections()
    {
        hillMiniatureImage = transform.FindDeepChild("HillMiniature").GetComponent<Image>();
        hillMiniatureStyleImage = transform.FindDeepChild("HillMiniatureStyle").GetComponent<Image>();
        hillNameTextComponent = transform.FindDeepChild("HillName").GetComponent<Text>();
    }

    public void StartAnimatingLottery(float delay)
    {
        StartCoroutine(ScalingUp(delay));
    }

    public void SetTargetHill(Hill targetHill)
    {
        // The display name is the hill name, then " K-", then its construction point; a point of
        // 120 ends the name with K-120.
        targetHillName = targetHill.name + " K-" + targetHill.constructionPoint.ToString();
        targetBackgroundSprite = Resources.Load<Sprite>(targetHill.hillPreviewBackground);
        targetStyleSprite = Resources.Load<Sprite>(targetHill.hillPreviewStyle);
    }

    /// <summary>
    /// Swaps the preview sprite on each of 90 frames and the name on every sixth frame (counter 90,
    /// 84, ..., 6), which gives 15 name changes. It then sets the target hill's sprites and name
    /// and makes the style image fully opaque.
    /// </summary>
    IEnumerator AnimatingLottery()
    {
        int counter = 90;
        Singleton<AudioController>.instance.Play("snd_quick_game_loop");
        while (counter > 0)
        {
            hillMiniatureImage.sprite = GetNextSprite();
            if (counter % 6 == 0)
            {
                hillNameTextComponent.text = GetNextHillName();
            }
            counter -= 1;
            yield return null;
        }
        hillNameTextComponent.text = targetHillName;
        hillMiniatureImage.sprite = targetBackgroundSprite;
        hillMiniatureStyleImage.sprite = targetStyleSprite;
        hillMiniatureStyleImage.color = Color.white;
        Singleton<AudioController>.instance.Play("snd_quick_game_choosen");
    }

    /// <summary>
    /// Each fixed step adds 6 * fixedDeltaTime to the scale. With a fixedDeltaTime of 0.02 that is
    /// 0.12 per step, so nine steps end at 1.08. The lottery starts only after the scale has
    /// reached 1.
    /// </summary>
    IEnumerator ScalingUp(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        float scale = 0;
        while (scale < 1)
        {
            scale += 6 * Time.fixedDeltaTime;
            transform.localScale = Vector3.one * scale;
            yield return new WaitForFixedUpdate();
        }
        StartCoroutine(AnimatingLottery());
    }

    /// <summary>
    /// Wraps to 0 after the last sprite, so the previews repeat in a cycle.
    /// </summary>
    private Sprite GetNextSprite()
    {
        currentSprite += 1;
        if (currentSprite >= sprites.Count)
            currentSprite = 0;
        return sprites[currentSprite];
    }

    private string GetNextHillName()
    {
        currentHillName += 1;
        if (currentHillName >= hillNames.Count)
            currentHillName = 0;
        return hillNames[currentHillName];
    }
}
