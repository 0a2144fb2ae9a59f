/*
 * Shows the countdown to a tournament jump and binds the jump action to its button.
 * SetupStateButton seeds the timer and registers this object with GlobalTimer as an ITimeElapsed;
 * TimeElapsed subtracts elapsed time and refreshes the text, and OnDestroy unregisters it. Under
 * 300 seconds left, the button switches to alternate sprites and label color.
 * SetOnButtonPressedAction binds the action directly, or routes the first click through a pop-up
 * when the loot box inventory is full and that pop-up's flag is not yet set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnlineTournamentJumpStateButton : MonoBehaviour, ITimeElapsed
{
    [Header("Components")]
    public Text leftTime;
    public Text leftTimeLabel;
    [Header("Sprites")]
    public Sprite littleTimeNormalButton;
    public Sprite littleTimePressedButton;
    public Color littleTimeTextColor;
    /// <summary>
    /// Seconds left, kept as a double so fractional elapsed time accumulates; the display truncates
    /// it with an int cast.
    /// </summary>
    private double timer;
    private UnityAction fullSlotAction;
    private LootBoxesManager lootBoxesManager;
    private UserPreferences userPreferences;

    private void Awake()
    {
        // Looked up once here because SetOnButtonPressedAction reads both; each must exist in the
        // scene.
        this.lootBoxesManager = FindObjectOfType<LootBoxesManager>();
        this.userPreferences = FindObjectOfType<UserPreferences>();
    }

    public void SetupStateButton(int leftTime)
    {
        this.timer = leftTime;
        this.leftTime.text = StringFormater.FormatSecondsToCompleteTime((int)this.timer);
        GlobalTimer.instance.RegisterTimer(this);

        // Example: 299 switches to the little-time sprites, 300 keeps the defaults. Nothing here
        // restores the defaults if called again with a larger value.
        if (leftTime < 300)
        {
            this.GetComponent<Image>().sprite = littleTimeNormalButton;
            // SpriteState is a struct, so it is copied, edited and assigned back; editing the copy
            // alone would not change the button.
            SpriteState spriteState = GetComponentInChildren<Button>().spriteState;
            spriteState.pressedSprite = this.littleTimePressedButton;
            GetComponentInChildren<Button>().spriteState = spriteState;
            this.leftTimeLabel.color = this.littleTimeTextColor;
        }

    }

    public void SetOnButtonPressedAction(UnityAction action)
    {
        Button buttonComp = GetComponentInChildren<Button>();
        buttonComp.onClick.RemoveAllListeners();
        // Once the pop-up flag is set, the action is bound directly even when the inventory is
        // full.
        if (this.lootBoxesManager.CanAddLootBoxToInventory() || this.userPreferences.playerData.noFreeLootBoxMessageShown)
        {
            buttonComp.onClick.AddListener(action);
        }
        else
        {
            // Kept so the pop-up can run the same action from its play button.
            this.fullSlotAction = action;
            buttonComp.onClick.AddListener(OnFullSlotAction);
        }
    }

    /// <summary>
    /// Wyskakuje tylko raz!
    /// </summary>
    private void OnFullSlotAction()
    {
        // jeśli nie istnieje takie okienko, to znaczy, że nie było wyświetlone jeszcze
        if (FindObjectOfType<NoFreeLootBoxSlotsMessage>() == null)
        {
            // Setting the flag before the pop-up appears makes later SetOnButtonPressedAction
            // calls bind directly.
            this.userPreferences.playerData.noFreeLootBoxMessageShown = true;
            GameObject messagePrefab = Resources.Load<GameObject>("LootBoxes/PopUps/NoFreeLootBoxSlotsMessage");
            GameObject message = Instantiate(messagePrefab);
            message.GetComponent<NoFreeLootBoxSlotsMessage>().SetActionOnPlayButtonClick(this.fullSlotAction);
        }
    }



    public void TimeElapsed(double timeElapsed)
    {
        this.timer -= timeElapsed;
        this.leftTime.text = StringFormater.FormatSecondsToCompleteTime((int)this.timer);
    }

    public void OnDestroy()
    {
        GlobalTimer.instance.UnregisterTimer(this);
    }

    public double GetTimeLeft()
    {
        return this.timer;
    }
}
