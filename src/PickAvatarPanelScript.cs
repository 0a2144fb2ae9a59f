/*
 * Fills this scroll view's first child with ten avatar grid elements loaded from Resources on
 * Start, and reads horizontal scroll speed each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickAvatarPanelScript : MonoBehaviour
{
    private Transform gridTransform;
    private ScrollRect scrollRect;
    private float clippingThreshold = 100f;


    // Use this for initialization
    void Start()
    {
        DefineConnections();
        InitializeAvatarsGrid();
    }

    // Update is called once per frame
    void Update()
    {
        ManageScrolling();
    }

    private void ManageScrolling()
    {
        if (Mathf.Abs(scrollRect.velocity.x) < clippingThreshold)
        {
        }
    }

    private void InitializeAvatarsGrid()
    {
        Object g;
        // The element count is fixed here rather than taken from data.
        int itemsNumber = 10;
        for (int i = 0; i < itemsNumber; ++i)
        {
            g = (GameObject)Instantiate(Resources.Load("PickAvatarPanel/PickAvatarGridElement"));
            GameObject avatar = g as GameObject;
            // Each element becomes a child of the grid container, in creation order.
            avatar.transform.SetParent(gridTransform);
        }
    }

    private void DefineConnections()
    {
        // Assumes the grid container is this object's first child; GetChild(0) fails without one.
        GameObject avatarsContainer = transform.GetChild(0).gameObject;
        gridTransform = avatarsContainer.GetComponent<Transform>();
        scrollRect = GetComponent<ScrollRect>();
    }
}
