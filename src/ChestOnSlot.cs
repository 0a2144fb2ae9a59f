/*
 * Animates one chest on a loot box slot. The chest drops from 300 units above its resting place
 * and bounces, fades in, and updates the owning LootBoxSlot's shadow, label and arrow as it goes.
 * SetLootBoxSlotController must be called before any animation, because every step writes to that
 * slot. AnimateChestFalling takes the current position as the landing height and starts both
 * coroutines. DropChestImmediately stops them and jumps to the landed, fully visible state. Both
 * mark the inventory entry as fallen and save UserPreferences, so the drop is recorded even when
 * it is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChestOnSlot : MonoBehaviour {
    public LootBoxType lootBoxType;

    Image staticLight;
    Image dynamicLight;
    CanvasGroup canvasGroup;

    float targetPositionY;

    Coroutine chestFallingCoroutine;
    Coroutine chestFadingCoroutine;

    LootBoxSlot slotController;
    LootBoxInInventory lootBoxInInventory;

    bool soundPlayed;

    void Awake()
    {
        DefineConnections();
    }

    void DefineConnections () {
        staticLight = transform.FindDeepChild("StaticLight").GetComponent<Image>();
        dynamicLight = transform.FindDeepChild("DynamicLight").GetComponent<Image>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SetLootBoxSlotController (LootBoxSlot slotController) {
        this.slotController = slotController;
    }

    public void SetLootBoxInInventoryData (LootBoxInInventory lootBoxData) {
        this.lootBoxInInventory = lootBoxData;
    }

    public void AnimateChestFalling () {
        targetPositionY = transform.position.y;
        chestFallingCoroutine = StartCoroutine(ChestFalling());
        chestFadingCoroutine = StartCoroutine(FadingInChest());

        SaveLootBoxFallingInfo();
    }

    public void StartFadeInChest () {
        chestFadingCoroutine = StartCoroutine(FadingInChest());
    }

    public void DropChestImmediately () {
        // If no fall has started, the chest is still at rest and its current height is the landing
        // height; otherwise the fall has moved it, so the height stored when it began is kept.
        if (chestFallingCoroutine == null)
            targetPositionY = transform.position.y;
        else
            StopCoroutine(chestFallingCoroutine);
        if (chestFadingCoroutine != null)
            StopCoroutine(chestFadingCoroutine);

        ChestFallImmediately();
        FadingInChestUpdate(1f);

        SaveLootBoxFallingInfo();
    }

    IEnumerator ChestFalling () {
        float speed = 10f;
        float gravity = 29.43f;

        Vector3 startPosition = transform.position + Vector3.up * 300f;
        transform.position = startPosition;

        while (true)
        {
            // Speed is in units per fixed step and grows by 29.43 × fixedDeltaTime each step; with
            // 0.02 s steps, 10 becomes about 10.59 after one step.
            speed += gravity * Time.fixedDeltaTime;

            transform.position += Vector3.down * speed;

            if (transform.position.y < targetPositionY)
            {
                if(!soundPlayed)
                {
                    AudioController audioController = FindObjectOfType<AudioController>();
                    if (audioController != null)
                    {
                        audioController.Play("chest_dropdown");
                        soundPlayed = true;
                    }
                }
                transform.position = new Vector3(transform.position.x, targetPositionY, transform.position.z);
                // After clamping to the landing height, the speed is reversed and scaled by 0.3 so
                // the chest bounces up; e.g. 40 becomes -12, then later about 3.6. The loop ends
                // once a rebound speed is below 0.5.
                speed = -0.3f * speed;

                if (Mathf.Abs(speed) < 0.5f)
                {
                    transform.position = new Vector3(transform.position.x, targetPositionY, transform.position.z);
                    break;
                }
            }
            // The shadow scale is the fraction of the drop covered: 0 at the start height and 1 at
            // the landing height.
            slotController.SetShadowScale((transform.position.y - startPosition.y) / (targetPositionY - startPosition.y));
            yield return new WaitForFixedUpdate();
        }
    }

    void ChestFallImmediately()
    {
        transform.position = new Vector3(transform.position.x, targetPositionY, transform.position.z);
        slotController.SetShadowScale(1f);
    }

    IEnumerator FadingInChest () {
        float alpha = 0f;
        // Alpha rises by 5 × fixedDeltaTime per step, so the fade takes about 0.2 s whatever the
        // step length; the last value may slightly exceed 1.
        while (alpha < 1f) {
            alpha += 5f * Time.fixedDeltaTime;
            FadingInChestUpdate(alpha);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// The same alpha goes to the chest and to the slot's shadow, label and arrow, so they fade
    /// together.
    /// </summary>
    void FadingInChestUpdate (float value) {
        canvasGroup.alpha = value;
        slotController.SetShadowAlpha(value);
        slotController.SetSlotLabelAlpha(value);
        slotController.SetArrowAlpha(value);
    }

    void SaveLootBoxFallingInfo () {
        if (lootBoxInInventory != null)
        {
            lootBoxInInventory.chestHaveFallenOnLog = true;
            FindObjectOfType<UserPreferences>().Save();
        }
    }

    public void SetChestAlpha (float alpha) {
        canvasGroup.alpha = alpha;
    }

    public void SetDynamicLightAlpha(float alpha)
    {
        Color lightColor = dynamicLight.color;
        lightColor.a = alpha;
        dynamicLight.color = lightColor;
    }
}
