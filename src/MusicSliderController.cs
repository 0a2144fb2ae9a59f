/*
 * Music on/off switch that keeps its state in the player preferences and mirrors it in the
 * animator's Enabled flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicSliderController : SliderController
{
    public Image musicOn;

    protected override void SetInitialState()
    {
        UserPreferences userPref = FindObjectOfType<UserPreferences>();

        if (userPref == null)
            return;

        anim.SetBool("Enabled", userPref.playerData.music);
    }

    protected override void OnValueChange()
    {
        UserPreferences userPref = FindObjectOfType<UserPreferences>();
        AudioController audioCntrl = FindObjectOfType<AudioController>();

        if (userPref == null)
            return;


        // Each change flips the stored flag rather than reading the slider value, saves it and
        // tells the audio controller. The musicOn image is made opaque if it was fully
        // transparent.
        userPref.playerData.music = !userPref.playerData.music;
        anim.SetBool("Enabled", userPref.playerData.music);
        userPref.Save();

        if (audioCntrl != null)
        {
            audioCntrl.EnableDisableMusic();
        }

        if (musicOn.color.a == 0.0f)
        {
            Color col = musicOn.color;
            col.a = 1.0f;
            musicOn.color = col;
        }
    }
}
