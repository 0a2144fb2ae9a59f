/*
 * Spawns a short-lived notification bar from a prefab under Resources, fills in its icon, title
 * and description, and removes it after a timed fade. Each static Show method loads the prefab,
 * clones it and fetches this controller on the clone. It then sets the icon sprite at native size,
 * sometimes rescaled or moved, and looks up localized text through GetNotificationTranslatedText.
 * Awake runs during Instantiate and caches the Animator. Start runs on a later frame, after the
 * Show method has finished, waits notificationTime seconds and then fires the FadeOut trigger.
 * OnFadeOutCompleted is the member that destroys the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationBarController : MonoBehaviour {

    /// <summary>
    /// Wired up on the prefab; every Show method writes through these on the new clone, so a prefab
    /// missing one of them makes that Show call throw.
    /// </summary>
    public Image notificationIcon;
    public Text notificationTitle;
    public Text notificationDescription;
    /// <summary>
    /// Read when Start begins, so a caller can change it on the returned object right after a Show
    /// call, but not once the countdown has started.
    /// </summary>
    public float notificationTime = 4f;

    /// <summary>
    /// Cached in Awake, which Unity runs inside Instantiate, so it is set before Start uses it.
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Path relative to a Resources folder, without extension; every Show method loads it, so the
    /// prefab must exist there.
    /// </summary>
    private const string prefabPath = "UI/NotificationBar";
    /// <summary>
    /// Prefix joined with a sprite name, e.g. "NotificationBar/" + "nb_icon_chests".
    /// </summary>
    private const string spritesPath = "NotificationBar/";
    /// <summary>
    /// Uniform scale for country flags, applied on top of native size, so a flag ends up at 0.51 of
    /// its pixel size.
    /// </summary>
    private const float countryFlagScale = 0.51f;
    /// <summary>
    /// Both X offsets replace the icon's local x outright rather than being added to it, and the
    /// current y is kept.
    /// </summary>
    private const float countryIconPosXMove = 5f;
    private const float friendIconPosXMove = 30f;

    private void Awake() {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine; WaitForSeconds counts scaled time, so a time
    /// scale of 0 holds the bar on screen.
    /// </summary>
    private System.Collections.IEnumerator Start() {
        yield return new WaitForSeconds(notificationTime);
        // The prefab's animator controller needs a trigger parameter with exactly this name.
        animator.SetTrigger("FadeOut");
    }

    /// <summary>
    /// Returns the new root object, created without a parent; the tournament name is appended
    /// upper-cased after the localized description.
    /// </summary>
    public static GameObject ShowTournamentNextJumpNotification(string tournamentName) {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_tournaments");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationJump");
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationTournament");

        // If the lookup returns null, the concatenation treats it as empty, so the text then
        // starts with a space; tournamentName must not be null because ToUpper is called on it.
        string tournamentNotification = notificationBarController.notificationDescription.text + " " + tournamentName.ToUpper();
        // The text is cut to its first 25 characters plus "...", so a 30-character string becomes
        // 28 characters; a string of exactly 25 stays as it is.
        if (tournamentNotification.Length > 25)
                tournamentNotification = tournamentNotification.Substring(0, 25) + "...";
        notificationBarController.notificationDescription.text = tournamentNotification;
        return newObject;
    }

    /// <summary>
    /// Same flow and 25-character cut as the next-jump variant, with only the title key differing.
    /// </summary>
    public static GameObject ShowTournamentGetPrizesNotification(string tournamentName) {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_tournaments");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationGetPrizes");
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationTournament");

        string tournamentNotification = notificationBarController.notificationDescription.text + " " + tournamentName.ToUpper();
        if (tournamentNotification.Length > 25)
                tournamentNotification = tournamentNotification.Substring(0, 25) + "...";
        notificationBarController.notificationDescription.text = tournamentNotification;
        return newObject;
    }

    /// <summary>
    /// Uses fixed keys only and has no truncation, so long translations are shown in full.
    /// </summary>
    public static GameObject ShowTournamentNewAvailableNotification() {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_tournaments");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationNewTournament");
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationTournamentSignUp");
        return newObject;
    }

    /// <summary>
    /// The country name decides both the sprite and the title key, e.g. "fRANCE" gives sprite
    /// "country_france" and key "World_France"; it must be non-empty because its first character is
    /// indexed.
    /// </summary>
    public static GameObject ShowUnlockedCountryNotification(string countryName) {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "country_" + countryName.ToLower());
        notificationBarController.notificationIcon.SetNativeSize();
        // Set after SetNativeSize, which sizes the rect from the sprite, so the flag scales
        // relative to its native pixels.
        notificationBarController.notificationIcon.rectTransform.localScale = new Vector2(countryFlagScale, countryFlagScale);
        notificationBarController.notificationIcon.rectTransform.localPosition = new Vector2(countryIconPosXMove, notificationBarController.notificationIcon.rectTransform.localPosition.y);
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("World_" + char.ToUpper(countryName[0]) + countryName.Substring(1).ToLower());
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationCountryUnlocked");
        return newObject;
    }

    /// <summary>
    /// Shares the description key with the equipment variant; only the icon and title differ.
    /// </summary>
    public static GameObject ShowUpgradePlayerNotification() {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_skills");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationUpgradePlayer");
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationJumpFurther");
        return newObject;
    }

    public static GameObject ShowUpgradeEquipmentNotification() {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_equipment");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationUpgradeEquipment");
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationJumpFurther");
        return newObject;
   }

    /// <summary>
    /// Shares the icon and description key with the get-prizes variant; only the title key differs.
    /// </summary>
    public static GameObject ShowFacebookNextJumpNotification() {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_fb_game");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationJump"); 
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationFacebookGame");
        return newObject;
    }

    public static GameObject ShowFacebooGetPrizesNotification() {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_fb_game");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationGetPrizes"); 
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationFacebookGame");
        return newObject;
    }

    /// <summary>
    /// The two chest notifications share an icon and differ only in their title and description
    /// keys.
    /// </summary>
    public static GameObject ShowChestUnlockedNotification() {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_chests");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationOpenChest");
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationChestUnlocked");
        return newObject;
    }

    public static GameObject ShowChestWaitingNotification() {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = Resources.Load<Sprite>(spritesPath + "nb_icon_chests");
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationTitle.text = notificationBarController.GetNotificationTranslatedText("NotificationChestWaiting");
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationChestPrizes");
        return newObject;
    }

    /// <summary>
    /// The caller supplies the sprite and the title directly; friendName is shown as given, without
    /// translation, and the icon's local x becomes 30.
    /// </summary>
    public static GameObject ShowFriendChallengeNotification(Sprite friendIcon, string friendName) {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = friendIcon;
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationIcon.rectTransform.localPosition = new Vector2(friendIconPosXMove, notificationBarController.notificationIcon.rectTransform.localPosition.y);
        notificationBarController.notificationTitle.text = friendName;
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationFriendChallenge");
        return newObject;
    }

    /// <summary>
    /// Identical to the challenge variant except for the description key.
    /// </summary>
    public static GameObject ShowFriendBetterRankNotification(Sprite friendIcon, string friendName) {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject newObject = Instantiate(prefab);

        NotificationBarController notificationBarController = newObject.GetComponent<NotificationBarController>();
        notificationBarController.notificationIcon.sprite = friendIcon;
        notificationBarController.notificationIcon.SetNativeSize();
        notificationBarController.notificationIcon.rectTransform.localPosition = new Vector2(friendIconPosXMove, notificationBarController.notificationIcon.rectTransform.localPosition.y);
        notificationBarController.notificationTitle.text = friendName;
        notificationBarController.notificationDescription.text = notificationBarController.GetNotificationTranslatedText("NotificationFriendBetterRank");
        return newObject;
    }

    /// <summary>
    /// Searches the scene for a LanguageController on every call; if none is found, null is
    /// assigned to the label instead of a localized string.
    /// </summary>
    private string GetNotificationTranslatedText(string sectionName) {
        LanguageController languageController = FindObjectOfType<LanguageController>();

        if (languageController != null)
            return languageController.GetLocalizedString(sectionName);

        return null;
    }

    /// <summary>
    /// Destroys the whole bar object, not just this component.
    /// </summary>
    public void OnFadeOutCompleted() {
        Destroy(gameObject);
    }
}
