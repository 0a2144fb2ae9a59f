/*
 * Configures one hill button on the career map as unlocked, locked or unlocking. Unlocked and
 * unlocking buttons first tell the map controller, then open a hill info window for the hill id,
 * boss flag and medal type. Locked buttons show the locked-hill panel instead. The unlocking state
 * also fades a snow lock image out over about one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapLevelButtonNew : MonoBehaviour
{
	public enum TerrainType
	{
		Day,
		Night,
		Sunset,
	}

	private Button button;
	public string idSkoczni;
	public bool isBossLevel;
	private MEDAL_TYPE medalType;
	public TerrainType terrainType;
	private HillInfo window;
	private MainMenuMapController mapController;
	public GameObject hillInfoWindow;

	[Space(10)]
	public Color32 textNormal1stPlace;
	public Color32 textNormal2ndPlace;
	public Color32 textNormal3rdPlace;
	public Color32 textNormalNoPlace;

	[Space(10)]
	public Color32 textBoss1stPlace;
	public Color32 textBoss2ndPlace;
	public Color32 textBoss3rdPlace;
	public Color32 textBossNoPlace;

	private Image lockedImage;

	private void Awake()
	{
		DefineConnections();
	}

	private void DefineConnections()
	{
		button = GetComponent<Button>();
		mapController = FindObjectOfType<MainMenuMapController>();
	}

	private void OnButtonClick()
	{
		InformMapController();

		window = Instantiate(hillInfoWindow).GetComponentInChildren<HillInfo>();
		window.ShowInfo(idSkoczni, isBossLevel, medalType);
		FindObjectOfType<AudioController>().Play("snd_button");
	}

	private void InformMapController()
	{
		if (mapController != null) {
			mapController.OnLevelButtonPressed();
		}
	}

	private void OnLockedButtonClick()
	{
		HillJumpInfoLocked hj = GameObject.Find("UI_HillJumpLocked").GetComponent<HillJumpInfoLocked>();
		hj.ShowLockedHillInfo();
	}

	private void SetShadow()
	{
		Image shadow = transform.FindDeepChild("Shadow").GetComponent<Image>();
	}
	private void SetPointK(int bestRankingPosition)
	{
		Text pointK = transform.FindDeepChild("KPoint_Text").GetComponent<Text>();
	}
	/// <summary>
	/// Listeners are added, not replaced, so calling more than one Set method leaves every added
	/// handler on the button.
	/// </summary>
	public void SetLevelUnlocked(int bestRankingPosition)
	{
		SetShadow();
		SetPointK(bestRankingPosition);

		// The button is fetched here as well in case this runs before Awake has cached it.
		if (button == null) {
			button = GetComponent<Button>();
		}
		if (button != null) {
			button.onClick.AddListener(OnButtonClick);
		}
	}

	public void SetLevelLocked()
	{
		transform.FindDeepChild("LockedImage").gameObject.SetActive(true);

		if (button == null) {
			button = GetComponent<Button>();
		}
		if (button != null) {
			button.onClick.AddListener(OnLockedButtonClick);
		}
	}

	public void SetLevelUnlockingAnimation()
	{
		transform.Find("SnowLock").gameObject.SetActive(true);
		Image snowLockImage = transform.Find("SnowLock").GetComponent<Image>();

		StartCoroutine(UnlockingAnimation(snowLockImage));

		if (button == null) {
			button = GetComponent<Button>();
		}
		if (button != null) {
			button.onClick.AddListener(OnButtonClick);
		}
	}

	private IEnumerator UnlockingAnimation(Image snowLockImage)
	{
		float snowLockAlpha = snowLockImage.color.a;
		Color tmp = snowLockImage.color;

		while (snowLockAlpha > 0) {
			// Alpha drops by 1 per second, so a fully opaque lock disappears in about one second.
			// The loop stops once alpha reaches 0 or goes below it.
			tmp.a -= 1f * Time.deltaTime;
			snowLockAlpha = tmp.a;
			snowLockImage.color = tmp;
			yield return null;
		}
	}
}
