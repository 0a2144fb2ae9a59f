/*
 * Panel whose close and unlock-all actions both trigger its Disapear animation; isActive lets only
 * the first of them take effect, and OnDisapearAnimationDestroy removes the object.
 */
using UnityEngine;

public class UnlockSkiHillsController : MonoBehaviour
{
    private bool isActive = true;

    public void OnCloseButtonPressed()
    {
        if (isActive == false)
            return;

        isActive = false;
        GetComponent<Animator>().SetTrigger("Disapear");
    }

    public void OnDisapearAnimationDestroy()
    {
        Destroy(gameObject);
    }

    public void OnUnlockAllHills()
    {
        if (isActive == false)
            return;

        isActive = false;

        GetComponent<Animator>().SetTrigger("Disapear");
    }
}
