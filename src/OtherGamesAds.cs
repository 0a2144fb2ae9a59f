/*
 * Shows a promo panel for another game, only on devices whose system language is Polish; other
 * devices destroy the object at once. Start drops store links the player already visited, appends
 * the rest to the shared Globals list and loads a sprite set picked by the saved ad index. The
 * panel appears when the run count is a nonzero multiple of the configured frequency and no promo
 * has shown this session. Otherwise, if it is still enabled, it destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OtherGamesAds : MonoBehaviour {
	Globals globals;
	UserPreferences uPrefs;
	bool isDestroyed;
	int frequency;
	List<Sprite> gamesAdsArtworks = new List<Sprite>();
	int indexOfImages = 1;
	/// <summary>
	/// Maps a store link to its artwork folder number, so the value 3 loads sprites from
	/// "GamesAdsArt/Ad3".
	/// </summary>
	Dictionary<string, int> images = new Dictionary<string, int>();
	/// <summary>
	/// Positions in g1 of links found in the player's visited list.
	/// </summary>
	List<int> indexesToDelete = new List<int>();
	public bool showThis = true;

	void Start () {
		globals = FindObjectOfType<Globals> ();
		uPrefs = FindObjectOfType<UserPreferences> ();

		if (GameLanguage.GetSystemLanguageForDevice () != SystemLanguage.Polish)
		{
			Destroy ();
			return;
		}
		showThis = true;
		if (uPrefs.playerData.gameRuns == 0)
			showThis = false;

		List<string> g1 = new List<string>();
		g1.Add("https://play.google.com/store/apps/details?id=com.example.quiz_game&hl=pl");
		images.Add (g1 [0], 3);

		if (uPrefs.playerData.gamesAdsVisited == null) {
			/* Pierwsze uruchomienie gry */
			uPrefs.playerData.gamesAdsVisited = new List<string> ();
			globals.otherGames_Android.AddRange (g1.ToArray ());
			// The saved indexOfNextGameAd selects both the link and its artwork, so it must fall
			// inside the Globals list after this append.
			gamesAdsArtworks.AddRange(Resources.LoadAll<Sprite>("GamesAdsArt/Ad" + images[globals.otherGames_Android[uPrefs.playerData.indexOfNextGameAd]]));
		}
		else {
			foreach(var game in g1)
			{
				if (uPrefs.playerData.gamesAdsVisited.Contains (game))
					indexesToDelete.Add (g1.IndexOf(game));
			}

			foreach (var index in indexesToDelete)
				g1.RemoveAt (index);

			if (g1.Count == 0)
				showThis = false;
			else {
				Debug.Log ("dodanie linków");
				globals.otherGames_Android.AddRange (g1.ToArray ());
				gamesAdsArtworks.AddRange(Resources.LoadAll<Sprite>("GamesAdsArt/Ad" + images[globals.otherGames_Android[uPrefs.playerData.indexOfNextGameAd]]));
			}
		}
		frequency = globals.gamesAdfrequency;

		if (showThis) {
			// With a frequency of 3, runs 3, 6 and 9 show the panel. The session flag stops a
			// second showing until OnApplicationQuit clears it.
			if (uPrefs.playerData.gameRuns % frequency == 0 && !globals.gamesAdAlreadyShown)
			{
				/* Przypisanie grafik (3) */
				Image splash = gameObject.transform.Find("OtherGame").GetComponent<Image>();
				splash.sprite = gamesAdsArtworks[0];
				splash.preserveAspect = true;

				// The third Button child takes the second sprite and its pressed state the third,
				// so the folder needs at least three sprites.
				Image buttonBackground = gameObject.GetComponentsInChildren<Button>()[2].transform.GetComponent<Image>();
				buttonBackground.sprite = gamesAdsArtworks[1];
				buttonBackground.preserveAspect = true;

				SpriteState spriteState = GetComponentsInChildren<Button>()[2].spriteState;
				spriteState.pressedSprite = gamesAdsArtworks[2];
				GetComponentsInChildren<Button>()[2].spriteState = spriteState;
				Debug.Log(gamesAdsArtworks[2]);

				GetComponent<Canvas>().enabled = true;
				GetComponent<Animator>().SetTrigger("Apear");
				globals.gamesAdAlreadyShown = true;
			}

			else
				Destroy();
		}
	}

	void OnApplicationQuit(){
		globals.gamesAdAlreadyShown = false;
	}

	void Update () {
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				GetComponent<Animator>().SetTrigger("Disapear");
			}
		}
	}

	public void OnGameButton()
	{
		FindObjectOfType<AudioController> ().Play ("snd_button");

		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
		{
			// Recording the link lets later Starts filter it out. The iOS branch records nothing.
			uPrefs.playerData.gamesAdsVisited.Add (globals.otherGames_Android[uPrefs.playerData.indexOfNextGameAd]);
			Application.OpenURL(globals.otherGames_Android [uPrefs.playerData.indexOfNextGameAd]);
			RequestDestroyWoIncreasing ();
		}
		else
		{
			Application.OpenURL(globals.otherGames_iOS [uPrefs.playerData.indexOfNextGameAd]);
			RequestDestroyWoIncreasing ();
		}
	}

	/// <summary>
	/// Closes without advancing the ad index. isDestroyed keeps repeated calls from firing the
	/// trigger again.
	/// </summary>
	public void RequestDestroyWoIncreasing()
	{
		if (isDestroyed)
			return;

		GetComponent<Animator>().SetTrigger("Disapear");
		isDestroyed = true;
		uPrefs.Save();
	}

	public void RequestDestroy () {
		// Past the last Android link the index wraps to 0; with one link it stays 0. It is saved
		// even when already closing.
		uPrefs.playerData.indexOfNextGameAd++;
		/* Zabezpieczenie przed wyjsciem poza głębokość tablicy */
		if (uPrefs.playerData.indexOfNextGameAd > globals.otherGames_Android.Count - 1)
		{
			uPrefs.playerData.indexOfNextGameAd = 0;
		}

		uPrefs.Save ();

		if (isDestroyed)
			return;

		GetComponent<Animator>().SetTrigger("Disapear");
		isDestroyed = true;
	}

	/// <summary>
	/// Removes the whole GameObject, not only this component.
	/// </summary>
	public void Destroy () {
		Debug.Log ("destroy");
		Destroy (this.gameObject);
	}
}
