/*
 * Sets the x of the child "Panel" anchored position to the given offset and leaves y unchanged.
 * The panel is found on the first call and cached for later calls.
 */
using UnityEngine;

public class FriendsRecordNotificationPanelOffset : MonoBehaviour
{
    RectTransform panel;

    public void SetHorizontalOffset(float offset)
    {
        if (panel == null)
        {
            panel = transform.FindDeepChild("Panel").GetComponent<RectTransform>();
        }

        Vector2 currentPosition = panel.anchoredPosition;
        currentPosition.x = offset;
        panel.anchoredPosition = currentPosition;
    }
}
