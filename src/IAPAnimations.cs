/*
 * Switches between the coin, SP and VIP shop panels by firing animator triggers from three
 * buttons. Each button is tied to one animator layer (0, 1, 2) and is identified by its label
 * text, read once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPAnimations : MonoBehaviour {
	
	Animator anim;
    private Button button;
    private string buttonName;

    // Use this for initialization
    private void Start()
    {
        anim = this.GetComponentInParent<Animator>();
        button = this.GetComponent<Button>();
        // The label is captured at start, so the comparisons below match only these exact strings;
        // a later change to the label text is not seen.
        buttonName = this.GetComponentInChildren<Text>().text;
        button.onClick.AddListener(OnButtonClick);

    }

    private void OnButtonClick()
    {
        if (buttonName == "MONETY")
        {
            var animStateInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (!animStateInfo.IsName("CoinIdle"))
            {
                // A trigger fires only when its layer is not in its idle state (CoinIdle, SPIdle,
                // VIPIdle) and the other two layers are not transitioning. The other triggers are
                // reset so that one queued by an earlier click cannot fire afterwards.
                if (!anim.IsInTransition(1) && !anim.IsInTransition(2))
                {
                    anim.SetTrigger("Coins");
                    anim.ResetTrigger("SP");
                    anim.ResetTrigger("VIP");
                }
            }
        }

        if (buttonName == "PUNKTY U.")
        {
            var animStateInfo = anim.GetCurrentAnimatorStateInfo(1);
            if (!animStateInfo.IsName("SPIdle"))
            {
                if (!anim.IsInTransition(0) && !anim.IsInTransition(2))
                {
                    anim.SetTrigger("SP");
                    anim.ResetTrigger("Coins");
                    anim.ResetTrigger("VIP");
                }
            }
        }

        if (buttonName == "V.I.P.")
        {
            var animStateInfo = anim.GetCurrentAnimatorStateInfo(2);
            if (!animStateInfo.IsName("VIPIdle"))
            {
                if (!anim.IsInTransition(0) && !anim.IsInTransition(1))
                {
                    anim.SetTrigger("VIP");
                    anim.ResetTrigger("SP");
                    anim.ResetTrigger("Coins");
                }
            }
        }
    }
}
