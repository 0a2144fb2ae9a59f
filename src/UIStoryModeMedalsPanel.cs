/*
 * Builds the medal summary for one country. A locked country gets only the locked text and sprite.
 * For an unlocked one, it counts hills in the world whose best ranking is 1, 2 or 3, creates an
 * icon for each medal type to show, then sets scale and spacing by how many icons exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIStoryModeMedalsPanel : MonoBehaviour {

	[Header("Sprites")]
	[SerializeField]
	private Sprite unlockedPanelSprite, lockedPanelSprite;

	[Header("Panel Content")]
	[SerializeField]
	private UIStoryModeMedal medalPrefab;
	[SerializeField]
	private RectTransform medalsContent;
	[SerializeField]
	private HorizontalLayoutGroup medalsLayoutGroup;
	[SerializeField]
	private Text lockedText;

	/// <summary>
	/// The list is never cleared, so ScalePanel counts every icon this panel has created.
	/// </summary>
	private List<UIStoryModeMedal> medals = new List<UIStoryModeMedal>();

	private float onThreeMedalsScale = 0.75f;
	private int onThreeMedalsSpacing = -25;
	private float onTwoMedalsScale = 1f;
	private int onTwoMedalsSpacing = -50;
	private float onOneMedalScale = 1.2f;

	#region Unity Methods
	public void Initialize(string worldName, bool unlocked){

		if(!unlocked){
			lockedText.enabled = true;
			GetComponent<Image>().sprite = lockedPanelSprite;
			return;
		}

		HillsManager hillsManager = new HillsManager();
		List<Hill> hillsList = hillsManager.GetHills(worldName);
		UserPreferences uPrefs = GameObject.FindObjectOfType<UserPreferences>();

		// Best rankings of 4 or worse earn no medal and are not counted.
		int goldMedals = 0, silverMedals = 0, bronzeMedals = 0;

		for(int i = 0; i < hillsList.Count; ++i){
			Hill hill = hillsList[i];

			int rankingPosition = uPrefs.playerData.unlockedLevels.GetBestRankingPosition(hill.id.ToString());

			if(rankingPosition == 1){
				goldMedals++;
				continue;
			}
			if(rankingPosition == 2){
				silverMedals++;
				continue;
			}
			if(rankingPosition == 3){
				bronzeMedals++;
				continue;
			}
		}

		CreateMedals(goldMedals, silverMedals, bronzeMedals);

		ScalePanel();

		GetComponent<Image>().sprite = unlockedPanelSprite;
	}
	#endregion

	private void ScalePanel(){
		
		float scale = 1f;
		int spacing = 0;

		// One icon is drawn at scale 1.2 with spacing 0, two at 1.0 with spacing -50, and three at
		// 0.75 with spacing -25.
		switch (medals.Count) {
		case 1:
			scale = onOneMedalScale;
			break;
		case 2:
			scale = onTwoMedalsScale;
			spacing = onTwoMedalsSpacing;
			break;
		case 3:
			scale = onThreeMedalsScale;
			spacing = onThreeMedalsSpacing;
			break;
		default:
			break;
		}

		foreach(UIStoryModeMedal medal in medals){			
			medal.transform.localScale = new Vector3(scale, scale, 1f);
		}

		medalsLayoutGroup.spacing = spacing;
	}

	private void CreateMedals(int goldMedals, int silverMedals, int bronzeMedals){
		bool hasNoMedals = goldMedals == 0 && silverMedals == 0 && bronzeMedals == 0;

		UIStoryModeMedal newGoldMedal = GameObject.Instantiate(medalPrefab, medalsContent);
		newGoldMedal.Initialize(goldMedals, MEDAL_TYPE.GOLD);
		medals.Add(newGoldMedal);

		// Gold is always shown. Silver appears when silver or bronze exists, and bronze appears
		// when bronze exists. With no medals at all, all three appear at 0. For example, 2 gold
		// and 1 bronze give three icons showing 2, 0 and 1, while 2 gold alone give one icon.
		if(silverMedals > 0 || bronzeMedals > 0 || hasNoMedals){
			UIStoryModeMedal newSilverMedal = GameObject.Instantiate(medalPrefab, medalsContent);
			newSilverMedal.Initialize(silverMedals, MEDAL_TYPE.SILVER);
			medals.Add(newSilverMedal);

			if(bronzeMedals > 0 || hasNoMedals){
				UIStoryModeMedal newBronzeMedal = GameObject.Instantiate(medalPrefab, medalsContent);
				newBronzeMedal.Initialize(bronzeMedals, MEDAL_TYPE.BRONZE);
				medals.Add(newBronzeMedal);
			}
		}
	}
}
