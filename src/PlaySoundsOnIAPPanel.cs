/*
 * Plays fixed named clips through the shared AudioController: one when the panel starts, and two
 * others on request for swipes and buttons.
 */
using UnityEngine;

public class PlaySoundsOnIAPPanel : MonoBehaviour
{
    void Start()
    {
        Singleton<AudioController>.instance.Play("money_end");
    }

    public void PlaySwipeSound()
    {
        Singleton<AudioController>.instance.Play("button_and_swipe");
    }

    public void PlayButtonSound()
    {
        Singleton<AudioController>.instance.Play("snd_button");
    }
}
