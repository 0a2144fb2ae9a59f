/*
 * Privacy menu that offers to withdraw consent or to open the privacy policy link held by Globals.
 * Withdrawing spawns the confirmation panel, tells Globals that consent is withheld and hides the
 * menu. Back also hides it, and OnEndAnimation destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class RODOPrivacyMenu : MonoBehaviour, IOnEndAnimation
{

    private Animator anim;
    private Globals globals;
    private AudioController audio;
    private UserPreferences userPrefernces;

    public void Awake()
    {
        anim = GetComponent<Animator>();
        globals = FindObjectOfType<Globals>();
        userPrefernces = FindObjectOfType<UserPreferences>();
        audio = FindObjectOfType<AudioController>();
    }

    public void OnClickCancelConsent()
    {
        audio.Play("snd_button", null, false, false);
        var prefab = Resources.Load<GameObject>("RODO_CancelConsent_Sucessfully");
        var instance = Instantiate(prefab);
        globals.OnRodoConsentWithhold();
        anim.SetTrigger("Hide");
    }

    public void OnClickPrivacy()
    {
        audio.Play("snd_button", null, false, false);
        // Hands the link to the platform, which usually opens it in the system browser.
        Application.OpenURL(globals.privacyPolicyLink);
    }

    public void OnBackAction()
    {
        audio.Play("snd_button", null, false, false);
        anim.SetTrigger("Hide");
    }

    public void OnEndAnimation()
    {
        Destroy(this.gameObject);
    }
}
