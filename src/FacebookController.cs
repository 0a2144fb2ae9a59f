/*
 * Wraps the Facebook SDK for login, the player's profile, the friends list and friends' photos.
 * Awake initializes the SDK; with a logged-in user, or after LogInUser succeeds, it requests the
 * current user and then the friends list through Graph API queries. Friends are parsed into
 * facebookFriendsList, and their photos download one at a time, each completion starting the next.
 * When the chain ends, the list is marked downloaded, OnFriendsPhotosDownloaded fires and the
 * friends are sent to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookController : MonoBehaviour
{
    /// <summary>
    /// Read permissions requested at login, set in Awake.
    /// </summary>
    protected List<string> permissions;

    [SerializeField]
    private List<FacebookUser> facebookFriendsList;

    /// <summary>
    /// Starts as an empty FacebookUser from Awake and is replaced when the profile query succeeds.
    /// </summary>
    private FacebookUser currentUser;

    /// <summary>
    /// OnFacebookLogin holds the callback from the latest LogInUser call and receives the login
    /// outcome; OnFriendsPhotosDownloaded fires when the photo chain ends.
    /// </summary>
    public Action<bool> OnFacebookLogin;
    public Action OnFriendsPhotosDownloaded;

    /// <summary>
    /// isFriendsListDownloaded becomes true only after the photo chain ends, not when the list
    /// arrives; isFriendsListDownloading stops a second friends request while one is pending.
    /// </summary>
    protected bool isFriendsListDownloaded = false;
    protected bool isFriendsListDownloading = false;

    #region Facebook InStore

    /// <summary>
    /// Link and image passed to the invite dialog in InviteFriends.
    /// </summary>
    private string AppLinkUrl = "https://fb.me/YOUR_APP_LINK_ID";
    private string AppImageUrl = "http://game-promo.example/promo.png";

    #endregion

    #region AccesMethods

    //used for getting friends and user name important
    public string GetUserNameFromFacebookId(string id)
    {
        // Returns an empty string both before the photo chain has finished and when no friend has
        // this id.
        if (IsFriendsListDownloaded())
        {
            FacebookUser facebookUser = facebookFriendsList.Find(x => x.userId == id);
            if (facebookUser != null)
            {
                return facebookUser.userName;
            }
        }

        return string.Empty;
    }

    public bool IsFriendsListDownloaded()
    {
        return isFriendsListDownloaded;
    }
    
    /// <summary>
    /// Returns the list instance itself, so callers see later additions.
    /// </summary>
    public List<FacebookUser> GetFriendsList()
    {
        return facebookFriendsList;
    }

    /// <summary>
    /// Unlike the guarded lookups, this searches whether or not downloading has finished, returning
    /// null when absent.
    /// </summary>
    public FacebookUser FindUserWithId( string id )
    {
        return facebookFriendsList.Find(x => x.userId == id);
    }

    public int GetFriendsNumber()
    {
        return facebookFriendsList.Count;
    }

    public Sprite GetCurrentUserPhoto()
    {
        return currentUser.userPhoto;
    }


    public Sprite GetFriendPhoto(string friendId)
    {
        if (IsFriendsListDownloaded())
        {
            FacebookUser facebookUser = facebookFriendsList.Find(x => x.userId == friendId);
            if (facebookUser == null)
            {
                return null;
            }
            return facebookUser.userPhoto;
        }
        return null;
    }

    /// <summary>
    /// Returns the friend after the given index, or null outside the list. -1 yields the first
    /// friend; with 3 friends, 1 gives index 2 and 2 gives null.
    /// </summary>
    public FacebookUser GetNextUser(int index)
    {
        int tempIndex = index + 1;

        if (tempIndex < 0 || tempIndex >= GetFriendsNumber())
        {
            return null;
        }

        return facebookFriendsList[tempIndex];
    }

    public FacebookUser GetCurrentUser()
    {
        return currentUser;
    }

    #endregion

    #region Initialization Methods

    /// <summary>
    /// If the SDK is already initialized, AfterFacebookInitialization is not called, so this Awake
    /// starts no automatic profile or friends fetch.
    /// </summary>
    private void Awake()
    {
        InitializeFacebookUsersVariables();
        InitializePermissions();
        
        if (!FB.IsInitialized)
        {
            FB.Init(AfterFacebookInitialization);
        }
    }

    /// <summary>
    /// Resets the list and user to empty values; isFriendsListDownloading is left as it was.
    /// </summary>
    protected void InitializeFacebookUsersVariables()
    {
        facebookFriendsList = new List<FacebookUser>();
        currentUser = new FacebookUser();

        isFriendsListDownloaded = false;
    }

    protected void InitializePermissions()
    {
        permissions = new List<string>() { "public_profile", "user_friends" };
    }

    #endregion

    #region Management Methods

    protected void AfterFacebookInitialization()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            // An existing logged-in session skips the login dialog and fetches the profile and
            // friends directly.
            if (IsUserLoggedIn())
            {
                OnFacebookLoginCompleted();
            }
        }
        else
        {
            Debug.Log("Facebook: Failed to Initialize");
        }
    }

    #endregion

    #region Login Methods

    public bool IsUserLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// Empty string when nobody is logged in.
    /// </summary>
    public string GetUserId()
    {
        if (!IsUserLoggedIn())
        {
            return string.Empty;
        }
        return AccessToken.CurrentAccessToken.UserId;
    }

    /// <summary>
    /// Does nothing when already logged in, so the given callback is neither stored nor called;
    /// otherwise it replaces any earlier callback.
    /// </summary>
    public void LogInUser(Action<bool> methodToCallOnSucces = null)
    {
        if (!IsUserLoggedIn())
        {
            OnFacebookLogin = methodToCallOnSucces;
            FB.LogInWithReadPermissions(permissions, AfterLoginResponse);
        }
    }

    public void InviteFriends()
    {
        // Opens only with an initialized SDK and a logged-in user; OnAppInviteCallback ignores the
        // result.
        if( FB.IsInitialized && FB.IsLoggedIn )
        {
            FB.Mobile.AppInvite(new Uri(AppLinkUrl),
                new Uri(AppImageUrl),
                OnAppInviteCallback);
        }
    }

    /// <summary>
    /// The stored callback also runs when login did not succeed, receiving false; the profile and
    /// friends fetch runs only on success.
    /// </summary>
    protected void AfterLoginResponse(ILoginResult result)
    {
        Debug.Log("Facebook login result: " + FB.IsLoggedIn);
        if (FB.IsLoggedIn)
        {
            Debug.Log("Facebook Id: " + AccessToken.CurrentAccessToken.UserId);
            OnFacebookLoginCompleted();
        }
        if (OnFacebookLogin != null)
        {
            SendCallbackOnUserLogin();
        }
    }

    #endregion

    #region Facebook Login Fulfillment Methods

    protected void OnFacebookLoginCompleted()
    {
        InitializeCurrentFacebookUser();
        GetFriends();
    }

    protected void SendCallbackOnUserLogin()
    {
        if (FB.IsLoggedIn)
        {
            OnFacebookLogin(true);
        }
        else
        {
            OnFacebookLogin(false);
        }
    }

    #endregion


    #region Current User Methods

    protected void InitializeCurrentFacebookUser()
    {
        // Requests id, name and a 200 by 200 picture for the logged-in user, delivered to
        // CurrentUserCallback.
        string query = "me?fields=id,name,picture.width(200).height(200)";
        FB.API(query, HttpMethod.GET, CurrentUserCallback);
    }

    protected void CurrentUserCallback(IGraphResult result)
    {
        // On error the earlier currentUser is kept and no photo download starts.
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            return;
        }

        IDictionary<string, object> dictionary = result.ResultDictionary;

        currentUser = FacebookUserDataParser.CreateFacebookUserFromGraphData(dictionary);
        // Its photo callback returns early in OnFacebookUserPhotoDownloaded, so this download
        // never advances the friends photo chain.
        DownloadUserPhoto(currentUser);
    }

    #endregion

    #region Friends Methods

    public void GetFriends()
    {
        // The guard is cleared only when a response without an error arrives; only the data array
        // of this one response, up to 100 friends, is read.
        if (!isFriendsListDownloading)
        {
            string query = "me/friends?fields=id,name,picture.width(200).height(200)&limit=100";
            FB.API(query, HttpMethod.GET, GetFriendsCallback);
            isFriendsListDownloading = true;
        }
    }

    protected void GetFriendsCallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            return;
        }
        isFriendsListDownloading = false;
        // The photo chain starts even if no data key was present; with an empty list it finishes
        // at once.
        DecodeFriendsListDataObjects(result);
        StartDownloadingUserFriendsPhotos();
    }

    protected void DecodeFriendsListDataObjects(IGraphResult result)
    {
        object friendsDataObject;
        if (result.ResultDictionary.TryGetValue("data", out friendsDataObject))
        {
            // The data entry is cast to a list of per-friend objects, each handed to the parser.
            List<object> friendsDataList = (List<object>)friendsDataObject;
            OnFriendsListReceived(friendsDataList);
        }
    }

    protected void OnFriendsListReceived(List<object> friendsDataList)
    {
        for (int i = 0; i < friendsDataList.Count; i++)
        {
            object friendData = friendsDataList[i];
            InitializeNewFriend(friendData);
        }
    }

    protected void InitializeNewFriend(object friendData)
    {
        FacebookUser newFriend = FacebookUserDataParser.CreateFacebookUserFromGraphData(friendData);

        // Friends already listed under the same userId are skipped, so repeated requests add only
        // new ones.
        if (FindUserWithId(newFriend.userId) == null)
        {
            facebookFriendsList.Add(newFriend);
        }   
    }

    #endregion

    #region DownloadPhotos

    /// <summary>
    /// Photos are fetched one at a time in list order, starting at index 0.
    /// </summary>
    protected void StartDownloadingUserFriendsPhotos()
    {
        if (facebookFriendsList.Count > 0)
        {
            DownloadUserPhotoWithIndex(0);
        }
        else
        {
            OnPhotosDownloadFinished();
        }
    }

    protected void DownloadUserPhotoWithIndex(int index)
    {
        FacebookUser facebookUser = facebookFriendsList[index];
        DownloadUserPhoto(facebookUser);
    }

    protected void DownloadUserPhoto(FacebookUser facebookUser)
    {
        // An existing photo completes synchronously, so cached entries advance the chain within
        // the same call.
        if (facebookUser.userPhoto == null)
        {
            FacebookPhotosDownloader.instance.DownloadPhotoForUser(facebookUser, OnFacebookUserPhotoDownloaded);
        }
        else
        {
            OnFacebookUserPhotoDownloaded(true, facebookUser);
        }
    }

    protected void OnFacebookUserPhotoDownloaded(bool result, FacebookUser facebookUser)
    {
        // Reference comparison singles out the current user's photo. The result flag is not
        // checked, so a failed download still moves on to the next friend.
        if (facebookUser == currentUser)
        {
            return;
        }
        DownloadPhotoForNextFriend(facebookUser);
    }

    protected void DownloadPhotoForNextFriend(FacebookUser facebookUser)
    {
        // With 3 friends, finishing index 1 gives next 2, which is downloaded; finishing index 2
        // gives 3, not below 3, so the chain ends. A user missing from the list (-1) also ends it.
        int foundIndex = facebookFriendsList.FindIndex(x => x.userId == facebookUser.userId);
        int nextIndex = foundIndex + 1;

        if (foundIndex != -1 && nextIndex < facebookFriendsList.Count)
        {
            DownloadUserPhotoWithIndex(nextIndex);
        }
        else
        {
            OnPhotosDownloadFinished();
        }
    }

    protected void OnPhotosDownloadFinished()
    {
        // Runs each time the chain ends, so every completed friends request sends the list to the
        // server again.
        isFriendsListDownloaded = true;
        Debug.Log("After Photos Downloaded");
        if (OnFriendsPhotosDownloaded != null)
        {
            OnFriendsPhotosDownloaded();
        }

        SendFacebookFriendsToServer fbFriendsToServer = new SendFacebookFriendsToServer();
        fbFriendsToServer.SendFriendsToServer();
        
    }

    #endregion

    #region FacebookInStore
    protected void OnAppInviteCallback(IAppInviteResult inviteResult)
    {
    }
    #endregion
}
