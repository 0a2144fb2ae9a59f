// Stand-in for Unity's audio (plain: clips and sources keep values; a non-looping source plays for its clip's length).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float stopTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;

        public bool isPlaying => playing && !paused && (loop || Time.time < stopTime);

        public void Play()
        {
            playing = true;
            paused = false;
            // The stop time ignores pitch, though in Unity pitch changes how long a clip plays.
            stopTime = Time.time + (clip != null ? clip.length : 0f);
        }

        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}
