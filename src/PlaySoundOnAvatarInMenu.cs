using UnityEngine;

/// <summary>
/// Script plays sound when snowy man will appear on screen. 
/// </summary>
public class PlaySoundOnAvatarInMenu : MonoBehaviour {

    /// <summary>
    /// The sound plays once, when this object first becomes active in the menu.
    /// </summary>
    private void Start () {
        AudioController audioController = FindObjectOfType<AudioController>();
        audioController.Play("add_points", null, true, false);
    }
}
