/*
 * Starts a coroutine on Start that yields one frame and then ends.
 */
using UnityEngine;
using System.Collections;

public class GenerateBotDataTest : MonoBehaviour {

    // Use this for initialization
    void Start() {
        StartCoroutine(MyCoroutine());
    }

    IEnumerator MyCoroutine() {

        yield return 0;

        StopCoroutine(MyCoroutine());
    }
}
