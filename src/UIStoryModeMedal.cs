/*
 * Shows one medal icon with its count. Initialize sets the number and picks the sprite, and any
 * type other than gold or silver is shown as bronze.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStoryModeMedal : MonoBehaviour {

	#region Unity Methods
	public void Initialize(int medalsCount, MEDAL_TYPE medalType){

		medalsCountText.text = medalsCount.ToString();

		switch (medalType) {
		case MEDAL_TYPE.GOLD:
			medalImage.sprite = goldMedal;
			break;
		case MEDAL_TYPE.SILVER:
			medalImage.sprite = silverMedal;
			break;
		case MEDAL_TYPE.BRONZE:
		default:
			medalImage.sprite = bronzeMedal;
			break;
		}
	}
	#endregion

	[SerializeField]
	private Sprite goldMedal, silverMedal, bronzeMedal;
	[SerializeField]
	private Text medalsCountText;
	[SerializeField]
	private Image medalImage;
}
