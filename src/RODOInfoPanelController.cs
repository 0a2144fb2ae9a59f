/*
 * Drives the two-step consent info panel. Awake caches the scene controllers, fills the main text
 * from the language controller and schedules the Appear animation one second later. The first
 * agree press moves to the second agreement and updates the counter. The second press saves
 * acceptance, notifies Globals and plays Disappear. Disagreeing quits the application, and
 * OnEndAnimation destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RODOInfoPanelController : MonoBehaviour, IOnEndAnimation
{
    private LanguageController languageController;
    private AudioController audioController;
    private UserPreferences userPreferences;
    private Globals globals;
    /// <summary>
    /// Agreement page shown, 1 or 2; the first agree press moves it to 2 and the second completes
    /// consent.
    /// </summary>
    private int currentAgreement = 1;

    void Awake()
    {
        languageController = FindObjectOfType<LanguageController>();
        audioController = FindObjectOfType<AudioController>();
        userPreferences = FindObjectOfType<UserPreferences>();
        globals = FindObjectOfType<Globals>();
        StartCoroutine(WaitToAppearPanel());

        SetMainText();
    }

    IEnumerator WaitToAppearPanel()
    {
        yield return new WaitForSeconds(1);
        GetComponent<Animator>().SetTrigger("Appear");
    }

    void SetMainText()
    {
        Text mainTextComponent = transform.FindDeepChild("MainTextField").GetComponent<Text>();
        mainTextComponent.text = languageController.GetRichString("RODO_InfoPanel_MainText");
    }

    public void OnAgreeButtonPressed()
    {
        audioController.Play("snd_button", null, false, false);
        if (currentAgreement == 1)
        {
            currentAgreement = 2;
            this.transform.FindDeepChild("AgreementTextGroup").GetComponent<Animator>().SetTrigger("Next");
            ChangeAgreementCounter();
        }
        else if (currentAgreement == 2)
        {
            userPreferences.playerData.RODOAccepted = true;
            userPreferences.Save(false);

            globals.OnRodoAccepted();

            GetComponent<Animator>().SetTrigger("Disappear");
        }
    }

    public void OnDisagreeButtonPressed()
    {
        audioController.Play("snd_button", null, false, false);
        // Declining ends the app; Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }

    public void OnBackAction()
    {
        // not action needed
    }

    public void ChangeAgreementCounter()
    {
        transform.FindDeepChild("Counter").GetComponent<Text>().text = "2 / 2";
    }

    public void OnEndAnimation()
    {
        Destroy(this.gameObject);
    }

}
