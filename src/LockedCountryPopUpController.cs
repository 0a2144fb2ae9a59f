/*
 * Shows a popup with the number of medals still needed to unlock a country. The caller sets the
 * number through Initialize right after instantiating it. Start fades the panel in and waits a
 * frame so the label has a measured width. It then places the number 10 units to the right of the
 * label and registers with the back manager, so a back action fades the popup out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LockedCountryPopUpController : MonoBehaviour, IBackAction {

	#region Unity Methods
	private IEnumerator Start () {

		GetComponent<CanvasPanelAnimation>().FadeIn(0.1f, 0.35f);

		yield return new WaitForEndOfFrame();

		needToUnlockValueText.rectTransform.anchoredPosition = new Vector2(needToUnlockText.rectTransform.rect.width + 10, needToUnlockValueText.rectTransform.anchoredPosition.y);

		Singleton<Globals>.instance.backManager.RegisterObject(this);
	}
	#endregion

	#region Public Methods
	public void Initialize(int missingMedals){		
		needToUnlockValueText.text = missingMedals.ToString();
	}
	#endregion

	#region IBackAction implementation
	public void OnBackAction ()
	{
		GetComponent<CanvasPanelAnimation>().FadeOut(0.1f, 0.35f);
	}
	#endregion

	[SerializeField]
	public Text needToUnlockText;
	[SerializeField]
	public Text needToUnlockValueText;
}
