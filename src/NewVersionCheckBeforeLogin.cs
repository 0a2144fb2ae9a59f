/*
 * Runs the version check at once, then loads the loading scene unless the check produced the
 * update pop-up. A failed or empty response also goes straight to the loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using LittleRequester;

public class NewVersionCheckBeforeLogin : NewVersionCheck
{
	protected override IEnumerator Start()
	{
		CheckVersionOnServer ();
		yield return null;
	}

	public override void OnMessageReceived(LittleResponse response)
	{
		if(!response.result || string.IsNullOrEmpty(response.data))
		{
			GoToLoadingScene ();
			return;
		}

		base.OnMessageReceived (response);

		if(FindObjectOfType<NewVersionCanvasController>() == null)
		{
			GoToLoadingScene ();
		}
	}

	private void GoToLoadingScene()
	{
		SceneManager.LoadScene ("LoadingScene");
	}
}
