/*
 * Runs a slot-machine strip of lottery items. Awake fills the strip with 12 copies of the normal
 * template and starts a coroutine that moves the strip up every frame. After a random 2 to 4
 * seconds, the speed is multiplied by 0.996 each frame, and once it drops below 5 it is set to 0
 * and scrolling stops. Whenever the strip's bottom offset rises past a threshold, a random
 * template is appended and the strip moves down one item height. The first child is destroyed at
 * the same time, so the child count stays constant. While slowing, the controller predicts where a
 * new item will stop, tints it white when it will rest at the canvas centre, and adjusts the speed
 * to keep the stop away from item edges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameController;
using UnityEngine.UI;

public class LotteryScrollController : MonoBehaviour
{
    private GameObject normalItem;
    private GameObject rareItem;
    private GameObject eliteItem;
    /// <summary>
    /// Indexed by Random.Range(0, 3); the integer overload excludes the upper bound, so the three
    /// templates are equally likely.
    /// </summary>
    private GameObject[] items;

    private RectTransform rectTransform;

    private const float minimalScrollingSpeed = 5f;
    private float initialScrollingSpeed = 500f;
    private float scrollingSpeed;
    private float itemHeight = 120f;
    private const float decelerationValue = 0.996f;
    private bool isDecelerating = false;

    private const int initialItemsInList = 12;
    private const float timeToSlowDownMin = 2f;
    private const float timeToSlowDownMax = 4f;
    /// <summary>
    /// Fractions of one item height; a predicted stop within 0.2 of either edge of the centred item
    /// gets the speed adjusted.
    /// </summary>
    private const float deadZoneMin = 0.2f;
    private const float deadZoneMax = 0.8f;
    private const float chanceToHaveBaitItem = 1f;

    void Awake()
    {
        items = new GameObject[3];
        // GameObject.Find searches the scene by name, so these templates must be active and
        // uniquely named when Awake runs.
        items[0] = normalItem = GameObject.Find("NormalItem");
        items[1] = rareItem = GameObject.Find("RareItem");
        items[2] = eliteItem = GameObject.Find("EliteItem");
        rectTransform = GetComponent<RectTransform>();
        InitializeLottery();
        StartCoroutine(Scrolling());
    }
    
    void InitializeLottery()
    {
        for (int i=0; i<initialItemsInList; i++)
        {
            GameObject item = Instantiate(normalItem, transform);
            item.transform.localScale = Vector3.one;
        }
    }

    IEnumerator Scrolling()
    {
        scrollingSpeed = initialScrollingSpeed;

        float startTime = Time.time;
        float timeToSlowDown = Random.Range(timeToSlowDownMin, timeToSlowDownMax);

        // The loop ends only when the speed is forced to exactly 0 below minimalScrollingSpeed;
        // before the slowdown time it stays at 500.
        while (scrollingSpeed > 0)
        {
            CheckScrollLowerBound();

            if (Time.time - startTime > timeToSlowDown)
            {
                isDecelerating = true;
                scrollingSpeed *= decelerationValue;
                if (scrollingSpeed < minimalScrollingSpeed)
                {
                    scrollingSpeed = 0f;
                }
            }

            // Each frame moves speed times fixedDeltaTime, the same per-frame model
            // IsNewItemGonnaBeInCenter uses for its prediction. For example, if fixedDeltaTime is
            // 0.02, a speed of 500 moves 10 units per frame.
            transform.position += Vector3.up * Time.fixedDeltaTime * scrollingSpeed;
            yield return null;
        }
    }
    
    void CheckScrollLowerBound()
    {
        // With itemHeight 120, a new item is added once offsetMin.y rises above -300.
        if(rectTransform.offsetMin.y > -(itemHeight*2.5f))
        {
            GameObject item = Instantiate(items[Random.Range(0, 3)], transform);
            item.transform.localScale = Vector3.one;

            if (isDecelerating && IsNewItemGonnaBeInCenter())
            {
                item.GetComponent<Image>().color = Color.white;
            }

            // Moving the strip down by one item height offsets the removal of the first child, so
            // the strip keeps scrolling without a visible jump.
            transform.position += Vector3.down * itemHeight;
            Destroy(transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Sums the future per-frame speeds of the 0.996 decay until they fall below the minimum, then
    /// scales by fixedDeltaTime to get the remaining travel. Example: at speed 100 the sum is about
    /// 23,650, which is about 473 units if fixedDeltaTime is 0.02.
    /// </summary>
    bool IsNewItemGonnaBeInCenter()
    {
        float tempSpeed = scrollingSpeed;
        float distanceChange = 0;
        while (tempSpeed > minimalScrollingSpeed)
        {
            tempSpeed *= decelerationValue;
            distanceChange += tempSpeed;
        }
        distanceChange *= Time.fixedDeltaTime;
        float screenCenterY = transform.parent.GetComponent<Canvas>().pixelRect.center.y;

        // Matches when the predicted stop lies within one item height above the canvas pixel
        // centre. The position within that item is passed on as a fraction from 0 to 1.
        if (transform.position.y + distanceChange >= screenCenterY && transform.position.y + distanceChange <= screenCenterY + itemHeight)
        {
            GetItemOutOfDeadZone(((transform.position.y + distanceChange - screenCenterY) % itemHeight) / itemHeight);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// A stop at 0.8 or above gets extra deceleration steps, lowering the speed so the strip stops
    /// sooner. A stop at 0.2 or below multiplies the speed by about 1/0.996, so it travels further.
    /// Example: 0.1 leaves (0.2 - 0.1) * 120 = 12 units to make up.
    /// </summary>
    void GetItemOutOfDeadZone(float value)
    {
        if (value >= deadZoneMax)
        {
            float distanceDifferent = (value - deadZoneMax) * itemHeight;
            while (distanceDifferent > 0)
            {
                scrollingSpeed *= decelerationValue;
                distanceDifferent -= scrollingSpeed * Time.fixedDeltaTime;
            }
        }

        if (value <= deadZoneMin)
        {
            float distanceDifferent = (deadZoneMin - value) * itemHeight;
            while (distanceDifferent > 0)
            {
                scrollingSpeed *= 1.004016f;
                distanceDifferent -= scrollingSpeed * Time.fixedDeltaTime;
            }
            TryToAddBaitItem(true);
        }
    }

    void TryToAddBaitItem(bool baitOnPreviousItem)
    {
        // With chanceToHaveBaitItem at 1, this test passes on every call, because Random.Range(0f,
        // 1f) never exceeds 1.
        if(Random.Range(0f, 1f) <= chanceToHaveBaitItem)
        {
            if (baitOnPreviousItem)
            {

            }
        }
    }
}
