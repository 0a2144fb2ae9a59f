/*
 * Plays the chest-opening Spine animation for the first queued loot box. Awake spawns the prefab
 * for the box type, reads the length of its track 0 animation, subscribes to Spine events, and
 * starts a timer that spawns the lottery end canvas after that length. Spine events turn the
 * background white, with a timed fade for common and epic boxes and an instant swap for legendary.
 * They also play sounds matched by event name. A handler that runs once on the loading canvas's
 * end event applies a low-pass filter to the background music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class OpeningLootBoxCanvasController: MonoBehaviour
{
	public SpriteRenderer backgroundSpriteRenderer;
	public SpriteRenderer whiteBackgroundSpriteRenderer;


	/// <summary>
	/// Kept because HandleEvent receives only Spine data and needs the box type to choose the
	/// background change.
	/// </summary>
	private LootBoxType lootBoxType;

	/// <summary>
	/// Together with animationDuration, gives the animation time left when the white-background
	/// event fires.
	/// </summary>
	private float animationStartTime;
	private float animationDuration;

	/// <summary>
	/// Either of these two event names triggers the background change.
	/// </summary>
	private string changeBackgroundEventName = "White_BG";
	private string changeBackgroundEventNameAlternative = "fade_out_to white";

	private void Awake()
	{
		// Reads the first queued box, so the queue needs at least one entry.
		Open(Singleton<LootBoxesManager>.instance.lootBoxToOpen[0].lootBoxType);
		LoadingCanvasController.OnLoadingAnimationEnd += OnCanvasLoadingAnimationEnd;
	}

	private void OnCanvasLoadingAnimationEnd()
	{
		// The event is static and accessed through the type; unsubscribing here limits the handler
		// to a single run.
		LoadingCanvasController.OnLoadingAnimationEnd -= OnCanvasLoadingAnimationEnd;
        Singleton<AudioController>.instance.SetBackgroundLowPassFilter(400f);
	}

	public void Open(LootBoxType boxType)
	{
		lootBoxType = boxType;

		GameObject lootBoxObject = SpawnSpineObject(boxType);

		var skeletonAnimation = lootBoxObject.GetComponent<SkeletonAnimation>();
		// GetCurrent returns null for an empty track, so the prefab must have an animation on
		// track 0 by the time Open runs.
		var myEventData = skeletonAnimation.state.GetCurrent(0);
		float fullAnimationTime = myEventData.Animation.Duration;

		skeletonAnimation.state.Event += HandleEvent;

		animationStartTime = Time.time;
		animationDuration = fullAnimationTime;

		// The end canvas appears after the full duration whether or not any event fires.
		StartCoroutine(WaitForAnimationEnd(fullAnimationTime));

		AnalyticsController.OnChestOpened (boxType);
	}

	void HandleEvent(TrackEntry trackEntry, Spine.Event spineEvent)
	{
		if(spineEvent.data.name == changeBackgroundEventName || spineEvent.data.name == changeBackgroundEventNameAlternative)
		{
			switch (this.lootBoxType)
			{
			case LootBoxType.COMMON:					
				// Fade time is what is left of the animation. For example, with a 4 s animation
				// and the event 2.5 s after Open, the fade lasts 1.5 s and reaches full white as
				// the animation ends. Box types outside the three cases change nothing.
				FadeBackgroundToWhite (animationDuration - (Time.time - animationStartTime));
				break;					

			case LootBoxType.EPIC:					
				FadeBackgroundToWhite (animationDuration - (Time.time - animationStartTime));
				break;

			case LootBoxType.LEGENDARY:
				ChangeBackgroundImmediately ();
				break;
			}
		}

		//spine box1
		if(spineEvent.data.name == "chest1_start_and_landing_sound")
		{
			FindObjectOfType<AudioController>().Play("chest1_start_and_landing_sound");
		}

		if(spineEvent.data.name == "chest1_explode_sound")
		{
			FindObjectOfType<AudioController>().Play("chest1_explode_sound");
		}

		if(spineEvent.data.name == "chest1_lifting_up_sound")
		{
			FindObjectOfType<AudioController>().Play("chest1_lifting_up_sound");
		}

		if(spineEvent.data.name == "chest1_prepare_to_explode_sound")
		{
			FindObjectOfType<AudioController>().Play("chest1_prepare_to_explode_sound");
		}

		if(spineEvent.data.name == "chest1_shaking_sound")
		{
			FindObjectOfType<AudioController>().Play("chest1_shaking_sound");
		}		

		if(spineEvent.data.name == "chest1_zipper_move_sound")
		{
			FindObjectOfType<AudioController>().Play("chest1_zipper_move_sound");
		}

		if(spineEvent.data.name == "chest1_zipper_rotate_sound")
		{
			FindObjectOfType<AudioController>().Play("chest1_zipper_rotate_sound");
		}

		//spine box2
		if(spineEvent.data.name == "chest2_explode_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_explode_sound");
		}

		if(spineEvent.data.name == "chest2_landing_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_landing_sound");
		}

		if(spineEvent.data.name == "chest2_lifting_up_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_lifting_up_sound");
		}

		if(spineEvent.data.name == "chest2_locks_unlocked_1_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_locks_unlocked_1_sound");
		}

		if(spineEvent.data.name == "chest2_locks_unlocked_2_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_locks_unlocked_2_sound");
		}

		if(spineEvent.data.name == "chest2_open_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_open_sound");
		}

		if(spineEvent.data.name == "chest2_prepare_to_die_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_prepare_to_die_sound");
		}

		if(spineEvent.data.name == "chest2_shaking_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_shaking_sound");
		}

		if(spineEvent.data.name == "chest2_start_sound")
		{
			FindObjectOfType<AudioController>().Play("chest2_start_sound");
		}

		//spine box3
		if(spineEvent.data.name == "chest3_explode")
		{
			FindObjectOfType<AudioController>().Play("chest3_explode_sound");
		}

		if(spineEvent.data.name == "chest3_lamp_appear_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_lamp_appear_sound");
		}

		if(spineEvent.data.name == "chest3_lamp_blink1_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_lamp_blink1_sound");
		}

		if(spineEvent.data.name == "chest3_lamp_blink2_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_lamp_blink2_sound");
		}

		if(spineEvent.data.name == "chest3_lamp_blink3_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_lamp_blink3_sound");
		}

		if(spineEvent.data.name == "chest3_lamp_blink4_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_lamp_blink4_sound");
		}

		if(spineEvent.data.name == "chest3_lamp_dust_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_lamp_dust_sound");
		}

		if(spineEvent.data.name == "chest3_landing_chest_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_landing_chest_sound");
		}

		if(spineEvent.data.name == "chest3_lifting_up_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_lifting_up_sound");
		}

		if(spineEvent.data.name == "chest3_locks_open_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_locks_open_sound");
		}

		if(spineEvent.data.name == "chest3_prepare_to_explode_1_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_prepare_to_explode_1_sound");
		}

		if(spineEvent.data.name == "chest3_prepare_to_explode_2_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_prepare_to_explode_2_sound");
		}

		if(spineEvent.data.name == "chest3_scanner_complete_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_scanner_complete_sound");
		}

		if(spineEvent.data.name == "chest3_scanner_in_progress_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_scanner_in_progress_sound");
		}

		if(spineEvent.data.name == "chest3_scanner_start_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_scanner_start_sound");
		}

		if(spineEvent.data.name == "chest3_sci_fi_beeping_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_sci_fi_beeping_sound");
		}

		if(spineEvent.data.name == "chest3_screw_unlock_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_screw_unlock_sound");
		}

		if(spineEvent.data.name == "chest3_second_lock_unlock_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_second_lock_unlock_sound");
		}

		if(spineEvent.data.name == "chest3_smoke_appear_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_smoke_appear_sound");
		}

		if(spineEvent.data.name == "chest3_start_sound")
		{
			FindObjectOfType<AudioController>().Play("chest3_start_sound");
		}
	}

	void FadeBackgroundToWhite(float timeOfFading)
	{
		// iTween calls FadingBackgroundTween by name each update. Only the white layer's alpha
		// rises; the original background keeps its alpha, unlike the legendary path, which hides
		// it.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "onupdate", "FadingBackgroundTween", "time", timeOfFading));
	}

	void FadingBackgroundTween(float alpha)
	{
		ChangeSpriteAlpha (whiteBackgroundSpriteRenderer, alpha);
	}

	void ChangeBackgroundImmediately()
	{
		ChangeSpriteAlpha (backgroundSpriteRenderer, 0f);
		ChangeSpriteAlpha (whiteBackgroundSpriteRenderer, 1f);
	}

	void ChangeSpriteAlpha(SpriteRenderer spriteRenderer, float alpha)
	{
		// Color is a struct, so it is copied, changed and assigned back; the alpha of
		// spriteRenderer.color cannot be set in place.
		var currentAlpha = spriteRenderer.color;
		currentAlpha.a = alpha;
		spriteRenderer.color = currentAlpha;
	}


	IEnumerator WaitForAnimationEnd(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// The end canvas is spawned with no parent, so it does not depend on this object's
		// hierarchy.
		Instantiate(Resources.Load("LootBoxes/LotteryEndCanvas"));
	}

	GameObject SpawnSpineObject(LootBoxType boxType)
	{
		// COMMON, EPIC and LEGENDARY map to the Normal, Rare and Elite prefabs. Any other value
		// leaves the path at the folder name.
		string facingAnimationPath = "LootBoxes/OpeningAnimations/";
		switch (boxType)
		{
		case LootBoxType.COMMON:
			facingAnimationPath += "NormalCrateOpeningSpine";
			break;
		case LootBoxType.EPIC:
			facingAnimationPath += "RareCrateOpeningSpine";
			break;
		case LootBoxType.LEGENDARY:
			facingAnimationPath += "EliteCrateOpeningSpine";
			break;
		}

		// The chest is parented under this object, so it is destroyed along with it.
		var lootBox = Instantiate(Resources.Load(facingAnimationPath), transform) as GameObject;
		return lootBox;
	}

}
