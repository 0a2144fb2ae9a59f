/*
 * Shows an error popup chosen by the result: NetworkError instantiates the no-internet panel from
 * Resources, and every other result instantiates the server-problem panel. An optional callback is
 * handed to the panel's OK button; when it is null, the panel's own OK behaviour is left
 * unchanged.
 */
using UnityEngine;
using UnityEngine.Events;

public class ConnectionProblemManager : MonoBehaviour {

	public void CreateConnectionProblemPopUp (HttpResponseResult responseResult, UnityAction onOkButtonClickAction = null) {
		if (responseResult == HttpResponseResult.NetworkError) {
			GameObject popupUINoInternet = Instantiate(Resources.Load("UI/UI_NoInternetPanel")) as GameObject;
			NoInternetPanelManager nipm = popupUINoInternet.GetComponent<NoInternetPanelManager>();

			if (onOkButtonClickAction != null) {
				nipm.SetOnOkButtonAction(onOkButtonClickAction);
			}
		} else {
			GameObject popupUIServerIssue = Instantiate(Resources.Load("UI/UI_ServerProblemPanel")) as GameObject;
			ServerProblemPanelManager sppm = popupUIServerIssue.GetComponent<ServerProblemPanelManager>();

			if (onOkButtonClickAction != null) {
				sppm.SetOnOkButtonAction(onOkButtonClickAction);
			}
		}
	}
}
