using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A main menu overlay button (career, rivalry, chests): fades its active look in and out and shows the
/// badge count of the MainMenuNoticationsInterface on the same object.
/// </summary>
public class OverlayButtonAnimator : MonoBehaviour, IMainMenuNotificator
{
    public float animationTime = 0.3f;

    public Image activeImage;
    public GameObject notification;
    public Text notificationNumber;

    private float activeProgress;
    private MainMenuNoticationsInterface buttonNotifications;

    private void Start()
    {
        buttonNotifications = GetComponent<MainMenuNoticationsInterface>();
        if (buttonNotifications != null)
        {
            buttonNotifications.InitializeNotifications(this);
        }
    }

    public void SetToActive()
    {
        iTween.Stop(gameObject);
        SetActiveProgress(1f);
    }

    /// <summary>
    /// Pressing the button also tells its notifications, e.g. the chests badge is cleared.
    /// </summary>
    public void AnimateToActive()
    {
        AnimateActiveProgress(1f);
        if (buttonNotifications != null)
        {
            buttonNotifications.OnTargetButtonPressed(this);
        }
    }

    public void AnimateToInactive()
    {
        AnimateActiveProgress(0f);
    }

    private void AnimateActiveProgress(float to)
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", activeProgress, "to", to, "time", animationTime, "onupdate", "SetActiveProgress"));
    }

    private void SetActiveProgress(float progress)
    {
        activeProgress = progress;
        if (activeImage != null)
        {
            Color color = activeImage.color;
            color.a = progress;
            activeImage.color = color;
        }
    }

    public void SetNotifications(int value)
    {
        SetNumberOnNotification(value);
    }

    /// <summary>
    /// The badge shows only for a count above 0.
    /// </summary>
    public void SetNumberOnNotification(int value)
    {
        if (notification != null)
        {
            notification.SetActive(value > 0);
        }
        if (notificationNumber != null)
        {
            notificationNumber.text = value.ToString();
        }
    }

    public void DiscardNotifications()
    {
        SetNumberOnNotification(0);
    }
}
