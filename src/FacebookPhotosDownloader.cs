/*
 * Downloads a user's profile picture from their photo URL, turns it into a Sprite stored on that
 * FacebookUser and reports the outcome through a callback. A lazily resolved singleton supplies
 * the MonoBehaviour that runs the download coroutine. The first access to instance reuses a
 * downloader found in the scene, or builds a new GameObject carrying the component and keeps it
 * across scene loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FacebookPhotosDownloader : MonoBehaviour
{
    #region singleton

    private static FacebookPhotosDownloader _instance;

    public static FacebookPhotosDownloader instance
    {
        get { return GetInstance(); }
        private set { _instance = value; }
    }

    private static FacebookPhotosDownloader GetInstance()
    {
        if (_instance == null)
        {
            FindOrCreateInstance();
        }

        return _instance;
    }

    private static void FindOrCreateInstance()
    {
        FacebookPhotosDownloader _fpd = FindObjectOfType<FacebookPhotosDownloader>();
        if (_fpd != null)
        {
            _instance = _fpd;
        }
        else
        {
            CreateNewFacebookPhotosDownloader();
        }
    }

    private static void CreateNewFacebookPhotosDownloader()
    {
        Debug.Log("Creating new FPD");
        GameObject _newFpdGameobject = new GameObject("FacebookPhotosDownloader");
        FacebookPhotosDownloader _fpd = _newFpdGameobject.AddComponent<FacebookPhotosDownloader>();
        // A downloader created here survives scene changes, so downloads started on it are not cut
        // off when a scene unloads.
        DontDestroyOnLoad(_newFpdGameobject);
        _instance = _fpd;
    }

    #endregion

    /// <summary>
    /// Null users and empty photo URLs are logged and reported as failed at once.
    /// </summary>
    public void DownloadPhotoForUser(FacebookUser facebookUser, Action<bool, FacebookUser> callback)
    {
        if (facebookUser != null && facebookUser.userPhotoUrl != string.Empty)
        {
            StartCoroutine(LoadPhotoFromURLEnumerator(facebookUser, callback));
        }
        else
        {
            Debug.Log("Received User is Null or have no photo url");
            callback(false, facebookUser);
        }
    }

    private IEnumerator LoadPhotoFromURLEnumerator(FacebookUser facebookUser, Action<bool, FacebookUser> callback)
    {
        WWW www = new WWW(facebookUser.userPhotoUrl);
        yield return www;
        bool success = false;

        // A null error means the request succeeded; on error no sprite is made and the callback
        // receives false with the user unchanged.
        if (www.error == null)
        {
            // The sprite spans the whole downloaded texture, with its pivot at the center.
            Sprite tempUserImageSprite = Sprite.Create(www.texture,
                new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            facebookUser.userPhoto = tempUserImageSprite;
            success = true;
        }

        callback.Invoke(success, facebookUser);
    }
}
