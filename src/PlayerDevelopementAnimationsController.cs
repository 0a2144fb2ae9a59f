/*
 * Plays a purchase animation on a Spine character whenever any code raises the static purchase
 * event through Rise, then returns to the looping idle animation. Each enabled instance subscribes
 * in OnEnable. It unsubscribes in OnDisable, where it also snaps back to idle.
 */
using System;
using Spine.Unity;
using UnityEngine;

public class PlayerDevelopementAnimationsController : MonoBehaviour
{
    [SpineAnimation()]
    public string idleAnimation;

    [SpineAnimation()]
    public string epicPartPurchedAnimation;

    [SpineAnimation()]
    public string normalPartPurchedAnimation;

    /// <summary>
    /// Static, so Rise reaches every enabled instance without a reference to any of them; OnDisable
    /// removes each subscriber so a disabled component is no longer called.
    /// </summary>
    static private Action<bool> OnEquipementPartPurched;

    static public void Register(Action<bool> onEquipementAction)
    {
        OnEquipementPartPurched += onEquipementAction;
    }

    static public void Unregister(Action<bool> onEquipementAction)
    {
        OnEquipementPartPurched -= onEquipementAction;
    }

    static public void Rise(bool isEpic)
    {
        if (OnEquipementPartPurched != null)
        {
            OnEquipementPartPurched(isEpic);
        }
    }

    void OnEnable()
    {
        Register(OnEquipementPurchedAnimation);
    }

    void OnDisable()
    {
        Unregister(OnEquipementPurchedAnimation);

        var spineAnimation = GetComponent<JumperSpineAnimationsController>();

        if (spineAnimation != null)
        {
            spineAnimation.PlayAnimation(this.idleAnimation, true);
        }
    }

    void OnEquipementPurchedAnimation(bool isEpic)
    {
        var spineAnimation = GetComponent<JumperSpineAnimationsController>();

        if (spineAnimation != null)
        {
            var animation = isEpic ? epicPartPurchedAnimation : normalPartPurchedAnimation;

            spineAnimation.PlayAnimation(animation, false);
            // Queued after the one-shot purchase animation so the character loops idle once that
            // animation finishes.
            spineAnimation.AddAnimation(idleAnimation, true);
        }
    }
}
