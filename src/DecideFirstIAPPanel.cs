/*
 * For Polish, Awake swaps the active and inactive headers by renaming and toggling them.
 * DecideStartPanel sets the parent animator's "Start" parameter to 0, 1 or 2 for coin, skill or
 * VIP.
 */
using UnityEngine;

public class DecideFirstIAPPanel : MonoBehaviour {
    
    Animator anim;
    
    LanguageController lang;
    UserPreferences uPrefs;
    GameObject withVIP;
    GameObject withoutVIP;

    void Awake() {
        lang = GameObject.FindObjectOfType<LanguageController>();
        uPrefs = GameObject.FindObjectOfType<UserPreferences>();
        
        if(lang.userLanguageString == "Polish") {
            withoutVIP = transform.Find("Header").gameObject;
            withVIP = transform.Find("HeaderInactive").gameObject;
        
            withoutVIP.name = "HeaderInactive";
            withoutVIP.SetActive(false);
            withVIP.name = "Header";
            withVIP.SetActive(true);
            
            anim = GetComponentInParent<Animator>();
            // Rebind makes the animator resolve its bindings again against the renamed objects.
            anim.Rebind();
        }
    }
    
    public void DecideStartPanel(IAPPanel panel = IAPPanel.COIN) {
        anim = GetComponentInParent<Animator>();

        // Any other panel value leaves "Start" unchanged.
        if (panel == IAPPanel.COIN) {
            anim.SetFloat("Start", 0);
        }
        if (panel == IAPPanel.SKILL) {   
            anim.SetFloat("Start", 1);
        }
        if (panel == IAPPanel.VIP) {                      
            anim.SetFloat("Start", 2);
        }
    }
}
