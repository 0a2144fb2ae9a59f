/*
 * Runs a rankings panel that fades in, requests the global and friends rankings over HTTP at
 * startup, and shows one of them at a time behind two tab buttons. Awake finds child components by
 * name, fades the canvas in and sends both requests. Responses come back through
 * OnMessageReceived, which fills the matching grid or raises a connection popup. The back button,
 * the back manager and a connection failure all lead to the same fade out, after which the panel
 * destroys its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ConnectionProblemManager))]
public class RankingsPanelController : MonoBehaviour, INetworkReciver , IBackAction
{   
    private CanvasGroup canvasGroup;
    private BestPlayersRankingController globalRankingController;
    private FriendsPlayersRankingController friendsRankingController;
    private AdaptiveTopButton friendsButton;
    private AdaptiveTopButton globalsButton;
    private UnityEngine.Events.UnityAction onConnectionProblemAction;

    void Awake()
    {
        // This must run first, because FadingCanvasTween writes to canvasGroup and the tab
        // handlers use the controllers it finds.
        DefineConnections();
        // Sets alpha to 0 at once, so the panel does not show at full opacity before the tween
        // starts.
        FadingCanvasTween(0);
        FadeInCanvas();

        GetGlobalRanking();
        GetFriendsRanking();

        Singleton<Globals>.instance.backManager.RegisterObject(this);

        // A connection failure closes the panel the same way the back button does.
        onConnectionProblemAction = OnBackAction;
    }

    IEnumerator Start()
    {
        // The tab state and layout below run only after this 0.05 second delay, not in the first
        // frame.
        yield return new WaitForSeconds(0.05f);
        globalsButton.SetActive(true, false);
        friendsButton.SetActive(false, false);
        friendsRankingController.gameObject.SetActive(false);

        SetRankingsTopEdgePosition();
        SetCameraSizeOfAvatar();
    }

    private void SetCameraSizeOfAvatar()
    {
        // Scales the avatar camera with the canvas. At a scale factor of 2 the orthographic size
        // is 3.6.
        GetComponentInChildren<Camera>().orthographicSize = 1.8f * this.GetComponentInParent<Canvas>().scaleFactor;
    }

    private void SetRankingsTopEdgePosition()
    {
        float canvasHeight = this.GetComponentInParent<Canvas>().GetComponent<RectTransform>().rect.height;
        float buttonsHeight = friendsButton.GetComponent<RectTransform>().rect.yMax;
        // This is the fraction of the canvas height left after reserving 126 units at the top. A
        // 1260-unit canvas gives 0.9.
        float anchoredOffset = (canvasHeight - 126f) / canvasHeight;

        RectTransform rankingsRectTransform = globalRankingController.GetComponent<RectTransform>();
        rankingsRectTransform.anchorMax = new Vector2(rankingsRectTransform.anchorMax.x, anchoredOffset);
        // A zero top offset puts the grid's top edge exactly on that anchor, 126 units below the
        // canvas top.
        rankingsRectTransform.offsetMax = new Vector2(rankingsRectTransform.offsetMax.x, 0);
    }

    private void DefineConnections()
    {
        // These lookups depend on the child object names given here.
        globalRankingController = transform.FindDeepChild("GlobalRankingGrid").GetComponent<BestPlayersRankingController>();
        friendsRankingController = transform.FindDeepChild("FriendsRankingGrid").GetComponent<FriendsPlayersRankingController>();
        canvasGroup = GetComponent<CanvasGroup>();
        friendsButton = transform.FindDeepChild("FriendsBookmark").GetComponent<AdaptiveTopButton>();
        globalsButton = transform.FindDeepChild("GlobalsBookmark").GetComponent<AdaptiveTopButton>();
    }

    public void OnFriendsButtonPressed() {
        // Does nothing when the friends tab is already active, so repeated taps neither replay the
        // sound nor resend analytics.
        if (!(friendsButton.IsActive)){
            friendsButton.SetActive(true, true);
            globalsButton.SetActive(false, true);
            friendsRankingController.gameObject.SetActive(true);
            // The skin is set each time this tab is opened, after its grid has been activated.
            friendsRankingController.SetSpineSkin();
            globalRankingController.gameObject.SetActive(false);
            Singleton<AudioController>.instance.Play("snd_button");

            AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.FriendsRankingOpened);
        }
    }

    public void OnGlobalsButtonPressed() {
        if (!(globalsButton.IsActive)) {
            friendsButton.SetActive(false, true);
            globalsButton.SetActive(true, true);
            friendsRankingController.gameObject.SetActive(false);
            globalRankingController.gameObject.SetActive(true);
            globalRankingController.SetSpineSkin();
            Singleton<AudioController>.instance.Play("snd_button");

            AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.FriendsRankingOpened);
        }
    }

    private void GetGlobalRanking()
    {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.GetRanksRanking; 
        request.sender = this;
        // The global ranking request carries no body.
        request.data = string.Empty;

        HttpNetworkManager.instance.HttpRequest(request);
    }

    private void GetFriendsRanking()
    {
        HttpRequest request = new HttpRequest();
        request.requestType = HttpRequestType.GetFriendsRanking;
        request.sender = this;

        NetworkGetFriendsRanking body = new NetworkGetFriendsRanking();
        body.ios = Singleton<Globals>.instance.ios;
        body.user_id = FindObjectOfType<UserPreferences>().playerData.userId;
        // The list holds the player's own id as well as the friends' ids.
        body.friends = GetFacebookFriendsIds();

        request.data = JsonUtility.ToJson(body);

        HttpNetworkManager.instance.HttpRequest(request);
    }

    public void OnMessageReceived(HttpResponse response)
    {
        // Responses of any other request type are ignored.
        if (response.requestType == HttpRequestType.GetRanksRanking)
        {
            if (response.IsError())
            {
                // The popup is given the response result and the same close action that the back
                // button uses.
                GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(response.result, onConnectionProblemAction);
            }
            else
            {
                OnGlobalRankingDataReceived(JsonUtility.FromJson<NetworkBestPlayersList>(response.data));
            }
        }
        else if (response.requestType == HttpRequestType.GetFriendsRanking)
        {
            if (response.IsError())
            {
                GetComponent<ConnectionProblemManager>().CreateConnectionProblemPopUp(response.result, onConnectionProblemAction);
            }
            else
            {
                OnFriendsRankingDataReceived(response.data);
            }
        }
    }

    private void OnGlobalRankingDataReceived(NetworkBestPlayersList playersList)
    {
        // The null check keeps a response from touching a grid reference that is no longer set.
        if (globalRankingController != null)
        {
            globalRankingController.InitializeRanking(playersList);
        }
    }

    private void OnFriendsRankingDataReceived(string data)
    {
        if(friendsRankingController != null)
        {
            friendsRankingController.InitializeRanking(JsonUtility.FromJson<NetworkFriendsPlayersList>(data));
        }
    }

    public void OnBackButtonPressed() {
        Singleton<AudioController>.instance.Play("snd_button");
        FadeOutCanvas();
    }

    public void OnBackAction() {
        OnBackButtonPressed();
    }

    private void FadeInCanvas() {
        // iTween calls FadingCanvasTween by name on each update, so renaming that method silently
        // stops the fade.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "FadingCanvasTween", "time", 0.2f));
    }

    private void FadeOutCanvas() {
        // OnFadeOutCanvasCompleted is also named by string, and it runs when the 0.15 second fade
        // ends.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "FadingCanvasTween", "time", 0.15f, 
                                              "oncomplete", "OnFadeOutCanvasCompleted"));
    }

    private void FadingCanvasTween(float alpha) {
        canvasGroup.alpha = alpha;
    }

    private void OnFadeOutCanvasCompleted() {
        Destroy(gameObject);
    }

    private List<string> GetFacebookFriendsIds()
    {
        List<FacebookUser> usersList = FindObjectOfType<FacebookController>().GetFriendsList();
        List<string> ids = new List<string>();


        foreach (FacebookUser user in usersList)
        {
            ids.Add(user.userId);
        }

        // The player's own id goes last, so the friends ranking also lists the player.
        ids.Add(FindObjectOfType<FacebookController>().GetUserId());

        return ids;
    }
}
