/*
 * Builds the vertical strip of hill miniatures on the summary screen and then sizes and scrolls
 * it. Init clears the Content container, stops any pending coroutines and instantiates one prefab
 * per entry. Each row turns on one of three sub-panels by its index relative to currentHillInList:
 * completed before it, current at it, next after it. Two coroutines then wait for layout: one sets
 * the bar's height to at most four rows, the other scrolls so the current row is visible. Their
 * handles are kept so that a repeated Init cancels stale ones before starting new ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data for one row. ribbonText and ribbonType are read only for completed hills, and date only for
/// upcoming ones.
/// </summary>
public class GeneralClassificationMiniature
{
    public int hillId;
    public string ribbonText;
    public GeneralClassificationMinatureRibbon ribbonType;
    public string date;
}

public class SummaryScreenGeneralClassificationBar : MonoBehaviour
{
    private GameObject prefabMiniature;
    private Transform content;
    private HillsManager hillsManager;

    private Coroutine delayedSetScrollPositionCoroutine;
    private Coroutine setBackgroundSizeCoroutine;

    public void Awake()
    {
        // Init relies on these three references, so Awake must have run before Init is called.
        prefabMiniature = Resources.Load<GameObject>("UI/GeneralClassificationHillMiniature");
        content = transform.FindDeepChild("Content");
        hillsManager = new HillsManager();
    }

    public void Init(List<GeneralClassificationMiniature> miniatures, Sprite head, int currentHillInList)
    {
        // An empty list returns before clearing, so the rows and coroutines from an earlier call
        // stay as they were.
        if (miniatures.Count == 0) return;

        ClearContent();

        if (delayedSetScrollPositionCoroutine != null)
        {
            StopCoroutine(delayedSetScrollPositionCoroutine);
            delayedSetScrollPositionCoroutine = null;
        }

        if (setBackgroundSizeCoroutine != null)
        {
            StopCoroutine(setBackgroundSizeCoroutine);
            setBackgroundSizeCoroutine = null;
        }

        // With currentHillInList = 2 and five entries, rows 0–1 are completed, row 2 is current
        // and rows 3–4 are next. An index of -1 marks every row as next, and an index at or past
        // Count marks every row as completed.
        for (int i = 0; i < miniatures.Count; i++)
        {
            var instance = Instantiate(prefabMiniature, content);
            if (i == currentHillInList)
                InitCurrentHill(instance, miniatures[i], head);
            else if (i < currentHillInList)
                InitCompletedHill(instance, miniatures[i]);
            else
                InitNextHill(instance, miniatures[i]);
        }

        delayedSetScrollPositionCoroutine = StartCoroutine(DelayedSetScrollPosition(currentHillInList, miniatures.Count));
        setBackgroundSizeCoroutine = StartCoroutine(SetBackgroundSize(miniatures.Count));
    }

    private IEnumerator SetBackgroundSize(int count)
    {
        // The height is read only after the frame ends, so the newly instantiated rows have been
        // laid out.
        yield return new WaitForEndOfFrame();

        // The panel grows with the list but never shows more than four rows. For example, seven
        // entries with a row height of 120 give 4 × 120 = 480. With no children the height is 0.
        int howMany = Mathf.Min(count, 4);

        float height = 0;
        if (content.childCount > 0)
        {
            RectTransform rcChild = content.GetChild(0).GetComponent<RectTransform>();
            height = rcChild.sizeDelta.y;
        }

        RectTransform rectTransformMain = GetComponent<RectTransform>();
        rectTransformMain.sizeDelta = new Vector2(rectTransformMain.sizeDelta.x, height * howMany);

        setBackgroundSizeCoroutine = null;
    }

    private IEnumerator DelayedSetScrollPosition(int current, int allCount)
    {
        // Two frame ends pass before scrolling, so the new content and row positions have settled.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        SetScrollPosition(current, allCount);
        delayedSetScrollPositionCoroutine = null;
    }

    private void SetScrollPosition(int current, int allCount)
    {
        RectTransform rectTransformWindow = content.GetComponent<RectTransform>();
        if (rectTransformWindow == null) return;

        //clear it 
        rectTransformWindow.anchoredPosition = new Vector2(rectTransformWindow.anchoredPosition.x, 0);

        int miniaturesOnScreen = 4;

        Debug.Log("SetScrollPosition " + current + " " + allCount);


        // Only scrolls when the current hill is the fourth row or later (index 3 or more with four
        // rows on screen).
        if (current >= miniaturesOnScreen - 1)
        {
            if (current < 0 || current >= allCount) return;

            RectTransform rectTransformCell = rectTransformWindow.transform.GetChild(current).GetComponent<RectTransform>();
            if (rectTransformCell == null) return;

            // Scrolls so the current cell's bottom edge meets the window top, then clamps it
            // between 0 and the content height minus the panel height.
            float yPosition = -rectTransformCell.anchoredPosition.y - rectTransformCell.rect.height;
            // Example: a cell at y = -500 with height 100 gives 400. Content 800 high in a
            // 400-high panel gives yMax = 400, so the clamp keeps 400.
            float yMax = rectTransformWindow.rect.height - transform.GetComponent<RectTransform>().rect.height;
            yPosition = Mathf.Max(0, yPosition);
            yPosition = Mathf.Min(yMax, yPosition);

            rectTransformWindow.anchoredPosition = new Vector2(rectTransformWindow.anchoredPosition.x, yPosition);

            Debug.Log("SCROLL");
        }

    }

    private void ClearContent()
    {
        // Unity's Destroy is deferred to the end of the frame, so the old children are still under
        // Content while the new rows are instantiated.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    private void InitCompletedHill(GameObject instance, GeneralClassificationMiniature info)
    {
        var hill = instance.transform.FindDeepChild("Hill_Completed");
        hill.gameObject.SetActive(true);

        Hill hillData = hillsManager.GetHill(info.hillId);

        // Each sprite is replaced only when the resource loads; otherwise the prefab's own image
        // stays. The label reads the hill name, " K ", then constructionPoint.
        var spBackground = Resources.Load<Sprite>(hillData.hillPreviewBackground);
        if (spBackground != null)
            hill.FindDeepChild("BG_Image").GetComponent<Image>().sprite = spBackground;

        var spHill = Resources.Load<Sprite>(hillData.hillPreviewStyle);
        if (spHill != null)
            hill.FindDeepChild("Hill_Image").GetComponent<Image>().sprite = spHill;

        hill.FindDeepChild("Hill_Text").GetComponent<Text>().text = hillData.name + " K " + hillData.constructionPoint.ToString();
        hill.FindDeepChild("Place_Text").GetComponent<Text>().text = info.ribbonText;

        var ribbons = hill.FindDeepChild("Ribbons");
        // Exactly one ribbon is switched on. A value outside these four cases leaves every ribbon
        // hidden.
        switch (info.ribbonType)
        {
            case GeneralClassificationMinatureRibbon.FIRST_PLACE:
                ribbons.FindDeepChild("1st_place").gameObject.SetActive(true);
                break;
            case GeneralClassificationMinatureRibbon.SECOND_PLACE:
                ribbons.FindDeepChild("2nd_place").gameObject.SetActive(true);
                break;
            case GeneralClassificationMinatureRibbon.THIRD_PLACE:
                ribbons.FindDeepChild("3rd_place").gameObject.SetActive(true);
                break;
            case GeneralClassificationMinatureRibbon.OTHER_PLACE:
                ribbons.FindDeepChild("other_place").gameObject.SetActive(true);
                break;
        }
    }

    private void InitCurrentHill(GameObject instance, GeneralClassificationMiniature info, Sprite head)
    {
        var hill = instance.transform.FindDeepChild("Hill_Current");
        hill.gameObject.SetActive(true);

        Hill hillData = hillsManager.GetHill(info.hillId);

        var spBackground = Resources.Load<Sprite>(hillData.hillPreviewBackground);
        if (spBackground != null)
            hill.FindDeepChild("BG_Image").GetComponent<Image>().sprite = spBackground;

        var spHill = Resources.Load<Sprite>(hillData.hillPreviewStyle);
        if (spHill != null)
            hill.FindDeepChild("Hill_Image").GetComponent<Image>().sprite = spHill;

        hill.FindDeepChild("Hill_Text").GetComponent<Text>().text = hillData.name + " K " + hillData.constructionPoint.ToString();

        Image headImage = hill.transform.FindDeepChild("Head").GetComponent<Image>();

        // A null head hides the Head image instead of showing an empty sprite.
        if (head == null)
            headImage.gameObject.SetActive(false);
        else
            headImage.sprite = head;
    }

    private void InitNextHill(GameObject instance, GeneralClassificationMiniature info)
    {
        var hill = instance.transform.FindDeepChild("Hill_Next");
        hill.gameObject.SetActive(true);

        Hill hillData = hillsManager.GetHill(info.hillId);

        var spBackground = Resources.Load<Sprite>(hillData.hillPreviewBackground);
        if (spBackground != null)
            hill.FindDeepChild("BG_Image").GetComponent<Image>().sprite = spBackground;

        var spHill = Resources.Load<Sprite>(hillData.hillPreviewStyle);
        if (spHill != null)
            hill.FindDeepChild("Hill_Image").GetComponent<Image>().sprite = spHill;

        hill.FindDeepChild("Hill_Text").GetComponent<Text>().text = hillData.name + " K " + hillData.constructionPoint.ToString();

        // A null or empty date hides the whole Date_Image. Otherwise only the text is set.
        if (string.IsNullOrEmpty(info.date))
            hill.FindDeepChild("Date_Image").gameObject.SetActive(false);
        else
            hill.FindDeepChild("Date_Text").GetComponent<Text>().text = info.date;
    }
}
