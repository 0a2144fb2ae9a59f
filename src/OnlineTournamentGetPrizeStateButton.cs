/*
 * Binds the given action to the child Button's click, first removing all earlier listeners so
 * repeated calls never stack callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnlineTournamentGetPrizeStateButton : MonoBehaviour
{
    public void SetOnButtonPressedAction(UnityAction action)
    {
        Button buttonComp = GetComponentInChildren<Button>();
        buttonComp.onClick.RemoveAllListeners();
        buttonComp.onClick.AddListener(action);
    }
}
