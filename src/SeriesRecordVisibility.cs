using UnityEngine;

/// <summary>
/// Turns children on or off as the renderer becomes visible or not. The list includes this object's
/// own transform, so it gets deactivated too.
/// </summary>
public class SeriesRecordVisibility : MonoBehaviour {
    private void OnBecameVisible()
    {
        Debug.Log("visible");
        foreach (Transform child in GetComponentsInChildren<Transform>()){
            child.gameObject.SetActive(true);
        }
    }

    private void OnBecameInvisible()
    {
        Debug.Log("invisible");
        foreach (Transform child in GetComponentsInChildren<Transform>())
        {
            child.gameObject.SetActive(false);
        }
    }
}
