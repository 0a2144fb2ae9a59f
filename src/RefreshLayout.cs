/*
 * Forces a layout rebuild once at the end of the first frame, and again whenever Refresh is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RefreshLayout : MonoBehaviour {

    // Use this for initialization
    IEnumerator Start () {
        yield return new WaitForEndOfFrame();
        Refresh();
	}
	
    public void Refresh()
    {
        // Canvases are updated first so the rebuild is marked against current sizes.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }
}
