/*
 * Runs a canvas with two tabbed panels, shop and equipment, switched by two bookmark buttons, and
 * records the chosen tab in LastActiveMenu. FadeIn first picks the starting panel, then enables
 * the canvas and tweens the CanvasGroup alpha from 0 to 1 with iTween. FadeOut tweens the alpha
 * back to 0 and disables the canvas when the tween completes. The animationEnded flag tracks
 * whether a fade is running and is read through IsAnimationEnded. DestroyChestCanvasController
 * destroys this object, and OnDestroy then spawns a fresh copy from Resources.
 */
using UnityEngine;

public class ChestsCanvasController : MonoBehaviour 
{
	private CanvasGroup canvasGroup;
	private Canvas canvas;

	private Transform shopPanel;
	private Transform equipmentPanel;

	private AdaptiveTopButton shopButton;
	private AdaptiveTopButton equipmentButton;

	private bool animationEnded;
	private bool destroyChestCanvasController;

	private bool firstOpenInGameRun = true;

	private void Awake()
	{
		DefineConnections();

		// The canvas starts invisible and disabled, and animationEnded starts true so the
		// controller reports idle before any fade has run.
		canvasGroup.alpha = 0;
		canvas.enabled = false;
		animationEnded = true;
	}

	private void DefineConnections()
	{
		canvas = GetComponent<Canvas>();
		canvasGroup = GetComponent<CanvasGroup>();

		shopButton = transform.
			FindDeepChild("ShopBookmark").GetComponent<AdaptiveTopButton>();
		equipmentButton = transform.
			FindDeepChild("EquipmentBookmark").GetComponent<AdaptiveTopButton>();

		shopPanel = transform.FindDeepChild("Chests_Shop");
		equipmentPanel = transform.FindDeepChild("Chests_Equipment");
	}

	public void OnShopButtonPressed()
	{
		// Pressing the tab that is already active does nothing: no sound plays and LastActiveMenu
		// is not changed.
		if(!shopButton.IsActive)
		{
			shopButton.SetActive(true, true);
			equipmentButton.SetActive(false, true);
			shopPanel.gameObject.SetActive(true);
			// DropChestsWaitingToFall is called while the equipment panel is still active, just
			// before it is hidden.
			equipmentPanel.GetComponent<ChestEquipmentController>().DropChestsWaitingToFall();
			equipmentPanel.gameObject.SetActive(false);
			Singleton<AudioController>.instance.Play("snd_button", null, false, false);
			LastActiveMenu.Set(LastActiveMenu.Menu.ChestsShop);
		}
	}

	public void OnEquipmentButtonPressed()
	{
		if(!equipmentButton.IsActive)
		{
			equipmentButton.SetActive(true, true);
			shopButton.SetActive(false, true);
			shopPanel.gameObject.SetActive(false);
			equipmentPanel.gameObject.SetActive(true);
			equipmentPanel.GetComponent<ChestEquipmentController>().GetChestOnLootBoxSlot();
			Singleton<AudioController>.instance.Play("snd_button", null, false, false);
			LastActiveMenu.Set(LastActiveMenu.Menu.ChestsEquipment);
		}
	}

	private void SetShopPanelAsStartingOne()
	{
		shopPanel.gameObject.SetActive(true);
		equipmentPanel.gameObject.SetActive(false);
		shopButton.SetActive(true, false);
		equipmentButton.SetActive(false, false);
		LastActiveMenu.Set(LastActiveMenu.Menu.ChestsShop);
	}

	private void SetEquipmentPanelAsStartingOne()
	{
		shopPanel.gameObject.SetActive(false);
		equipmentPanel.gameObject.SetActive(true);
		equipmentPanel.GetComponent<ChestEquipmentController>().GetChestOnLootBoxSlot();
		shopButton.SetActive(false, false);
		equipmentButton.SetActive(true, false);
		LastActiveMenu.Set(LastActiveMenu.Menu.ChestsEquipment);
	}

	private void DecideWhichPanelToShow()
	{
		if(LastActiveMenu.IsLastActive(LastActiveMenu.Menu.ChestsShop))
		{
			SetShopPanelAsStartingOne();
			return;
		}
		if(LastActiveMenu.IsLastActive(LastActiveMenu.Menu.ChestsEquipment))
		{
			SetEquipmentPanelAsStartingOne();
			return;
		}

		// This branch is reached only when LastActiveMenu holds neither chest tab. On the first
		// open of a run, the shop shows if the inventory has 0 loot boxes and the equipment panel
		// shows otherwise; every later open shows the equipment panel.
		if(firstOpenInGameRun)
		{
			if(Singleton<LootBoxesManager>.instance.GetLootBoxesInInventoryCount() == 0)
			{
				SetShopPanelAsStartingOne();
			}
			else
			{
				SetEquipmentPanelAsStartingOne();
			}
			firstOpenInGameRun = false;
		}
		else
		{
			SetEquipmentPanelAsStartingOne();
		}
	}

	public void DestroyChestCanvasController()
	{
		// The flag marks this as a requested destroy, so only this path makes OnDestroy respawn
		// the canvas.
		destroyChestCanvasController = true;
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if(destroyChestCanvasController)
		{
			destroyChestCanvasController = false;
			GameObject prefab = Resources.Load<GameObject>("LootBoxes/ChestsCanvas");
			// The new copy is placed under the same parent and given this object's name.
			GameObject chestCanvasController = Instantiate(prefab , transform.parent);
			chestCanvasController.name = gameObject.name;
		}
	}

	public void FadeIn()
	{
		DecideWhichPanelToShow();
		canvas.enabled = true;
		animationEnded = false;
		// The fade-in has no oncomplete callback; FadingTween sets animationEnded once the alpha
		// reaches 1.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
			"to", 1f,
			"onupdate", "FadingTween",
			"time", 0.2f));
	}

	public void FadeOut()
	{
		// When the canvas is already disabled, no tween starts and animationEnded keeps its value.
		if(canvas.enabled)
		{
			animationEnded = false;
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
				"to", 0f,
				"onupdate", "FadingTween",
				"time", 0.12f,
				"oncomplete", "OnFadeOutCompleted"));
		}
	}

	private void FadingTween(float alpha)
	{
		canvasGroup.alpha = alpha;

		// Only the fade-in reaches 1 here; the fade-out finishes in OnFadeOutCompleted.
		if(alpha >= 1f)
		{
			animationEnded = true;
		}
	}

	private void OnFadeOutCompleted()
	{
		canvas.enabled = false;
		animationEnded = true;
	}

	public bool IsAnimationEnded()
	{
		return animationEnded;
	}
}
