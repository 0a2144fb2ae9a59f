/*
 * Slider for the sound setting. On start it shows the saved sound flag through the animator's
 * Enabled bool. On each change it flips the flag, saves preferences and tells the audio controller
 * to apply it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundSliderController : SliderController {

    public Image soundOn;

    // Enable or disable sounds in the Game depending on slider button state.
    protected override void SetInitialState() {
        UserPreferences up = FindObjectOfType<UserPreferences> ();

        if (up == null)
            return;

        if (up.playerData.sound) {
            anim.SetBool ("Enabled", true);
        } else {
            anim.SetBool ("Enabled", false);
        }
    }

    // Define game behaviours on slider button changing.
    protected override void OnValueChange() {
        UserPreferences up = FindObjectOfType<UserPreferences>();
        AudioController ac = FindObjectOfType<AudioController>();

        if (up == null)
            return;

        // The flag is flipped first so that the animator, the save and the audio controller all
        // see the new value.
        up.playerData.sound = !up.playerData.sound;
        anim.SetBool("Enabled", up.playerData.sound);
        up.Save(false);

        if (ac != null)
        {
            ac.EnableDisableAllSounds();
        }

        if (soundOn.color.a == 0)
        {
            Color alpha = soundOn.color;
            alpha.a = 1;
            soundOn.color = alpha;
        }
    }
}
