/*
 * Looks up a Camera in Start; nothing else is done.
 */
using UnityEngine;

public class PrizesBGSize : MonoBehaviour
{
    void Start()
    {
        Camera camera = FindObjectOfType<Camera>();

    }

    void LateUpdate()
    {

    }
}
