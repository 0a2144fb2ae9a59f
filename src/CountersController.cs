/*
 * Click handlers that open the purchase panel, the coin counter on the coin page and the gem
 * counter on the skill page.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountersController : MonoBehaviour {

	public void OnCoinCounterClick(){
		IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
	}

	public void OnGemCounterClick(){
        IAPPanelController.CrateIAPPanel(IAPPanel.SKILL);
	}
}
