/*
 * Starts a crowd member's animation after a random 1–5 second delay at a random speed between 0.8
 * and 1.5, so crowd members don't move in step. Any exception from setting the speed or the
 * trigger is caught and logged, so it does not escape the coroutine.
 */
using System.Collections;
using UnityEngine;

public class CrowdAnimationController : MonoBehaviour
{
    private Animator animator;
    private float minimalTimeToStartCrowdAnimation = 1.0f;
    private float maximalTimeToStartCrowdAnimation = 5.0f;

    void Start()
    {
        animator = GetComponent<Animator>();
        StartCoroutine(StartCrowdAnimation());
    }

    IEnumerator StartCrowdAnimation()
    {
        float timeToStartAnimation = Random.Range(minimalTimeToStartCrowdAnimation, maximalTimeToStartCrowdAnimation);

        yield return new WaitForSeconds(timeToStartAnimation);
        try
        {
            animator.speed = Random.Range(0.8f, 1.5f);
            animator.SetTrigger("StartAnimation");

        }
        catch
        {
            Debug.Log("Crowd Animator have no StartAnimation trigger");
        }
        
    }
}
