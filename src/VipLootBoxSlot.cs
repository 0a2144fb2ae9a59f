/*
 * Locked form of a chest slot. On Awake it finds its parts by name. If the player data marks the
 * player as lord, it removes the VIP label and lock, shows the shadow and spawn point, adds a
 * LootBoxSlot with the same slot id, asks the chest equipment controller to collect slots again
 * and removes itself. Otherwise a full press shows the pressed label sprite while held and opens
 * the VIP IAP panel on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class VipLootBoxSlot : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public int slotId;

    private Transform vipLabel;
    private Transform lockShadow;
    private Transform lockImage;
    private Transform shadow;
    private Transform spawnPoint;

    public Sprite normalLabelSprite;
    public Sprite pressedLabelSprite;

    private bool isPressed;

    private void Awake() {
        DefineConnections();
        CheckForLord();
    }

    private void DefineConnections() {
        vipLabel = this.transform.FindDeepChild("VipLabel");
        lockShadow = this.transform.FindDeepChild("LockShadow");
        lockImage = this.transform.FindDeepChild("Lock");
        shadow = this.transform.FindDeepChild("Shadow");
        spawnPoint = this.transform.FindDeepChild("SpawnPoint");
    }

    /// <summary>
    /// The slot parts are shown before the LootBoxSlot is added, because its Awake runs during
    /// AddComponent and looks up Shadow and SpawnPoint. The slot id is copied before the controller
    /// collects slots again. Destroy(this) removes only this component, not the GameObject.
    /// </summary>
    public void CheckForLord() {
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        if (userPreferences.playerData.lord == true) {
            DestroyVipElements();
            EnableSlotElements();
            this.gameObject.AddComponent<LootBoxSlot>();
            this.GetComponent<LootBoxSlot>().slotId = slotId; 
            FindObjectOfType<ChestEquipmentController>().GetSlots();
            Destroy(this);
        }
    }

    private void DestroyVipElements() {
        Destroy(vipLabel.gameObject);
        Destroy(lockShadow.gameObject);
        Destroy(lockImage.gameObject);
    }

    private void EnableSlotElements() {
        shadow.gameObject.SetActive(true);
        spawnPoint.gameObject.SetActive(true);
    }

    private void OnPanelPressed() {
        IAPPanelController.CrateIAPPanel(IAPPanel.VIP);
    }

    public void OnPointerDown(PointerEventData eventData) {
        isPressed = true;
        ChangeLabelOnClick(true);
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (isPressed) {
            isPressed = false;
            ChangeLabelOnClick(false);
            OnPanelPressed();
        }
    }

    /// <summary>
    /// Leaving only restores the label; the panel opens only on a release that follows a press
    /// without leaving.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        if (isPressed) {
            isPressed = false;
            ChangeLabelOnClick(false);
        }
    }

    private void ChangeLabelOnClick(bool active) {
        if (active) {
            vipLabel.GetComponent<Image>().sprite = pressedLabelSprite;
        } else {
            vipLabel.GetComponent<Image>().sprite = normalLabelSprite;
        }
    }
}
