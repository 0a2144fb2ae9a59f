/*
 * Asks a version server for the latest Android and iOS version strings. When the running build is
 * older, it instantiates the new-version pop-up unless one already exists. The check runs once the
 * loading scene has been left, and again whenever the app regains focus.
 */
using System.Collections;
using LittleRequester;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewVersionCheck : MonoBehaviour, ILittleReceiver
{
	private bool previousFocusState = true;

	private void OnApplicationFocus(bool hasFocus)
	{
		// Only a change from unfocused to focused triggers a check. Because the field starts as
		// true, an initial focus event does not repeat the check made in Start.
		if(hasFocus && hasFocus != previousFocusState)
		{
			CheckVersionOnServer ();
		}

		previousFocusState = hasFocus;
	}

	protected virtual IEnumerator Start()
	{
		while (SceneManager.GetActiveScene().name == "LoadingScene")
		{
			yield return null;	
		}
		CheckVersionOnServer ();
	}

	protected void CheckVersionOnServer()
	{
		LittleRequester.LittleRequest request = new LittleRequester.LittleRequest();
		request.sender  = this;
		request.address = "http://versions.example/VersionTest.php";
		LittleHttpNetworkRequester.instance.SendRequest (request);
	}

	public virtual void OnMessageReceived(LittleResponse response)
	{
		if(!response.result)
		{
			return;
		}

		JSONObject versionJsonObject = new JSONObject(response.data);
		string androidVersion = versionJsonObject.GetField ("android").str;
		string iosVersion = versionJsonObject.GetField("ios").str;
		string versionInUse = string.Empty;

		// Every platform except iOS, the editor included, compares against the Android version.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			versionInUse = iosVersion;
		}
		else 
		{
			versionInUse = androidVersion;
		}

		if(IsApplicationVersionLowerThan(versionInUse))
		{
			if(FindObjectOfType<NewVersionCanvasController>() == null)
			{
				GameObject newVersionCanvas = Instantiate(Resources.Load("NewVersionPopUp/NewVersionCanvas")) as GameObject;
			}
		}
	}

	private bool IsApplicationVersionLowerThan(string version)
	{
		int[] applicationParsedVersionString = ParseVersionString (Application.version);
		int[] parsedVersionString = ParseVersionString (version);

		// Parts are compared as numbers, most significant first. For example, 1.4.2 against 1.10.0
		// first differs at the second part, 4 < 10, so the build counts as older. Equal versions
		// return false.
		for(int i = 0; i < 3; i++)
		{
			if(applicationParsedVersionString[i] != parsedVersionString[i])
			{
				return applicationParsedVersionString[i] < parsedVersionString[i];
			}
		}

		return false;
	}

	private int[] ParseVersionString(string version)
	{
		string[] versionCharList = version.Split ('.');
		// Parts that are missing stay 0, so "2.1" parses as 2, 1, 0.
		int[] returnedVersion = new int[3];

		for(int i = 0; i < versionCharList.Length; i++)
		{
			returnedVersion [i] = int.Parse (versionCharList [i]);
		}

		return returnedVersion;
	}
}
