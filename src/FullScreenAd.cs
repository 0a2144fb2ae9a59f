/*
 * Shows a full-screen ad overlay that survives scene loads, built from an AdJson handed to
 * SetAdJson. SetAdJson starts three sprite downloads through the shared requester. Each reply
 * arrives in OnMessageReceived, is matched back by its address, and triggers a check that shows
 * the ad once all three sprites are present and the active scene is the target one. A scene load
 * repeats that check; if the target scene is open but sprites are still missing, it starts a timer
 * that destroys the object if they have not arrived by then. The isActive flag is set only when
 * the appear animation finishes, and it gates every click and the Escape key; any close plays the
 * disappear animation, whose completion destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using LittleRequester;

public class FullScreenAd : MonoBehaviour, ILittleReceiver
{
    /// <summary>
    /// Holds the image addresses, target URL and name of the ad; it must be set before any download
    /// reply arrives, since OnMessageReceived compares replies against its fields.
    /// </summary>
    private AdJson jsonForAd;

    private Sprite CenterImageSprite;
    private Sprite PressedButtonSprite;
    private Sprite ReleasedButtonSprite;

    private Canvas mainAdCanvas;

    private Button closeButton;
    private Button centerImageButton;
    private Button backgroundButton;
    private Image closeButtonImage;
    private Image centerImage;

    private GameObject closeButtonObject;
    private GameObject centerImageObject;

    private AdsAnimationsController animationsController;

    /// <summary>
    /// True only between the end of the appear animation and the start of the disappear animation;
    /// every input handler ignores input while it is false.
    /// </summary>
    private bool isActive;

    /// <summary>
    /// Sorting order given to the canvas, so it draws above canvases with a lower order.
    /// </summary>
    private int canvasOrder = 100;

    /// <summary>
    /// The ad is shown only while the active scene has this name.
    /// </summary>
    private string sceneNameToApear = "MainMenu";

    private string closeButtonName = "FullScreenAdCloseButton";
    private string centerImageName = "FullScreenAdImage";
    private string backgroundName = "Background";

    /// <summary>
    /// Fraction of the screen-fitting scale kept for the center image, leaving a margin around it;
    /// see SetCenterImageEndScale.
    /// </summary>
    private float endScaleModifier = 0.9f;

    /// <summary>
    /// Seconds that WaitingToDestroyAd waits for missing sprites before removing the ad.
    /// </summary>
    private float maxTimeToDestroyAd = 5f;

    private void Awake()
    {
        // Kept across scene loads, so the ad can finish downloading and appear in a later scene.
        DontDestroyOnLoad(gameObject);

        // The order matters: references must be found before the canvas setup and the button
        // listeners use them.
        DefineConnections();
        InitializeCanvasState();
        InitializePressButtonsActions();
    }

    private void Update()
    {
        // Escape closes the ad; Unity also reports the Android back button as Escape. The close
        // happens only once the ad is active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseButtonClicked();
        }
    }

    public void SetAdJson(AdJson adJson)
    {
        // The json is stored before the downloads start, because their replies are matched against
        // its addresses.
        jsonForAd = adJson;
        DownloadAdImages();
    }

    #region SceneLoadedHandeling

    protected void DefineConnections()
    {
        mainAdCanvas = GetComponent<Canvas>();

        centerImageObject = transform.FindDeepChild(centerImageName).gameObject;
        closeButtonObject = transform.FindDeepChild(closeButtonName).gameObject;
        closeButton = closeButtonObject.GetComponent<Button>();
        closeButtonImage = closeButton.GetComponent<Image>();
        centerImage = centerImageObject.GetComponent<Image>();
        centerImageButton = centerImageObject.GetComponent<Button>();
        backgroundButton = gameObject.GetComponentFromNamedChild<Button>(backgroundName);

        animationsController = GetComponent<AdsAnimationsController>();

        // Unsubscribed in OnDestroy, so a destroyed ad no longer receives scene callbacks.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected void InitializeCanvasState()
    {
        mainAdCanvas.sortingOrder = canvasOrder;
        // Hidden at startup, before any sprite has downloaded.
        mainAdCanvas.enabled = false;
    }

    protected void InitializePressButtonsActions()
    {
        closeButton.onClick.AddListener(OnCloseButtonClicked);
        centerImageButton.onClick.AddListener(OnAdClicked);
        // Tapping the background outside the image also closes the ad.
        backgroundButton.onClick.AddListener(OnCloseButtonClicked);
    }


    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Covers the case where all sprites finished downloading while another scene was active.
        if (CanAdBeShow())
        {
            ShowCurrentAd();
        }
        else if (IsRoomToShowButSpritesNotLoaded())
        {
            // The target scene is open but sprites are still missing, so the downloads get a
            // limited time before the ad is dropped.
            StartCoroutine(WaitingToDestroyAd());
        }
    }

    protected bool IsRoomToShowButSpritesNotLoaded()
    {
        return SceneManager.GetActiveScene().name == sceneNameToApear && !AreAllSpritesDownloaded();
    }

    protected IEnumerator WaitingToDestroyAd()
    {
        yield return new WaitForSeconds(maxTimeToDestroyAd);

        // Checked again after the wait: if the sprites arrived meanwhile, or the ad is already
        // showing, the object is kept.
        if (!isActive && !AreAllSpritesDownloaded())
        {
            Destroy(gameObject);
        }
    }
    #endregion

    #region ImageDownloading
    protected void DownloadAdImages()
    {
        // All three requests go out at once. Replies may come back in any order, and each one
        // re-checks whether the ad can be shown.
        DownloadCenterImage();
        DownloadPressedButtonImage();
        DownloadReleasedButtonImage();
    }

    protected void DownloadCenterImage()
    {
        // The requester is found or created on first access.
        var networkRequester = LittleHttpNetworkRequester.instance;
        var request = new LittleRequest();
        request.sender = this;
        request.address = jsonForAd.AdImagePath;
        networkRequester.DownloadSprite(request);
    }

    protected void DownloadPressedButtonImage()
    {
        var networkRequester = LittleHttpNetworkRequester.instance;
        var request = new LittleRequest();
        request.sender = this;
        request.address = jsonForAd.ButtonPressed;
        networkRequester.DownloadSprite(request);
    }

    protected void DownloadReleasedButtonImage()
    {
        var networkRequester = LittleHttpNetworkRequester.instance;
        var request = new LittleRequest();
        request.sender = this;
        request.address = jsonForAd.ButtonReleased;
        networkRequester.DownloadSprite(request);
    }

    public void OnMessageReceived(LittleResponse response)
    {
        // Replies are routed by comparing the response address with each json field. A reply whose
        // address matches none of them is ignored; if two fields hold the same address, only the
        // first matching branch runs.
        if (response.address == jsonForAd.AdImagePath)
        {
            OnCenterSpriteReceived(response);
        }
        else if (response.address == jsonForAd.ButtonReleased)
        {
            OnReleaseButtonSpriteReceived(response);
        }
        else if (response.address == jsonForAd.ButtonPressed)
        {
            OnPressedButtonSpriteReceived(response);
        }
    }

    protected void OnCenterSpriteReceived(LittleResponse response)
    {
        // A failed download leaves this sprite null, so AreAllSpritesDownloaded stays false and
        // this reply cannot show the ad.
        if (IsSpriteResponseValid(response))
        {
            CenterImageSprite = response.sprite;
            centerImage.sprite = CenterImageSprite;
            // Sizes the image to the sprite's pixel size; the final on-screen size then comes from
            // the scale set in SetCenterImageEndScale.
            centerImage.SetNativeSize();  
        }

        // Called even when the download failed; the check then simply finds a sprite missing.
        CheckForAdFinalization();
    }

    protected void OnReleaseButtonSpriteReceived(LittleResponse response)
    {
        if (IsSpriteResponseValid(response))
        {
            ReleasedButtonSprite = response.sprite;
            closeButtonImage.sprite = ReleasedButtonSprite;
            closeButtonImage.SetNativeSize();
        }

        CheckForAdFinalization();
    }

    protected void OnPressedButtonSpriteReceived(LittleResponse response)
    {
        if (IsSpriteResponseValid(response))
        {
            PressedButtonSprite = response.sprite;
            // Button.spriteState is a struct, so it is copied, edited and assigned back for the
            // change to take effect.
            var spriteState = closeButton.spriteState;
            spriteState.pressedSprite = PressedButtonSprite;
            closeButton.spriteState = spriteState;
            closeButtonImage.SetNativeSize();
        }
        
        CheckForAdFinalization();
    }

    protected bool IsSpriteResponseValid(LittleResponse response)
    {
        return response.result && response.sprite != null;
    }

    protected void CheckForAdFinalization()
    {
        // The ad shows only on the reply that completes the sprite set while the target scene is
        // active; earlier replies do nothing here.
        if (CanAdBeShow())
        {
            ShowCurrentAd();
        }
    }

    protected bool CanAdBeShow()
    {
        return SceneManager.GetActiveScene().name == sceneNameToApear && AreAllSpritesDownloaded();
    }

    protected void ShowCurrentAd()
    {
        SetEndAdScales();
        // ApearingAnimationEnd is passed as the completion callback, and it marks the ad active.
        animationsController.PlayApearAnimation(ApearingAnimationEnd);
    }

    protected bool AreAllSpritesDownloaded()
    {
        return CenterImageSprite != null && PressedButtonSprite != null && ReleasedButtonSprite != null;
    }


    #endregion

    protected void SetEndAdScales()
    {
        SetCenterImageEndScale();
        SetCloseButtonEndScale();
    }

    protected void SetCenterImageEndScale()
    {
        // The texture rect is in pixels, and the smaller of the width and height ratios fits the
        // whole image on screen. For example, a 1080x1920 screen and a 540x1200 sprite give ratios
        // of 2 and 1.6, so min is 1.6 and the end scale is 1.6 * 0.9 = 1.44 on x and y. The z axis
        // becomes 0.9 as well.
        var spriteSize = CenterImageSprite.textureRect;
        var min = Mathf.Min(Camera.main.pixelWidth / spriteSize.width, Camera.main.pixelHeight /spriteSize.height);
        var endScale = new Vector3(min, min, 1) * endScaleModifier;

        var centerImgeRect = centerImageObject.GetComponent<RectTransform>();

        centerImgeRect.localScale = endScale;
    }
    
    private void SetCloseButtonEndScale()
    {
        // With the button's own scale at 1, its world scale equals the accumulated parent scale.
        // Assigning the reciprocal as the local scale brings its world scale back to 1; for
        // example, a world scale of 1.44 gives a local scale of about 0.694.
        var parentScale = (Vector2)closeButton.transform.lossyScale;
        var inverseScale = new Vector2(1.0f / parentScale.x, 1.0f / parentScale.y);
        closeButton.transform.localScale = inverseScale;
    }

    protected void ApearingAnimationEnd()
    {
        isActive = true;
    }

    protected void DisapearingAnimationEnd()
    {
        Destroy(gameObject);
    }

    protected void OnCloseButtonClicked()
    {
        // Input that comes before the appear animation finishes, or after closing has begun, is
        // ignored.
        if (!isActive)
        {
            return;
        }

        DisapearPanel();
    }

    protected void OnAdClicked()
    {
        if (!isActive)
        {
            return;
        }

        // Recorded as watched before the URL opens, so NetworkAdsManager skips this ad on later
        // runs.
        SaveCurrentAdAsWatched();
        Application.OpenURL(jsonForAd.AdUrl);
        DisapearPanel();
    }

    protected void SaveCurrentAdAsWatched()
    {
        // Uses whichever WatchedAdsSerializer is present (NetworkAdsManager adds one to its
        // object); if none exists, the click is not recorded.
        var serializer = FindObjectOfType<WatchedAdsSerializer>();

        if (serializer != null)
        {
            serializer.AddSeenAd(jsonForAd.AdName);
        }
    }

    protected void DisapearPanel()
    {
        animationsController.PlayDisapearAnimation(DisapearingAnimationEnd);
        // Cleared right away so further clicks during the disappear animation do nothing; the
        // object is destroyed from the animation's completion callback.
        isActive = false;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
