/*
 * Drives one chest slot on screen. It reads the slot's saved box from the loot box manager, spawns
 * the matching chest prefab, and switches the slot's label between four looks: unlock with time,
 * unlock with money, counting down and ready to open. A press opens a chest shop popup, and what
 * that popup does depends on the current state. While counting, the slot is registered with the
 * global timer, and TimeElapsed counts down, rounds the time left up to whole price steps and
 * refreshes the money price on the label and in any open popup. Before it decides a started chest
 * is ready, it asks the server for the time; a network failure shows a connection popup whose
 * callback switches to the career panel and destroys the chests canvas controller.
 */
using Notifications;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The network error callbacks create their connection popups through this required component, so
/// it must be on the same GameObject.
/// </summary>
[RequireComponent(typeof(ConnectionProblemManager))]
public class LootBoxSlot : MonoBehaviour, ITimeElapsed, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

    #region Member Fields
    private Transform chestSpawnPoint;
    private Transform chestShadowOnLog;

    private Image labelImage;
    private CanvasGroup labelCanvasGroup;

    private Text upperText;
    private Text lowerTextFull;
    private Text lowerTextHalf;

    private Image coinIcon;
    private Image arrow;

    private Sprite blueLabelSprite;
    private Sprite pressedBlueLabelSprite;
    private Sprite greenLabelSprite;
    private Sprite pressedGreenLabelSprite;

    /// <summary>
    /// Current label mode. It picks what OnSlotPressed does, and SetSlotAsReadyToOpen checks it so
    /// it does not restart the arrow tween.
    /// </summary>
    [HideInInspector] public State state;
    private ChestOnSlot chestOnSlot;
    private ChestEquipmentController chestEquipmentController;

    /// <summary>
    /// Seconds left until the chest opens. SetSlotAsCountingTime sets it, TimeElapsed lowers it,
    /// and it is clamped to 0 once it drops below zero.
    /// </summary>
    private float timer;
    /// <summary>
    /// Time left rounded up to a whole multiple of updatePriceFrequencyInSeconds and capped at the
    /// box's full open time. It is passed to the price portion and to the buy calls, so the price
    /// changes in steps rather than every second.
    /// </summary>
    private float lastTimer;
    public float updatePriceFrequencyInSeconds = 60; // in seconds
    /// <summary>
    /// Countdown text. It stays null until SetSlotAsCountingTime first points it at upperText;
    /// OpenLootBoxWithMoney uses that null check to choose which popup variant to build.
    /// </summary>
    private Text textWithTimerToChange;

    private bool isPressed;
    /// <summary>
    /// NaN means the arrow's resting height has not been captured yet; ArrowTween captures it on
    /// its first call.
    /// </summary>
    private float arrowStartPosition = float.NaN;
    private float arrowFinalPosition = float.NaN;

    public int slotId;
    private ChestPopupButton chestPopupButton;

    private UserPreferences userPreferences;
    private LootBoxesManager lootBoxesManager;
    private LootBoxInInventory lootBoxInInventory;
    public enum State { Empty, ReadyToOpen, ToOpenWithTime, ToOpenWithMoney, CountingTime }
    #endregion

    #region MonoBehaviour methods
    private void Awake() {
        GlobalTimer globalTimer = Singleton<GlobalTimer>.instance;
        lootBoxesManager = Singleton<LootBoxesManager>.instance;
        userPreferences = FindObjectOfType<UserPreferences>();

        // The child lookups must run first, because SetShadowAlpha reads chestShadowOnLog.
        DefineConnections();
        LoadSpritesFromResources();

        SetShadowAlpha(0);
    }

    private void OnEnable() {
    }
    #endregion

    #region Awake related methods

    #region Joint related methods

    /// <summary>
    /// Each field is found by the child's name, so renaming one of these children in the slot
    /// prefab breaks the lookup.
    /// </summary>
    private void DefineConnections() {
        chestSpawnPoint = this.transform.FindDeepChild("SpawnPoint");
        chestShadowOnLog = this.transform.FindDeepChild("Shadow");

        labelImage = this.transform.FindDeepChild("Label").GetComponent<Image>();
        labelCanvasGroup = this.transform.FindDeepChild("Label").GetComponent<CanvasGroup>();

        upperText = this.transform.FindDeepChild("UpperText").GetComponent<Text>();
        lowerTextFull = this.transform.FindDeepChild("LowerText_Full").GetComponent<Text>();
        lowerTextHalf = this.transform.FindDeepChild("LowerText_Half").GetComponent<Text>();

        coinIcon = this.transform.FindDeepChild("LowerCoinIcon").GetComponent<Image>();
        arrow = this.transform.FindDeepChild("Arrow").GetComponent<Image>();
        chestEquipmentController = FindObjectOfType<ChestEquipmentController>();
    }
    #endregion

    #endregion

    #region State Management
    /// <summary>
    /// A chest is spawned only when a saved box exists and none is shown yet, so repeated calls
    /// never stack chests. A box that has not yet fallen on the log is treated as newly acquired
    /// and gets the falling animation.
    /// </summary>
    public void GetChestOnSlot() {
        LootBoxInInventory lootBox = lootBoxesManager.GetLootBoxInInventoryAtSlotId(slotId);
        // This must be set before AddChestToSlot, which hands the record to the spawned chest.
        lootBoxInInventory = lootBox;
        if (lootBox != null && chestOnSlot == null) {
            AddChestToSlot(lootBox.lootBoxType, !lootBox.chestHaveFallenOnLog);
            DecideOnSlotState(lootBox);
        }
    }

    /// <summary>
    /// Makes the same choice as DecideOnSlotState, but it trusts the stored ready flag and goes
    /// straight to counting without asking the server for the time.
    /// </summary>
    public void UpdateSlotState(LootBoxInInventory chest) {
        if (chest.isClickedOnLootBoxToStartTimer) {
            if (chest.isReadyToOpen) {
                SetSlotAsReadyToOpen();
            } else {
                SetSlotAsCountingTime();
            }
        } else if (lootBoxesManager.CanClickOnLootBoxToStartTimerToOpenLootBox()) {
            SetSlotAsOpenWithTime();
        } else {
            SetSlotAsOpenWithMoney();
        }
    }

    /// <summary>
    /// For a chest whose timer started but is not flagged ready, the server time is fetched before
    /// choosing between ready and counting.
    /// </summary>
    public void DecideOnSlotState(LootBoxInInventory chest) {
        if (chest.isClickedOnLootBoxToStartTimer) {
            if (chest.isReadyToOpen) {
                SetSlotAsReadyToOpen();
            } else {
                CheckIfChestIsReadyToOpen(chest);
            }
        } else if (lootBoxesManager.CanClickOnLootBoxToStartTimerToOpenLootBox()) {
            SetSlotAsOpenWithTime();
        } else {
            SetSlotAsOpenWithMoney();
        }
    }

    
    /// <summary>
    /// After the time reply, the state is decided again and every slot is refreshed without another
    /// network request.
    /// </summary>
    private void CheckIfChestIsReadyToOpen(LootBoxInInventory chest) {
        lootBoxesManager.SendRequestTime(delegate (int slotIndex) {
            if (lootBoxesManager.CanOpenLootBoxToGetPrize(slotId)) {
                SetSlotAsReadyToOpen();
            } else {
                SetSlotAsCountingTime();
            }
            chestEquipmentController.UpdateSlotsWithoutNetworkServer();
        }, delegate (int slotIndex, HttpResponseResult responseResult) {
            GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(responseResult, () => { OnNetworkError(); });
        }, -1);
    }

    /// <summary>
    /// Builds the Resources path from the box type; only COMMON, EPIC and LEGENDARY are mapped to a
    /// prefab name.
    /// </summary>
    public void AddChestToSlot(LootBoxType chestType, bool isChestNewlyAcquired) {
        string toLoad = "LootBoxes/ChestsOnSlots/";
        switch (chestType) {
            case LootBoxType.COMMON: toLoad += "CommonChest"; break;
            case LootBoxType.EPIC: toLoad += "EpicChest"; break;
            case LootBoxType.LEGENDARY: toLoad += "LegendaryChest"; break;
        }

        // The chest is parented under the spawn point, so it takes that point's position.
        GameObject chestGameObject = Instantiate(Resources.Load(toLoad), chestSpawnPoint) as GameObject;
        this.chestOnSlot = chestGameObject.GetComponent<ChestOnSlot>();
        chestOnSlot.SetLootBoxSlotController(this);
        chestOnSlot.SetLootBoxInInventoryData(lootBoxInInventory);
        // A newly acquired chest starts invisible, with the label hidden, and is queued for the
        // falling animation; a chest already on the log only fades in.
        if (isChestNewlyAcquired) {
            chestEquipmentController.AddFallingAnimationToList(chestOnSlot);
            chestOnSlot.SetChestAlpha(0);
            SetSlotLabelAlpha(0);
        } else {
            chestOnSlot.StartFadeInChest();
        }
    }

    /// <summary>
    /// A counting slot opens the same paid popup as the money state, so the player can still buy it
    /// out. Empty has no case, so pressing an empty slot does nothing.
    /// </summary>
    public void OnSlotPressed() {
        switch (state) {
            case State.ReadyToOpen:
                OpenReadyLootBox();
                break;
            case State.ToOpenWithTime:
                OpenLootBoxWithTime();
                break;
            case State.ToOpenWithMoney:
                OpenLootBoxWithMoney();
                break;
            case State.CountingTime:
                OpenLootBoxWithMoney();
                break;
        }
    }

    /// <summary>
    /// Starts the unlock timer on the server. On success, the label switches to the countdown, all
    /// slots refresh and a local notification is scheduled for this slot.
    /// </summary>
    public void OnUnlockButtonClick() {
        lootBoxesManager.ClickOnLootBoxToStartTimerToOpenLootBox(this.slotId, delegate (int slotId) {
            ResetLabel();
            SetSlotAsCountingTime();
            chestEquipmentController.UpdateSlots();
            // The notification delay is the full open time for the type, rounded to whole seconds;
            // for example 3600.4 becomes 3600.
            int seconds = Mathf.RoundToInt((float)lootBoxesManager.GetTimeToOpenBoxOfType(chestOnSlot.lootBoxType));
            FindObjectOfType<LocalPushNotificationsController>().SetChestReadyToOpenNotification(seconds, this.slotId);
        }, delegate (int slotId, HttpResponseResult responseResult) {
            GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(responseResult, () => { OnNetworkError(); });
        });
    }

    /// <summary>
    /// The popup offers only this chest, and its button buys it with the slot's type, the last
    /// rounded timer and the slot id.
    /// </summary>
    private void OpenReadyLootBox() {
        string toLoad = "LootBoxes/PopUps/UI_ChestShop_Popup";
        GameObject popUpObject = Instantiate(Resources.Load(toLoad)) as GameObject;
        popUpObject.GetComponent<ChestShopPopupController>().InitializePopUp(new List<LootBoxType>() { chestOnSlot.lootBoxType },
            delegate {
                popUpObject.GetComponent<ChestShopPopupController>().OnBuyButtonClick(chestOnSlot.lootBoxType, lastTimer, slotId);
            });
    }

    /// <summary>
    /// The popup shows the full unlock time taken from lowerTextFull, and its button starts the
    /// timer through OnUnlockButtonClick.
    /// </summary>
    private void OpenLootBoxWithTime() {
        string toLoad = "LootBoxes/PopUps/UI_ChestShop_Popup";
        GameObject popUpObject = Instantiate(Resources.Load(toLoad)) as GameObject;
        popUpObject.GetComponent<ChestShopPopupController>().
            InitializePopUp(new List<LootBoxType>() { chestOnSlot.lootBoxType }, OnUnlockButtonClick, lowerTextFull.text);
    }

    /// <summary>
    /// Either buy action also removes this slot's pending ready-to-open notification.
    /// </summary>
    private void OpenLootBoxWithMoney() {
        string toLoad = "LootBoxes/PopUps/UI_ChestShop_Popup";
        GameObject popUpObject = Instantiate(Resources.Load(toLoad)) as GameObject;

        // Once a countdown text exists, the popup also gets the time text and the buy passes
        // lastTimer. Otherwise the buy overload without a timer is used.
        if (textWithTimerToChange != null) {
            // Only this variant is kept, so TimeElapsed can keep updating its price and time.
            chestPopupButton = popUpObject.GetComponent<ChestShopPopupController>().
                InitializePopUp(new List<LootBoxType>() { chestOnSlot.lootBoxType },
                delegate {
                    popUpObject.GetComponent<ChestShopPopupController>().OnBuyButtonClick(chestOnSlot.lootBoxType, this.lastTimer, slotId);
                    FindObjectOfType<LocalPushNotificationsController>().RemoveChestReadyToOpenNotification(slotId);
                }, lootBoxesManager.GetMoneyOpenPriceBoxOfType(chestOnSlot.lootBoxType), textWithTimerToChange.text);
        } else {
            popUpObject.GetComponent<ChestShopPopupController>().
                InitializePopUp(new List<LootBoxType>() { chestOnSlot.lootBoxType },
                delegate {
                    popUpObject.GetComponent<ChestShopPopupController>().OnBuyButtonClick(chestOnSlot.lootBoxType, slotId);
                    FindObjectOfType<LocalPushNotificationsController>().RemoveChestReadyToOpenNotification(slotId);
                }, lootBoxesManager.GetMoneyOpenPriceBoxOfType(chestOnSlot.lootBoxType));
        }

    }

    /// <summary>
    /// Called by the global timer with the seconds elapsed. For example, with a 60-second step,
    /// going from 125 to 124 seconds gives lastTimer = ceil(124 / 60) * 60 = 180.
    /// </summary>
    public void TimeElapsed(double seconds) {
        timer -= (float)seconds;
        lastTimer = Mathf.Ceil(timer / updatePriceFrequencyInSeconds) * updatePriceFrequencyInSeconds;
        float timeToOpenCrate = (float)lootBoxesManager.GetTimeToOpenBoxOfType(chestOnSlot.lootBoxType);
        // The rounding can go past the box's full open time, so it is capped there.
        if (lastTimer > timeToOpenCrate) {
            lastTimer = timeToOpenCrate;
        }

        // At zero, the slot stops ticking and clamps to 0, then asks the server whether the box
        // can really be opened. If it cannot, counting restarts from the manager's numbers, which
        // registers the timer again.
        if (timer < 0) {
            Singleton<GlobalTimer>.instance.UnregisterTimer(this);
            timer = 0;

            lootBoxesManager.SendRequestTime(delegate (int slotIndex) {
                if (lootBoxesManager.CanOpenLootBoxToGetPrize(slotId)) {
                    // An open popup's button is switched so that it opens the chest instead of
                    // buying time.
                    if (chestPopupButton != null) {
                        chestPopupButton.OnSwitchButtonToOpen(
                            delegate {
                                chestPopupButton.chestShopPopupController.GetComponent<ChestShopPopupController>()
                                .OnBuyButtonClick(chestOnSlot.lootBoxType, this.timer, slotId);
                            });
                    }
                    SetSlotAsReadyToOpen();
                    chestEquipmentController.UpdateSlots();
                    SetArrowAlpha(1);
                } else {
                    SetSlotAsCountingTime();
                }
            }, delegate (int slotIndex, HttpResponseResult responseResult) {
                GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(responseResult, () => { OnNetworkError(); });
            }, -1);
        }

        if (textWithTimerToChange != null) {
            textWithTimerToChange.text = StringFormater.FormatSeconds((int)timer);
        }
        // The price is parsed back from lowerTextHalf, so that label must hold a plain integer. It
        // is rewritten below, so the popup gets the price from before this tick's change.
        if (chestPopupButton != null) {
            chestPopupButton.SetButtonValues(Int32.Parse(lowerTextHalf.text), textWithTimerToChange.text);
        }

        if (lowerTextHalf != null) {
            // The label is rewritten when the timer is, to three decimals, a whole multiple of the
            // step, or when the label differs from the price portion for lastTimer. For example, a
            // timer of 120 with a 60-second step gives 2.000 against 2, so the label refreshes.
            if (Mathf.Approximately(Mathf.Round(timer / updatePriceFrequencyInSeconds * 1000f) / 1000f, Mathf.RoundToInt(timer / updatePriceFrequencyInSeconds))
                || lowerTextHalf.text != Mathf.CeilToInt((float)lootBoxesManager.GetMoneyOpenPriceBoxOfTypePortion(chestOnSlot.lootBoxType, this.lastTimer)).ToString()
                || timer < 0) {
                lowerTextHalf.text = Mathf.CeilToInt((float)lootBoxesManager.GetMoneyOpenPriceBoxOfTypePortion(chestOnSlot.lootBoxType, this.lastTimer)).ToString();
            }
        }
    }
    #endregion

    #region Button Management Methods
    /// <summary>
    /// Green label with the full unlock duration and no coin icon.
    /// </summary>
    private void SetSlotAsOpenWithTime() {
        ResetLabel();
        state = State.ToOpenWithTime;
        labelImage.gameObject.SetActive(true);
        labelImage.sprite = greenLabelSprite;

        upperText.gameObject.SetActive(true);
        upperText.text = Singleton<LanguageController>.instance.GetLocalizedString("ChestsEquipment_Label_UnlockChest");

        lowerTextFull.gameObject.SetActive(true);
        lowerTextFull.text = StringFormater.FormatSeconds((int)lootBoxesManager.GetTimeToOpenBoxOfType(chestOnSlot.lootBoxType));
    }

    /// <summary>
    /// Green label with the full money price and a coin icon; this is chosen when the manager says
    /// no timer can be started now.
    /// </summary>
    private void SetSlotAsOpenWithMoney() {
        ResetLabel();
        state = State.ToOpenWithMoney;
        labelImage.gameObject.SetActive(true);
        labelImage.sprite = greenLabelSprite;

        upperText.gameObject.SetActive(true);
        upperText.text = Singleton<LanguageController>.instance.GetLocalizedString("ChestsEquipment_Label_UnlockChest");

        lowerTextHalf.gameObject.SetActive(true);
        lowerTextHalf.text = lootBoxesManager.GetMoneyOpenPriceBoxOfType(chestOnSlot.lootBoxType).ToString();

        coinIcon.gameObject.SetActive(true);
    }

    private void SetSlotAsCountingTime() {
        // Time left is the full open time minus the seconds already counted for this slot; for
        // example, 3600 − 600 = 3000.
        timer = (float)lootBoxesManager.GetTimeToOpenBoxOfType(chestOnSlot.lootBoxType);
        timer -= (float)lootBoxesManager.GetSecondsOnLootBox(slotId).Value;
        // Registering makes TimeElapsed tick; it is unregistered at zero and in OnDestroy.
        Singleton<GlobalTimer>.instance.RegisterTimer(this);

        textWithTimerToChange = upperText;
        state = State.CountingTime;
        labelImage.gameObject.SetActive(true);
        labelImage.sprite = blueLabelSprite;

        upperText.gameObject.SetActive(true);
        upperText.text = StringFormater.FormatSeconds((int)timer);

        lowerTextHalf.gameObject.SetActive(true);
        // This starts at the full price; TimeElapsed then replaces it with the portion for the
        // time left.
        lowerTextHalf.text = lootBoxesManager.GetMoneyOpenPriceBoxOfType(chestOnSlot.lootBoxType).ToString();

        coinIcon.gameObject.SetActive(true);
    }

    private void SetSlotAsReadyToOpen() {
        // The guard stops repeated calls from stacking more looping arrow tweens.
        if (state != State.ReadyToOpen) {
            ResetLabel();
            state = State.ReadyToOpen;
            arrow.gameObject.SetActive(true);
            // The arrow starts transparent; the TimeElapsed path sets it opaque once the server
            // confirms the chest can open.
            SetArrowAlpha(0);
            // The tween ping-pongs from 0 to 1 without end and calls ArrowTween by name with each
            // value.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "ArrowTween", "easetype", iTween.EaseType.easeInOutQuad, "looptype", iTween.LoopType.pingPong));
        }
    }

    /// <summary>
    /// Hides every label part except the arrow; each SetSlotAs method then turns on only the parts
    /// it needs.
    /// </summary>
    private void ResetLabel() {
        labelImage.gameObject.SetActive(false);

        upperText.gameObject.SetActive(false);

        lowerTextFull.gameObject.SetActive(false);
        lowerTextHalf.gameObject.SetActive(false);

        coinIcon.gameObject.SetActive(false);
    }
    #endregion

    #region Other methods

    /// <summary>
    /// ChangeLabelOnClick compares the label's sprite against these loaded references to swap
    /// between the normal and pressed looks.
    /// </summary>
    private void LoadSpritesFromResources() {
        blueLabelSprite = Resources.Load<Sprite>("btn_locked_buy");
        pressedBlueLabelSprite = Resources.Load<Sprite>("btn_locked_buy_active");
        greenLabelSprite = Resources.Load<Sprite>("btn_unlocked");
        pressedGreenLabelSprite = Resources.Load<Sprite>("btn_unlocked_active");
    }

    public void SetShadowAlpha(float alpha) {
        Color newColor = chestShadowOnLog.GetComponent<Image>().color;
        newColor.a = alpha;
        chestShadowOnLog.GetComponent<Image>().color = newColor;
    }

    public void SetShadowScale(float scale) {
        chestShadowOnLog.localScale = Vector3.one * scale;
    }

    public void SetSlotLabelAlpha(float alpha) {
        labelCanvasGroup.alpha = alpha;
    }

    public void SetArrowAlpha(float alpha) {
        Color newColor = arrow.color;
        newColor.a = alpha;
        arrow.color = newColor;
    }

    public void OnPointerDown(PointerEventData eventData) {
        isPressed = true;
        ChangeLabelOnClick(true);
    }

    /// <summary>
    /// A press counts only if the pointer is released without leaving the slot first.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        if (isPressed) {
            isPressed = false;
            OnSlotPressed();
            ChangeLabelOnClick(false);
        }
    }

    /// <summary>
    /// Clears the press, so a release after leaving does nothing.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        isPressed = false;
        ChangeLabelOnClick(false);
    }

    /// <summary>
    /// The resting height is captured on the first call. The value moves the arrow down by up to 30
    /// units; for example, 0.5 from y 400 gives 385. The chest's dynamic light alpha follows the
    /// same value.
    /// </summary>
    private void ArrowTween(float value) {
        if (float.IsNaN(arrowStartPosition)) {
            arrowStartPosition = arrow.transform.position.y;
            arrowFinalPosition = arrowStartPosition - 30;
        }
        float yPosition = arrowStartPosition + (arrowFinalPosition - arrowStartPosition) * value;

        arrow.transform.position = new Vector3(arrow.transform.position.x, yPosition, arrow.transform.position.z);
        chestOnSlot.SetDynamicLightAlpha(value);
    }

    /// <summary>
    /// Sprites other than the two normal and two pressed label sprites are left unchanged.
    /// </summary>
    private void ChangeLabelOnClick(bool active) {
        if (active) {
            if (labelImage.sprite == blueLabelSprite) {
                labelImage.sprite = pressedBlueLabelSprite;
            } else if (labelImage.sprite == greenLabelSprite) {
                labelImage.sprite = pressedGreenLabelSprite;
            }
        } else {
            if (labelImage.sprite == pressedBlueLabelSprite) {
                labelImage.sprite = blueLabelSprite;
            } else if (labelImage.sprite == pressedGreenLabelSprite) {
                labelImage.sprite = greenLabelSprite;
            }
        }
    }

    public void OnDestroy() {
        // Unregistering is skipped when no global timer instance exists.
        if (Singleton<GlobalTimer>.instance != null) {
            Singleton<GlobalTimer>.instance.UnregisterTimer(this);
        }
    }

    /// <summary>
    /// After a connection problem, switches to the career panel and destroys the chests canvas
    /// controller.
    /// </summary>
    private void OnNetworkError() {
        FindObjectOfType<MainMenuOverlayController>().OnCareerPanelClick();
        FindObjectOfType<ChestsCanvasController>().DestroyChestCanvasController();
    }
    #endregion
}
