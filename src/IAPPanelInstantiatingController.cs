/*
 * Shows the skill-points panel by setting the SP trigger and clearing any set Coins and VIP
 * triggers.
 */
using UnityEngine;

public class IAPPanelInstantiatingController : MonoBehaviour
{

    public Animator animator;

    public void ShowSkillPointsIAP()
    {
        animator.SetTrigger("SP");
        animator.ResetTrigger("Coins");
        animator.ResetTrigger("VIP");
    }

}
