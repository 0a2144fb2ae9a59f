/*
 * Shows the forced-update screen. The canvas fades in from fully transparent over 0.4 s, and the
 * store address is chosen by platform. The update button opens that address, while both the close
 * button and Escape quit the app.
 */
using UnityEngine;
using UnityEngine.UI;


public class NewVersionCanvasController : MonoBehaviour {

	private CanvasGroup canvasGroup;
	private string url;
	private string androidUrl = "market://details?id=com.example.ski_jump_challenge";
	private string editorURL = "https://play.google.com/store/apps/details?id=com.example.ski_jump_challenge";
	private string iosUrl = "https://itunes.apple.com/pl/app/ski-jump-challenge/idAPP_STORE_ID?l=pl&mt=8";


	private void Awake()
	{
		DefineConnections();
		canvasGroup.alpha = 0f;
		FadeInPanel ();
		SetUrl ();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit ();
		}
	}

	private void DefineConnections()
	{
		canvasGroup = GetComponent<CanvasGroup> ();
	}

	private void SetUrl()
	{
		switch(Application.platform)
		{
		case RuntimePlatform.Android:
			url = androidUrl;
			break;

		case RuntimePlatform.IPhonePlayer:
			url = iosUrl;
			break;

		// Any platform other than Android and iOS, the editor included, gets the web store page.
		default:
			url = editorURL;
			break;
		}
	}

	public void OnCloseButtonPressed()
	{
		Application.Quit ();
	}

	public void OnUpdateButtonPressed()
	{
		Application.OpenURL (url);
	}

	private void FadeInPanel()
	{
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "onupdate", "OnCanvasGroupAlphaTween", "time", 0.4f));
	}

	private void OnCanvasGroupAlphaTween(float alpha)
	{
		canvasGroup.alpha = alpha;
	}
}
