/*
 * Drives the options menu panel. Start runs three steps in order: it resolves references, hides
 * the Facebook button unless the device language is Polish, and reopens the panel if the shared
 * Globals flag backToOptions is set. Each button handler plays the click sound and then does one
 * thing: it toggles sound or music through AudioController, opens a link stored in Globals, or
 * loads a scene through LoadingCanvasController. Registering with globals.backManager goes with
 * showing the panel, and OnBackAction unregisters and fades it out. On Android, Java calls over
 * JNI check whether the Facebook app is installed and read its version.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Options : MonoBehaviour,IBackAction {
    /// <summary>
    /// These are paired on/off images for each channel. DeactivateOnButtons reads the alpha of the
    /// Off images to decide which On images to hide.
    /// </summary>
    public Image soundImageOn;
    public Image soundImageOff;
    public Image musicImageOn;
    public Image musicImageOff;

    private AudioController audioController;

    private Globals globals;

    private CanvasPanelAnimation panelAnimation;
    private GameObject facebook;
    private GameObject rateApp;
    private SelfDeactivate selfDeactivate;
    private LoadingCanvasController loadingCanvasController;

    /// <summary>
    /// This is the child name that FindDeepChild searches for under this transform in
    /// CreateDependecies.
    /// </summary>
    private string facebookTransformName = "Facebook";

    /// <summary>
    /// The order matters: SetPanelAspectForLanguage uses facebook and CheckForBackToOptions uses
    /// globals, and CreateDependecies sets both.
    /// </summary>
    private void Start() {
        CreateDependecies();
        SetPanelAspectForLanguage();
        CheckForBackToOptions();
    }

    protected void CreateDependecies()
    {
        selfDeactivate = GetComponent<SelfDeactivate>();
        audioController = FindObjectOfType<AudioController>();
        globals = FindObjectOfType<Globals>();
        panelAnimation = GetComponent<CanvasPanelAnimation>();
        Transform facebookTransform = transform.FindDeepChild(facebookTransformName);
        facebook = facebookTransform.gameObject;
        // The canvas is found by object name. GameObject.Find only returns active objects, so
        // LoadingCanvas must be active when Start runs.
        loadingCanvasController = GameObject.Find("LoadingCanvas").GetComponent<LoadingCanvasController>();
    }

    protected void SetPanelAspectForLanguage() {
        // The Facebook button is hidden for every system language except Polish.
        if (GameLanguage.GetSystemLanguageForDevice() != SystemLanguage.Polish) {
            facebook.SetActive(false);
        }
    }

    protected void CheckForBackToOptions() {
        // OnChangeNickButton sets this flag before leaving for the avatar scene. Clearing it here
        // makes the panel reopen only once after coming back.
        if (globals.backToOptions)
        {
            globals.backManager.RegisterObject(this);
            FadeIn();
            globals.backToOptions = false;
        }
    }


    public void SoundOnOff() {
        FindObjectOfType<AudioController>().Play("snd_button");
        // The toggle uses the reference cached in CreateDependecies, while the click sound uses a
        // fresh FindObjectOfType lookup.
        audioController.EnableDisableAllSounds();
    }

    public void MusicOnOff() {
        FindObjectOfType<AudioController>().Play("snd_button");
        audioController.EnableDisableMusic();
    }

    public void OnPrivatePolicyButton() {
        FindObjectOfType<AudioController>().Play("snd_button");
        // The prefab is loaded by name from a Resources folder. The spawned instance is not kept.
        GameObject client = Resources.Load<GameObject>("RODO_Privacy_Menu");
        GameObject created = Instantiate(client);
    }

    public void OnOurFacebookButton() {
        FindObjectOfType<AudioController>().Play("snd_button");
        // The && stops early, so the JNI package scan only runs on Android. If the app is missing,
        // or on any other platform, the fan page link opens in the browser.
        if (Application.platform == RuntimePlatform.Android && checkPackageAppIsPresent("com.facebook.katana"))
        {
            int fbVersion = GetFacebookApplicationVersion();
            string fbPath = string.Empty;

            // A versionCode of 3002850 or higher uses the facewebmodal deep link that wraps the
            // page link. Lower versions, including the -1 returned when the lookup fails, use
            // globals.fbFanpageApplication. For example, 3002849 takes the else branch.
            if (fbVersion >= 3002850)
            {
                fbPath = "fb://facewebmodal/f?href=" + globals.fbFanpageLink;
            }
            else
            {
                fbPath = globals.fbFanpageApplication;
            }

            Application.OpenURL(fbPath);
        }
        else
        {
            Application.OpenURL(globals.fbFanpageLink);
        }
    }

    public void OnRateAppButton() {
        FindObjectOfType<AudioController>().Play("snd_button");
        // WindowsEditor is grouped with Android, so testing in the editor opens the Android link.
        // Every other platform gets the iOS link.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
            Application.OpenURL(globals.rateAppLink_Android);
        } else {
            Application.OpenURL(globals.rateAppLink_iOS);
        }
    }

    public void OurGamesButton()
    {
        FindObjectOfType<AudioController>().Play("snd_button");
        Application.OpenURL(globals.ourGamesLink);
    }

    public void OnChangeNickButton() {

        FindObjectOfType<AudioController>().Play("snd_button");
        // The flag is set before the scene load so that CheckForBackToOptions reopens this panel
        // on return. If no loader is found, the flag stays set but no scene change happens.
        globals.backToOptions = true;
        var loader = FindObjectOfType<LoadingCanvasController>();
        if (loader != null) {
            loader.StartLoadingCanvasAnimation("SelectAvatarAndNicknameScene");
        }
        
    }

    public void OnTutorialButton()
    {
        // Unlike the other handlers, this one plays no click sound and uses the LoadingCanvas
        // reference cached in CreateDependecies.
        loadingCanvasController.StartLoadingCanvasAnimation("TutorialScene");
    }

    /// <summary>
    /// The method walks the full installed-package list through JNI and compares each packageName.
    /// It returns true at the first match and false if none match. It needs the Android runtime,
    /// which is why callers check the platform first.
    /// </summary>
    private bool checkPackageAppIsPresent(string package)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject installedPackages = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);

        int size = installedPackages.Call<int>("size");
        for (int i = 0; i < size; i++)
        {
            AndroidJavaObject jo = installedPackages.Call<AndroidJavaObject>("get", i);
            string pn = jo.Get<string>("packageName");
            if (pn.CompareTo(package) == 0)
                return true;
        }

        return false;
    }

    private int GetFacebookApplicationVersion()
    {
        // Any exception from the JNI lookup is caught, for example when the package is not
        // installed. The method then returns -1, which sends OnOurFacebookButton to the fallback
        // link.
        try
        {
            //Facebook Version Setup
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject pName = pm.Call<AndroidJavaObject>("getPackageInfo", "com.facebook.katana", 0);
            int appVersion = pName.Get<int>("versionCode");  

            return appVersion;
        }
        catch
        {
            Debug.Log("InvalidFBVersionCode");
            return -1;
        }

    }

    /// <summary>
    /// An Off image counts as active only when its alpha is exactly 1. In that case the matching On
    /// image is made fully transparent, so only one image of each pair stays visible.
    /// </summary>
    private void DeactivateOnButtons()
    {
        if (musicImageOff.color.a == 1)
        {
            var imageMusicOnColor = musicImageOn.color;
            imageMusicOnColor.a = 0;
            musicImageOn.color = imageMusicOnColor;
        }

        if (soundImageOff.color.a == 1)
        {
            var imageSoundOnColor = soundImageOn.color;
            imageSoundOnColor.a = 0;
            soundImageOn.color = imageSoundOnColor;
        }
    }

    /// <summary>
    /// This is the IBackAction handler. It fixes up the toggle images, stops receiving back
    /// actions, and fades the panel out with the same timing arguments as FadeIn.
    /// </summary>
    public void OnBackAction()
    {
        DeactivateOnButtons();
        globals.backManager.UnregisterObject(this);
        panelAnimation.FadeOut(0.1f,0.35f);
    }


    /// <summary>
    /// This is the public way to show the panel. Registering first lets the back manager close it
    /// later through OnBackAction.
    /// </summary>
    public void FadeIn() {
        globals.backManager.RegisterObject(this);
        panelAnimation.FadeIn(0.1f,0.35f);
    }
}
