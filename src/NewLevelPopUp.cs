/*
 * Popup shown on a character level-up. Start fills the level texts from the jumper data and the
 * prize texts from Globals.playerExpInfo, then clears that info. It stops all sounds, plays the
 * level sound after 0.7 seconds and replays a Spine shine animation every four seconds. A click or
 * back action fires the animator's FadeOut trigger once the layer 0 state is Idle2, and
 * EndAnimation invokes OnPanelDestroy and destroys the popup. The popup registers with the back
 * manager in Awake and unregisters in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using System;

public class NewLevelPopUp : MonoBehaviour, IBackAction
{
    [Header("Zawartosc Panelu")]
    [SerializeField]
    private Text bigLevelText;
    [SerializeField]
    private Text smallLevelText;
    [SerializeField]
    private Text gemsPrizeText;
    [SerializeField]
    private Text coinsPrizeText;

    private SkeletonGraphic spineAnimation;

    public Action OnPanelDestroy;

    void Awake()
    {
        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

    void Start()
    {
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        spineAnimation = transform.FindDeepChild("CircleShine_SpineAnimation").GetComponent<SkeletonGraphic>();

        bigLevelText.text = userPreferences.playerData.jumperData.characterLevel.ToString();
        // Repeats the big text with an exclamation mark, so level 7 shows "7" and "7!".
        smallLevelText.text = bigLevelText.text + "!";
        
        // Both prizes are read before clearData runs below; the gems text shows
        // playerExpInfo.levelGained.
        coinsPrizeText.text = "+" + Singleton<Globals>.instance.playerExpInfo.moneyGainedFromLevel.ToString();
        gemsPrizeText.text = "+" + Singleton<Globals>.instance.playerExpInfo.levelGained.ToString();

        // Cleared only after the texts have copied the values.
        Singleton<Globals>.instance.playerExpInfo.clearData();

        StartCoroutine(PlaySoundOnStart());
        StartCoroutine(PlayCircleShineAnimation());
    }

    protected IEnumerator PlaySoundOnStart()
    {
        FindObjectOfType<AudioController>().StopAllSounds();
        yield return new WaitForSeconds(0.7f);
        FindObjectOfType<AudioController>().Play("new_level");
    }

    /// <summary>
    /// OnPanelDestroy is invoked before the object is destroyed, and only when a handler is
    /// attached.
    /// </summary>
    public void EndAnimation()
    {
        if(OnPanelDestroy != null)
        {
            OnPanelDestroy();
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The fade starts only from the Idle2 state, so a click during the intro only plays the button
    /// sound.
    /// </summary>
    public void OnButtonClick()
    {
        if(GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle2"))
        {
            GetComponent<Animator>().SetTrigger("FadeOut");
        }
        FindObjectOfType<AudioController>().Play("snd_button");
    }

    public void OnBackAction()
    {
        OnButtonClick();
    }

    /// <summary>
    /// Pairs with the registration in Awake.
    /// </summary>
    void OnDisable()
    {
        Singleton<Globals>.instance.backManager.UnregisterObject(this);
    }

    /// <summary>
    /// Plays the shine once per pass (loop flag false) and restarts it every 4 seconds for as long
    /// as the coroutine runs.
    /// </summary>
    IEnumerator PlayCircleShineAnimation()
    {
        while (true)
        {
            spineAnimation.AnimationState.SetAnimation(0, "animation", false);
            yield return new WaitForSeconds(4.0f);
        }
    }
}
