/*
 * Runs the player's loot box inventory: it loads box definitions at start, places boxes into
 * numbered slots kept in the player's saved data, rolls and grants prizes, and charges money for
 * buying or speeding up boxes. Opening timers use server time only. A click sends a server-time
 * request, and OnMessageReceived stamps the box's start time and last known time; their difference
 * is the elapsed time compared against the box's time to open. Only one request is in flight at
 * once, guarded by sendWebRequest, and its slot and callbacks are held until the reply. Changes to
 * player data are followed by userPreferences.Save().
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class LootBoxesManager : Singleton<LootBoxesManager>, INetworkReciver {

    private UserPreferences userPreferences;
    private SkinsManager skinsManager;
    private LootBoxPrizeManager lootBoxPrizeManager;

    /// <summary>
    /// Slot 0 exists only for lord players and is added by CheckIfLordAndAddSlot. Every other
    /// player has slots 1 to 4.
    /// </summary>
    private const int lordSlotId = 0;
    private List<int> slotsId = new List<int> { 1, 2, 3, 4 };
    private List<LootBoxInfo> lootBoxesInfo = new List<LootBoxInfo>();
    // For server request
    private bool sendWebRequest = false;
    public List<LootBoxOpenStatus> lootBoxToOpen = null;
    /// <summary>
    /// Slot of the request in flight, or -1 when there is none. SendRequestTime sets it together
    /// with sendWebRequest and the two callbacks, and OnMessageReceived clears it.
    /// </summary>
    private int clickedSlotId = -1;
    
    private UnityAction<int, HttpResponseResult> onClickServerError = null;
    private UnityAction<int> onClickServerSucess = null;

    /// <summary>
    /// The order matters: userPreferences must be found before CheckIfLordAndAddSlot reads its
    /// player data, and skinsManager must be set before the loader checks skin ids.
    /// </summary>
    void Start() {
        userPreferences = FindObjectOfType<UserPreferences>();
        skinsManager = SkinsManager.instance;
        CheckIfLordAndAddSlot();
        LootBoxesLoader lootBoxesLoader = new LootBoxesLoader(skinsManager);
        lootBoxesInfo = lootBoxesLoader.LoadInfoAboutBoxes();
        lootBoxPrizeManager = new LootBoxPrizeManager(userPreferences, skinsManager);
        lootBoxToOpen = new List<LootBoxOpenStatus>();
    }
    // do it every launch cause isLord could has change value
    public void CheckIfLordAndAddSlot() {
        if(userPreferences.playerData.lord == true) {
            bool isExists = false;
            for(int i = 0; i < slotsId.Count; i++) {
                if(slotsId[i] == lordSlotId) {
                    isExists = true;
                    break;
                }
            }
            if(isExists == false) {
                slotsId.Add(lordSlotId);
            }
        }
        // Sorting puts slot 0 first, so GetFreeSlotId gives a lord the free slot 0 before slots 1
        // to 4. The existence check keeps repeated calls from adding slot 0 twice.
        slotsId.Sort();
    }

    public LootBoxInfo GetLootBoxType(LootBoxType type) {
        for(int i = 0; i < lootBoxesInfo.Count; i++) {
            if(lootBoxesInfo[i].lootBoxType == type) {
                return lootBoxesInfo[i];
            }
        }
        return null;
    }
    
    public bool? AddPrizeToPlayer(ItemInfo item, ref int? skinId) {
        return lootBoxPrizeManager.AddPrizeToPlayer(item, ref skinId);
    }
    
    public ItemInfo GetRandomItemInLootBox(LootBoxType type) {
        // UnityEngine.Random.Range with integer bounds excludes the maximum, so the roll runs from
        // 0 to 10000 inclusive. This matches chances stored in hundredths of a percent.
        int max = 10000 + 1;
        int randomRange = UnityEngine.Random.Range(0, max);
        LootBoxInfo info = GetLootBoxType(type);
        return info.GetRandomItemInLootBox(randomRange);
    }

    
    /// <summary>
    /// Both checks are needed, because the count check alone does not tell which slot is free. The
    /// new box takes the lowest free slot id and is saved at once.
    /// </summary>
    public bool AddLootBoxToInventory(LootBoxType lootBoxType) {
        if(CanAddLootBoxToInventory() == false)
            return false;
        int id = GetFreeSlotId();
        if(id == -1) {
            return false;
        }
        LootBoxInfo info = GetLootBoxType(lootBoxType);
        LootBoxInInventory lootInInventory = new LootBoxInInventory(id, lootBoxType);
        userPreferences.playerData.lootBoxesInInventory.lootBoxes.Add(lootInInventory);
        userPreferences.Save();
        return true;
    }

    private int GetFreeSlotId() {
        // 1, 2, 3, 4
        // lootboxes on: (empty) - 3 - 4
        // GetFreeSlotId() - 1
        List<LootBoxInInventory> lootBoxes = userPreferences.playerData.lootBoxesInInventory.lootBoxes;
        for(int slot = 0; slot < slotsId.Count; slot++) {
            bool isEmpty = false;
            for(int lootInfo = 0; lootInfo < lootBoxes.Count; lootInfo++) {
                if(slotsId[slot] == lootBoxes[lootInfo].slotId) {
                    isEmpty = true;
                }
            }
            if(isEmpty == false) {
                return slotsId[slot];
            }
        }
        return -1;
    }

    public bool CanAddLootBoxToInventory() {
        // The inventory is full when the box count reaches the number of slots, so a lord has room
        // for five boxes and other players for four.
        if(userPreferences.playerData.lootBoxesInInventory.lootBoxes.Count >= slotsId.Count) {
            return false;
        }
        return true;
    }

    private bool RemoveLootBoxFromInventory(int slotId) {
        LootBoxInInventory found = FindLootBoxAtSlot(slotId);
        if(found == null) {
            return false;
        }
        userPreferences.playerData.lootBoxesInInventory.lootBoxes.Remove(found);
        userPreferences.Save();
        return true;
    }

    private LootBoxInInventory FindLootBoxAtSlot(int slotId) {
        // Slot ids outside slotsId, such as 0 for a player who is not a lord, give null even if a
        // saved box carries that id.
        if(IsIntInListExists(slotId) == false) {
            return null;
        }
        List<LootBoxInInventory> lootBoxes = userPreferences.playerData.lootBoxesInInventory.lootBoxes;
        for(int i = 0; i < lootBoxes.Count; i ++) {
            if(lootBoxes[i].slotId == slotId) {
                return lootBoxes[i];
            }
        }
        return null;
    }

    public int GetLootBoxesInInventoryCount() {
        return userPreferences.playerData.lootBoxesInInventory.lootBoxes.Count;
    }

    private bool IsIntInListExists(int slotId) {
        for(int i = 0; i < slotsId.Count; i++) {
            if(slotsId[i] == slotId) {
                return true;
            }
        }
        return false;
    }

    public LootBoxInInventory GetLootBoxInInventoryAtSlotId(int slotId) {
        LootBoxInInventory lootBoxAtInput = FindLootBoxAtSlot(slotId);
        if(FindLootBoxAtSlot(slotId) != null) {
            return lootBoxAtInput;
        }
        return null;
    }

    /// <summary>
    /// Only one box may run its timer at a time: a box that was clicked but is not yet ready blocks
    /// every new start.
    /// </summary>
    public bool CanClickOnLootBoxToStartTimerToOpenLootBox() {
        List<LootBoxInInventory> list = userPreferences.playerData.lootBoxesInInventory.lootBoxes;
        for(int i = 0; i < list.Count; i++) {
            if(list[i].isClickedOnLootBoxToStartTimer && list[i].isReadyToOpen == false) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returning true means the server-time request was sent, not that the timer started. The timer
    /// start and the callbacks happen in OnMessageReceived.
    /// </summary>
    public bool ClickOnLootBoxToStartTimerToOpenLootBox(int slotId, UnityAction<int> onClickServerSucess, UnityAction<int, HttpResponseResult> onClickServerError) {
        LootBoxInInventory clickedLootBox = FindLootBoxAtSlot(slotId);
        if(clickedLootBox == null) {
            return false;
        }
        if(CanClickOnLootBoxToStartTimerToOpenLootBox() == false) {            
            return false;
        }
        if(sendWebRequest) {
            return false;
        }
        SendRequestTime(onClickServerSucess, onClickServerError, slotId);
        return true; 
    }
    
    /// <summary>
    /// Once the elapsed server time reaches this type's time to open, isReadyToOpen is set and
    /// saved, so later calls return true without checking the timer. The time to open depends on
    /// how many boxes of this type were opened before.
    /// </summary>
    public bool CanOpenLootBoxToGetPrize(int slotId) {
        LootBoxInInventory clickedLootBox = FindLootBoxAtSlot(slotId);
        if(clickedLootBox == null) {
            return false;
        }
        if(clickedLootBox.isReadyToOpen) {
            return true;
        }
        double? secondsOnLootBox = GetSecondsOnLootBox(slotId);
        if(secondsOnLootBox == null) {
            return false;
        }
        uint openedBefore = userPreferences.playerData.howManyTimesOpenedLootBoxTypes.GetHowManyTimesOpened(clickedLootBox.lootBoxType);
        bool timeReachedToOpenLootBox =
            secondsOnLootBox != null && 
            secondsOnLootBox >= GetLootBoxType(clickedLootBox.lootBoxType).GetTimeToOpenBox(openedBefore);
        if(timeReachedToOpenLootBox) {
            clickedLootBox.isReadyToOpen = true;
            userPreferences.Save();
            return true;
        }
        return false;
    }

    public double GetTimeToOpenBoxOfType(LootBoxType lootBoxType) {
        uint openedBefore = userPreferences.playerData.howManyTimesOpenedLootBoxTypes.GetHowManyTimesOpened(lootBoxType);
        return GetLootBoxType(lootBoxType).GetTimeToOpenBox(openedBefore);
    }
    
    public int GetMoneyOpenPriceBoxOfType(LootBoxType lootBoxType) {
        uint openedBefore = userPreferences.playerData.howManyTimesOpenedLootBoxTypes.GetHowManyTimesOpened(lootBoxType);
        return GetLootBoxType(lootBoxType).GetMoneyOpenPrice(openedBefore);
    }

    /// <summary>
    /// Scales the full open price by the share of the open time given: with a time of 3600 and a
    /// price of 100, a currentTime of 900 gives 25. Loaded range times are always positive, so
    /// maxTime is never 0 for a loaded type.
    /// </summary>
    public double GetMoneyOpenPriceBoxOfTypePortion(LootBoxType lootBoxType, double currentTime) {
        double maxTime = GetTimeToOpenBoxOfType(lootBoxType);
        double maxMoney = GetMoneyOpenPriceBoxOfType(lootBoxType);
        double secondsToMoneyProportion = (currentTime * maxMoney) / maxTime;
        return secondsToMoneyProportion;
    }

    /// <summary>
    /// Elapsed seconds come from two saved server-time strings, not the device clock, so the value
    /// only advances when a new server reply updates lastKnownServerTime. Returns null when the
    /// slot is empty or the timer never started.
    /// </summary>
    public double? GetSecondsOnLootBox(int slotId) {
        LootBoxInInventory lootBoxAtSlot = FindLootBoxAtSlot(slotId);
        if(lootBoxAtSlot == null) {
            return null;
        }
        if(lootBoxAtSlot.isClickedOnLootBoxToStartTimer == false) {
            return null;
        }
        DateTime timeA = DateTime.Parse(lootBoxAtSlot.dateTimeStartClickOnLootBox);
        DateTime timeB = DateTime.Parse(lootBoxAtSlot.lastKnownServerTime);
        return (timeB - timeA).TotalSeconds;
    }

    /// <summary>
    /// openFaster skips the readiness check, and money is subtracted from the balance exactly as
    /// passed in. The box leaves the inventory before the roll, while clickedLootBox keeps its type
    /// for the later steps. The opened counter rises after the prize is granted, so the next box of
    /// this type is timed and priced for one more opening.
    /// </summary>
    public LootBoxOpenStatus ClickOnLootBoxToGetPrize(int slotId, bool openFaster = false, int money = 0) {
        LootBoxInInventory clickedLootBox = FindLootBoxAtSlot(slotId);
        if(clickedLootBox == null) {
            return null;
        }
        if(CanOpenLootBoxToGetPrize(slotId) == false && openFaster == false) {
            return null;
        }
        RemoveLootBoxFromInventory(slotId);
        ItemInfo item = GetRandomItemInLootBox(clickedLootBox.lootBoxType);
        int? skinId = null;
        bool? grantItem = AddPrizeToPlayer(item, ref skinId);
        userPreferences.playerData.howManyTimesOpenedLootBoxTypes.AddOpenedTimesCounter(
            clickedLootBox.lootBoxType);
        userPreferences.playerData.money -= money;

        userPreferences.Save();
        return new LootBoxOpenStatus(
            clickedLootBox.lootBoxType,
            item, 
            grantItem, 
            skinId);
    }
    
    public bool BuyLootBoxTypeAndAddToInventory(LootBoxType type) {
        // Capacity is checked before the buy price is charged.
        if(CanAddLootBoxToInventory() == false) {
            return false;
        }
        LootBoxInfo info = GetLootBoxType(type);
        if(userPreferences.playerData.money >= info.moneyBuyPrice) {
            userPreferences.playerData.money -= info.moneyBuyPrice;
            AddLootBoxToInventory(type);
            userPreferences.Save();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens straight from the shop, so no slot or timer is needed. The opened counter is not
    /// increased, so the timed ranges are unaffected.
    /// </summary>
    public LootBoxOpenStatus BuyLootBoxTypeAndOpenIt(LootBoxType type) {
        LootBoxInfo info = GetLootBoxType(type);
        if(userPreferences.playerData.money >= info.moneyBuyPrice) {
            userPreferences.playerData.money -= info.moneyBuyPrice;
            ItemInfo item = GetRandomItemInLootBox(info.lootBoxType); 
            int? skinId = null;
            bool? grantItem = AddPrizeToPlayer(item, ref skinId);
            userPreferences.Save();
            return new LootBoxOpenStatus(
                info.lootBoxType,
                item, 
                grantItem, 
                skinId);
        }
        return null;
    }

    /// <summary>
    /// money is one total for the whole bundle and is charged once up front. Each listed type is
    /// then rolled and granted on its own, and the result list keeps the order of types. Returns
    /// null when the balance is short.
    /// </summary>
    public List<LootBoxOpenStatus> BuyBundleLootBoxesAndOpenIt(List<LootBoxType> types, int money) {
        if(userPreferences.playerData.money >= money) {
            List<LootBoxOpenStatus> result = new List<LootBoxOpenStatus>();
            userPreferences.playerData.money -= money;
            for(int i = 0; i < types.Count; i++) {
                ItemInfo item = GetRandomItemInLootBox(types[i]);
                int? skinId = null;
                bool? grantItem = AddPrizeToPlayer(item, ref skinId);
                LootBoxOpenStatus lootBoxOpenStatus = new LootBoxOpenStatus(
                    types[i],
                    item, 
                    grantItem, 
                    skinId);
                result.Add(lootBoxOpenStatus);
                AnalyticsController.OnChestBought(types[i]);
            }
            userPreferences.Save();
            return result;
        }
        return null;
    }

    
    // NETWORK
    public void SendRequestTime(
        UnityAction<int> onClickServerSucess, 
        UnityAction<int, HttpResponseResult> onClickServerError, 
        int slotId = -1) {
        // With the default slotId of -1, the request targets the first box whose timer is running
        // but not ready. If there is no such box, or a request is already pending, nothing is sent
        // and no callback fires.
        Debug.Log("sendWebRequest: " + sendWebRequest);
        if(sendWebRequest) {
            return;
        }
        if(slotId == -1) {
            List<LootBoxInInventory> lootBoxes = userPreferences.playerData.lootBoxesInInventory.lootBoxes;
            for(int i = 0; i < lootBoxes.Count; i++) {
                if(lootBoxes[i].isClickedOnLootBoxToStartTimer == true && lootBoxes[i].isReadyToOpen == false) {
                    slotId = lootBoxes[i].slotId;
                    break;
                }
            }
        }
        if(slotId == -1) {
            Debug.Log("SlotId: " + slotId);
            return;
        }
        // The slot and callbacks are stored because the reply arrives later, through
        // OnMessageReceived on this receiver.
        sendWebRequest = true;
            clickedSlotId = slotId;
            this.onClickServerSucess = onClickServerSucess;
            this.onClickServerError = onClickServerError;
        HttpRequest request = new HttpRequest();
        request.sender = this;
		request.requestType = HttpRequestType.GetServerTime;
		request.data = string.Empty;
        HttpNetworkManager.instance.HttpRequest(request);
        Debug.Log("Request Send: " + Time.time);
    }
    
    public void OnMessageReceived(HttpResponse response) {
        Debug.Log("Request  Received: " + Time.time);
        // found is true on failure: an error response, empty data, or a reply without server_time.
        // A missing box does not count as a failure.
        bool found = false;
            if(response.IsError() || string.IsNullOrEmpty(response.data)) {
                found = true;
            } else {
                NetworkServerTime serverTime = JsonUtility.FromJson<NetworkServerTime>(response.data);
                if(serverTime == null || string.IsNullOrEmpty(serverTime.server_time)) {
                    found = true;
                } else {
                    List<LootBoxInInventory> lootBoxes = userPreferences.playerData.lootBoxesInInventory.lootBoxes;
                    LootBoxInInventory lootBoxInInventory = null;
                    for(int i = 0; i < lootBoxes.Count; i++) {
                        if(lootBoxes[i].slotId == clickedSlotId) {
                            lootBoxInInventory = lootBoxes[i];
                            break;
                        }
                    }
                    // The first server time starts the timer; every reply also updates the last
                    // known time used for elapsed seconds. A box opened or removed meanwhile is left out.
                    if(lootBoxInInventory != null) {
                        if(lootBoxInInventory.isClickedOnLootBoxToStartTimer == false) {
                            lootBoxInInventory.ClickToStartTimerToOpenLootBox(serverTime.server_time);
                        }
                        lootBoxInInventory.SetLastKnownServerTime(serverTime.server_time);
                    }
                    userPreferences.Save();
                }
            }

        // Pending state is cleared before any callback runs, so a callback can start a new request
        // at once.
        sendWebRequest = false;
        int slotId = clickedSlotId;
        UnityAction<int> onSucess = onClickServerSucess;
        UnityAction<int, HttpResponseResult> onError = onClickServerError;
        clickedSlotId = -1;
        onClickServerSucess = null;
        onClickServerError = null;
        
        if(found == false) {
            if(onSucess != null) {
                onSucess(slotId);
            }
        } else {
            if(onError != null) {
                onError(slotId, response.result);
            }
        }
    }
}
