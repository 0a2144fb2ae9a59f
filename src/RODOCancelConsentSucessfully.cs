/*
 * Confirms a withdrawn consent: on start it clears and saves the consent flag, waits one second,
 * spawns the consent info panel again and triggers its own Hide animation, and OnEndAnimation
 * destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RODOCancelConsentSucessfully : MonoBehaviour, IOnEndAnimation
{
    private Animator anim;
    private UserPreferences userPreferences;
    private float waitSeconds = 1f;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        userPreferences = FindObjectOfType<UserPreferences>();
    }

    void Start()
    {
        StartCoroutine(ShowRODO());
    }

    IEnumerator ShowRODO()
    {
        userPreferences.playerData.RODOAccepted = false;
        userPreferences.Save(false);
        // Saving happens before the delay, so the withdrawal is already stored even if this object
        // is gone before the info panel appears.
        yield return new WaitForSeconds(waitSeconds);
        var prefab = Resources.Load<GameObject>("RODO_Info");
        var instance = Instantiate(prefab);
        anim.SetTrigger("Hide");
    }

    public void OnEndAnimation()
    {
        Destroy(this.gameObject);
    }

    public void OnBackAction()
    {
        // no action needed
    }

}
