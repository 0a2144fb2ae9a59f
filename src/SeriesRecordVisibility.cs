using UnityEngine;

/// <summary>
/// Turns children on or off as the renderer becomes visible or not. The list includes this object's
/// own transform, which is skipped so it stays active.
/// </summary>
public class SeriesRecordVisibility : MonoBehaviour {
    private void OnBecameVisible()
    {
        Debug.Log("visible");
        foreach (Transform child in GetComponentsInChildren<Transform>(true)){
            child.gameObject.SetActive(true);
        }
    }

    private void OnBecameInvisible()
    {
        Debug.Log("invisible");
        foreach (Transform child in GetComponentsInChildren<Transform>())
        {
            if (child == transform) continue;
            child.gameObject.SetActive(false);
        }
    }
}
