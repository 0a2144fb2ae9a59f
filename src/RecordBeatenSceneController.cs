/*
 * Plays a Spine cutscene celebrating a beaten friend or world record on a hill. Either initializer
 * disables every canvas in the scene, spawns the animation prefab and the matching record canvas
 * under this object, and turns off the main camera. It then dresses both skeletons, holds the
 * animation for a second and fills the canvas texts. Spine events capture idle start times and
 * trigger sounds, and Complete handlers rewind each track to its idle start so the idle part
 * repeats silently. The continue button restores canvases and camera, runs the caller's action and
 * destroys the spawned scene.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class RecordBeatenSceneController : MonoBehaviour {
    [Header("Components")]
    public Camera mainCamera;
    public GameObject animationScenePrefab;
    public GameObject friendRecordBeatenCanvas;
    public GameObject globalRecordBeatenCanvas;

    /// <summary>
    /// Spawned scene root. The record canvas is parented to it, so destroying it on continue also
    /// removes the canvas.
    /// </summary>
    private GameObject animationSceneInstance;
    private Camera additionalCamera;

    private SkeletonAnimation previousRecordOwner;
    private SkeletonAnimation newRecordOwner;
    private Button continueButton;
    /// <summary>
    /// Becomes true on the first Complete of either track. From then on HandleEvents plays no
    /// sounds, so replays of the idle part stay silent.
    /// </summary>
    private bool looped;

    /// <summary>
    /// Track time of the idle-start events, -1 until seen. Each is captured once and reused as the
    /// rewind point after every completion.
    /// </summary>
    private float previousRecordOwnerIdleAnimationStartTime = -1;
    private float newRecordOwnerIdleAnimationStartTime = -1;

    private Action OnContinueButtonPressedAction;

    public void InitializeAnimationSceneForFriendRecord(int hillId, float distance, FriendHillRecord hillRecordData){
        looped = false;
        // Runs before the record canvas is spawned, so only canvases already in the scene are
        // hidden and the new one stays visible.
        DisableAllCanvases();
        animationSceneInstance = Instantiate(animationScenePrefab, transform);
        // Friend variant only. It runs after the prefab is spawned because the icon is looked up
        // among this object's descendants.
        HideGlobalIconOnBackgroundSprite();
        CreateProperCanvas(false);
        mainCamera.enabled = false;

        previousRecordOwner = animationSceneInstance.transform.FindDeepChild("PreviousRecordOwner").GetComponent<SkeletonAnimation>();
        newRecordOwner = animationSceneInstance.transform.FindDeepChild("NewRecordOwner").GetComponent<SkeletonAnimation>();

        // The new holder wears the current player's skin, and the previous holder gets the parts
        // from the friend's profile.
        SetCurrentUserProfile(newRecordOwner);
        SetUserProfile(previousRecordOwner, hillRecordData.profile);

        // StartCoroutine runs up to the first yield at once, so both animations are set and frozen
        // before the handlers attach.
        StartCoroutine(DelayAnimationStart());
        SetEventHandlers();
        InitializeCanvasWithData(hillId, distance, hillRecordData);
    }

    public void InitializeAnimationSceneForGlobalRecord(int hillId, float distance, RecordNew recordData) {
        looped = false;
        DisableAllCanvases();
        animationSceneInstance = Instantiate(animationScenePrefab, transform);
        CreateProperCanvas(true);
        mainCamera.enabled = false;

        previousRecordOwner = animationSceneInstance.transform.FindDeepChild("PreviousRecordOwner").GetComponent<SkeletonAnimation>();
        newRecordOwner = animationSceneInstance.transform.FindDeepChild("NewRecordOwner").GetComponent<SkeletonAnimation>();

        SetCurrentUserProfile(newRecordOwner);
        SetUserProfile(previousRecordOwner, recordData.worldAvatar);

        StartCoroutine(DelayAnimationStart());
        SetEventHandlers();
        InitializeCanvasWithData(hillId, distance, recordData);
    }

    /// <summary>
    /// Each call adds another listener, so calling it twice makes one press run the handler twice.
    /// The stored action is replaced, not added to.
    /// </summary>
    public void SetContinueButtonAction(Action action){
        OnContinueButtonPressedAction = action;

        continueButton = gameObject.GetComponentFromNamedChild<Button>("ContinueButton");
        continueButton.onClick.AddListener(OnContinueButtonPressed);
    }

    private void OnContinueButtonPressed(){
        // Re-enables every canvas, including the spawned record canvas, just before the scene
        // holding it is destroyed.
        EnableAllCanvases();
        mainCamera.enabled = true;

        if (OnContinueButtonPressedAction != null)
           OnContinueButtonPressedAction();   

        Singleton<AudioController>.instance.Play("snd_button", null, false, false);
        Destroy(animationSceneInstance.gameObject);
    }

    private void SetEventHandlers() {
        previousRecordOwner.AnimationState.Event += HandleEvents;
        newRecordOwner.AnimationState.Event += HandleEvents;

        // Complete fires when a non-looping track reaches its end, and these handlers rewind the
        // track instead of letting it stop.
        previousRecordOwner.AnimationState.Complete += ReplayPreviousRecordOwnerIdleAnimation;
        newRecordOwner.AnimationState.Complete += ReplayNewRecordOwnerIdleAnimation;
    }

    private void ReplayNewRecordOwnerIdleAnimation(TrackEntry trackEntry) {
        looped = true;
        // Rewinding to the captured idle start makes the track replay only its idle section. For
        // example, an idle captured at 2.4 s means every completion jumps back to 2.4 s.
        trackEntry.TrackTime = newRecordOwnerIdleAnimationStartTime;
    }

    private void ReplayPreviousRecordOwnerIdleAnimation(TrackEntry trackEntry) {
        looped = true;
        trackEntry.TrackTime = previousRecordOwnerIdleAnimationStartTime;
    }

    private void HandleEvents (TrackEntry trackEntry, Spine.Event e) {
        // The -1 check records only the first occurrence, so later passes through the event after
        // a rewind do not move the loop point.
        if (previousRecordOwnerIdleAnimationStartTime < 0 && e.Data.name == "old_record_idle_start") {
            previousRecordOwnerIdleAnimationStartTime = trackEntry.TrackTime;
        }
        if (newRecordOwnerIdleAnimationStartTime < 0 && e.Data.name == "new_record_idle_start") {
            newRecordOwnerIdleAnimationStartTime = trackEntry.TrackTime;
        }
        // Each remaining event name matches an audio clip of the same name, played only during the
        // first pass.
        if (looped) return;
        if (e.Data.name == "new_record_druga_stopa_upadek") FindObjectOfType<AudioController>().Play("new_record_druga_stopa_upadek", null, true, false);
        if (e.Data.name == "new_record_obrot_narty") FindObjectOfType<AudioController>().Play("new_record_obrot_narty", null, true, false);
        if (e.Data.name == "new_record_odglos_wiktorii") FindObjectOfType<AudioController>().Play("new_record_odglos_wiktorii", null, true, false);
        if (e.Data.name == "new_record_pierwsza_stopa_upadek") FindObjectOfType<AudioController>().Play("new_record_pierwsza_stopa_upadek", null, true, false);
        if (e.Data.name == "new_record_puchar_uderzenie") FindObjectOfType<AudioController>().Play("new_record_puchar_uderzenie", null, true, false);
        if (e.Data.name == "new_record_swist") FindObjectOfType<AudioController>().Play("new_record_swist", null, true, false);
        if (e.Data.name == "new_record_uklucie_dzida") FindObjectOfType<AudioController>().Play("new_record_uklucie_dzida", null, true, false);
        if (e.Data.name == "new_record_upadek_na_podium") FindObjectOfType<AudioController>().Play("new_record_upadek_na_podium", null, true, false);
        if (e.Data.name == "new_record_wyskok") FindObjectOfType<AudioController>().Play("new_record_wyskok", null, true, false);
    }

    private System.Collections.IEnumerator DelayAnimationStart() {
        // A zero timeScale poses both skeletons on their first frame without advancing them, and
        // the new holder is also hidden for the hold.
        previousRecordOwner.timeScale = 0;
        newRecordOwner.timeScale = 0;
        previousRecordOwner.AnimationState.SetAnimation(0, "old_record_guy", false);
        newRecordOwner.AnimationState.SetAnimation(0, "new_record_guy", false);
        newRecordOwner.GetComponent<MeshRenderer>().enabled = false;
        yield return new WaitForSeconds(1);
        newRecordOwner.timeScale = 1;
        previousRecordOwner.timeScale = 1;
        // Waits one more frame after resuming before showing the new holder, so it appears only
        // once its track has been updated.
        yield return null;
        newRecordOwner.GetComponent<MeshRenderer>().enabled = true;
    }

    private void DisableAllCanvases(){
        // Affects every Canvas that FindObjectsOfType returns, not only this controller's.
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        foreach(Canvas canvas in canvases){
            canvas.enabled = false;
        }
    }

    private void EnableAllCanvases(){
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        foreach(Canvas canvas in canvases){
            canvas.enabled = true;
        }        
    }

    /// <summary>
    /// Without a SpineAttachmentController the skeleton keeps its prefab look. Otherwise the
    /// avatar's foot, torso and head ids go to the matching skin parts, with the head used as the
    /// helmet.
    /// </summary>
    private void SetUserProfile(SkeletonAnimation skeleton, NetworkAvatar avatar) {
        var attachmentController = skeleton.GetComponent<SpineAttachmentController>();
        if (attachmentController != null) {
            attachmentController.SetAttachment(avatar.foot, SkinParts.FOOT);
            attachmentController.SetAttachment(avatar.torso, SkinParts.TORSO);
            attachmentController.SetAttachment(avatar.head, SkinParts.HELMET);
        }
    }

    private void SetCurrentUserProfile(SkeletonAnimation skeleton) {
        var attachmentController = skeleton.GetComponent<SpineAttachmentController>();
        if (attachmentController != null) {
            attachmentController.SetCurrentPlayerSkin();
        }
    }

    /// <summary>
    /// Friend variant: names and photos come from the Facebook controller, by the friend's id and
    /// for the current user. Distances get an " m" suffix using default float formatting.
    /// </summary>
    private void InitializeCanvasWithData(int hillId, float distance, FriendHillRecord data){
        FacebookController facebook = FindObjectOfType<FacebookController>();

        transform.FindDeepChild("HillName").GetComponent<Text>().text = GetHillAndRegionName(hillId);
        transform.FindDeepChild("PreviousRecordOwnerName").GetComponent<Text>().text = facebook.GetUserNameFromFacebookId(data.facebook_id);
        transform.FindDeepChild("PreviousRecordOwnerPhoto").GetComponent<Image>().sprite = facebook.GetFriendPhoto(data.facebook_id);
        transform.FindDeepChild("PreviousRecordOwnerDistance").GetComponent<Text>().text = data.distance.ToString() + " m";
        transform.FindDeepChild("NewRecordOwnerName").GetComponent<Text>().text = facebook.GetCurrentUser().userName;
        transform.FindDeepChild("NewRecordOwnerPhoto").GetComponent<Image>().sprite = facebook.GetCurrentUserPhoto();
        transform.FindDeepChild("NewRecordOwnerDistance").GetComponent<Text>().text = distance.ToString() + " m";
    }

    /// <summary>
    /// Global variant: helmet sprites are loaded from Resources by shop image path. The previous
    /// holder's image uses the male variant, while the player's uses their stored gender.
    /// </summary>
    private void InitializeCanvasWithData(int hillId, float distance, RecordNew data){
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        string previousHelmetSprite = Singleton<SkinsManager>.instance.GetHelmetSkin(data.worldAvatar.head).GetShopImage(Globals.GENDER.MALE);
        string newHelmetSprite = Singleton<SkinsManager>.instance.GetHelmetSkin(userPreferences.playerData.jumperData.head).GetShopImage(userPreferences.playerData.playerGender);

        transform.FindDeepChild("HillName").GetComponent<Text>().text = GetHillAndRegionName(hillId);
        transform.FindDeepChild("PreviousRecordOwnerName").GetComponent<Text>().text = data.worldRecordName;
        transform.FindDeepChild("PreviousRecordOwnerAvatar").GetComponent<Image>().sprite = Resources.Load<Sprite>(previousHelmetSprite);
        transform.FindDeepChild("PreviousRecordOwnerDistance").GetComponent<Text>().text = data.worldRecord.ToString() + " m";
        transform.FindDeepChild("NewRecordOwnerName").GetComponent<Text>().text = userPreferences.playerData.playerName;
        transform.FindDeepChild("NewRecordOwnerAvatar").GetComponent<Image>().sprite = Resources.Load<Sprite>(newHelmetSprite);
        transform.FindDeepChild("NewRecordOwnerDistance").GetComponent<Text>().text = distance.ToString() + " m";
    }

    /// <summary>
    /// Builds, for example, "&lt;localized world&gt; K 120" for a hill whose construction point is
    /// 120. A new HillsManager is created on every call.
    /// </summary>
    private string GetHillAndRegionName(int hillId){
        HillsManager manager = new HillsManager();
        Hill selectedHill = manager.GetHill(hillId);
        string localizedWorldName = Singleton<LanguageController>.instance.GetLocalizedString(selectedHill.worldName);
        string hillWorldName = localizedWorldName + " K " + selectedHill.constructionPoint;

        return hillWorldName;
    }

    private void HideGlobalIconOnBackgroundSprite(){
        transform.FindDeepChild("GlobalRecordIcon").gameObject.SetActive(false);
    }

    /// <summary>
    /// Spawned under the animation scene so it is destroyed together with it.
    /// </summary>
    private void CreateProperCanvas(bool globalRecordCanvas){
        if(globalRecordCanvas){
            Instantiate(globalRecordBeatenCanvas, animationSceneInstance.transform);
        } else {
            Instantiate(friendRecordBeatenCanvas, animationSceneInstance.transform);
        }
    }
}
