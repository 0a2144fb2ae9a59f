/*
 * Lets a ContentSizeFitter size this RectTransform until its width stops changing, then freezes
 * that size and disables the fitter. A coroutine started in Start samples the rect at the end of
 * each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisableContentSizeFitter : MonoBehaviour
{
	void Start () 
    {
        StartCoroutine("disableCSF");
	}

    IEnumerator disableCSF()
    {
        // -1 never equals a real width, so the first frame cannot end the loop; widths 0, 240, 240
        // stop on the third frame at 240.
        float oldHeight = -1;
        float oldWidth = -1;

        RectTransform rt = GetComponent<RectTransform>();
        ContentSizeFitter csf = GetComponent<ContentSizeFitter>();

        while (csf.enabled)
        {
            float height = rt.rect.height;
            float width = rt.rect.width;

            if (width == oldWidth)
            {
                csf.enabled = false;
                rt.sizeDelta = new Vector2(width, height);
                StopCoroutine("disableCSF");
            }

            oldWidth = width;
            oldHeight = height;

            yield return new WaitForEndOfFrame();
        }
    }
}
