/*
 * Plays game audio through one looping background source and a fixed pool of reusable sound
 * sources, all created as children in Awake from clips loaded once from Resources under "Sounds/"
 * and keyed by clip name. Play first looks for a stopped source that already holds the requested
 * clip, then for the first idle pooled source, and returns that source's GameObject. It returns
 * null when sound is off, no UserPreferences was found, or every source is busy. The music and
 * sound flags in UserPreferences.playerData decide muting. The lookup helpers match sources by
 * clip name, so one name can match several sources and the first in pool order wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioController : Singleton<AudioController>
{
    AudioSource background;
    UserPreferences userPreferences;

    /// <summary>
    /// Read only in Awake when the pool is built, so it caps how many pooled sounds can play at the
    /// same time.
    /// </summary>
    private int maxClipsAtOnce = 20;
    private List<AudioSource> soundObjects = new List<AudioSource>();
    /// <summary>
    /// Play, PlayBackground and GetClip index this by clip name, so an unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Returns the background clip name only while it is playing and unmuted; stopped or muted
    /// music gives an empty string.
    /// </summary>
    public string GetBackground()
    {
        if (background.isPlaying && !background.mute)
        {
            return background.GetComponent<AudioSource>().clip.name;
        }

        return String.Empty;
    }

    public AudioSource[] GetSounds()
    {
        return this.soundObjects.ToArray();
    }

    void Awake()
    {
        // Keeps the controller and its child sources alive across scene loads; each pooled
        // source's SoundController decides whether it pauses on a scene change.
        DontDestroyOnLoad(this);

        foreach (var item in Resources.LoadAll<AudioClip>("Sounds/"))
        {
            // Dictionary.Add throws if two loaded clips share a name.
            clips.Add(item.name, item);
		}

        for (int i = 0; i < maxClipsAtOnce; ++i)
        {
            GameObject go = new GameObject("SoundObject_" + i);
            var audioSource = go.AddComponent<AudioSource>();
            // Each pooled source carries a SoundController, which Play configures with the
            // multipleScenes flag.
            var soundController = go.AddComponent<SoundController>();
            go.transform.SetParent(this.transform);

            soundObjects.Add(audioSource);
        }

        {
            var go = new GameObject("Background");
            background = go.AddComponent<AudioSource>();
            background.transform.SetParent(this.transform);
        }

        // Looked up once here; if none exists, Play returns null and the preference-based methods
        // do nothing.
        this.userPreferences = FindObjectOfType<global::UserPreferences>();
    }

    /// <summary>
    /// Changes the pool size only if called before Awake builds the pool; later calls leave the
    /// existing pool as it is.
    /// </summary>
    public void SetMaxClipc(int count)
	{
        maxClipsAtOnce = count;
	}

    public void PlayBackground(string name)
    {
        background.GetComponent<AudioSource>().clip = clips[name];
        background.GetComponent<AudioSource>().loop = true;
        background.GetComponent<AudioSource>().Play();

        // Without preferences the music keeps its current mute state and low-pass cutoff.
        if (userPreferences == null)
        {
            return;
        }

        background.GetComponent<AudioSource>().mute = !this.userPreferences.playerData.music;

        // Undoes any muffling left by SetBackgroundLowPassFilter, e.g. a cutoff of 500 goes back
        // to 5000.
        this.ResetBackgroundLowPassFilter();
    }

    public void MuteBackgroundMusic()
    {
        var bgAudioSorce = this.background.GetComponent<AudioSource>();
        bgAudioSorce.mute = true;
    }

    public void EnableDisableMusic()
    {
        if (userPreferences == null)
        {
            return;
        }

        background.GetComponent<AudioSource>().mute = !this.userPreferences.playerData.music;
    }

    /// <summary>
    /// Applies the sound preference to every pooled source, which is how sources muted by
    /// DisableAllSounds get unmuted again.
    /// </summary>
    public void EnableDisableAllSounds()
    {
        if (userPreferences == null)
        {
            return;
        }

        for (int i = 0; i < this.soundObjects.Count; ++i)
        {
            this.soundObjects[i].mute = !this.userPreferences.playerData.sound;
        }
    }

    public void DisableAllSounds()
    {
        for (int i = 0; i < this.soundObjects.Count; ++i)
        {
            this.soundObjects[i].mute = true;
        }
    }

    public void StopAllSounds()
    {
        for (int i = 0; i < this.soundObjects.Count; ++i)
        {
            this.soundObjects[i].Stop();
        }
    }

    /// <summary>
    /// When obj is given it becomes the parent of the chosen source, so the sound follows that
    /// object; multipleScenes tells the source's SoundController whether to keep playing when the
    /// active scene changes.
    /// </summary>
    public GameObject Play(string name, GameObject obj = null, bool multipleScenes = false, bool loop = false)
    {
        if (userPreferences == null)
        {
            return null;
        }

        if (!this.userPreferences.playerData.sound)
        {
            return null;
        }

        // Reuses a stopped source that already holds this clip before taking a fresh idle one.
        var audioSource = this.Exist(name);
        var audioClip = clips[name];

        if (audioSource == null)
        {
            for (int i = 0; i < this.soundObjects.Count; ++i)
            {
                if (!this.soundObjects[i].GetComponent<AudioSource>().isPlaying)
                {
                    audioSource = this.soundObjects[i];
                    var soundController = audioSource.GetComponent<SoundController>();

                    audioSource.name = name;

                    if (obj != null)
                    {
                        audioSource.transform.SetParent(obj.transform);
                    }

                    soundController.SetMultipleScenes(multipleScenes);
                    audioSource.loop = loop;
                    audioSource.clip = audioClip;
                    // Pitch is reset only for a freshly taken source; a reused one keeps any pitch
                    // set by SetPitch.
                    audioSource.pitch = 1.0f;

                    break;
                }
            }
        }

        // A null source here means every pooled source was playing, so nothing is played.
        if (audioSource != null && !audioSource.isPlaying)
        {
            var soundController = audioSource.GetComponent<SoundController>();
            var audioLowPassFilter = audioSource.GetOrAddComponent<AudioLowPassFilter>();

            // Each started sound begins with a low-pass cutoff of 5000, clearing any value left by
            // SetClipLowPassFilter.
            audioLowPassFilter.cutoffFrequency = 5000;

            audioSource.name = name;

            if (obj != null)
            {
                audioSource.transform.SetParent(obj.transform);
            }

            soundController.SetMultipleScenes(multipleScenes);
            audioSource.loop = loop;
            audioSource.clip = audioClip;
            audioSource.Play();
        }

        if (audioSource)
        {
            return audioSource.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Matches only stopped sources holding this clip, so Play can reuse them.
    /// </summary>
    public AudioSource Exist(string name)
    {
        return this.soundObjects.Find(x => x.clip != null && !x.isPlaying && x.clip.name == name);
    }

    public bool IsPlaying(string name)
    {
        AudioSource result = this.soundObjects.Find(x => x.clip != null && x.isPlaying && x.clip.name == name);

        return result != null;
    }

    /// <summary>
    /// Moves pitch one step toward goalLevel per call, so it is meant to be called every frame; the
    /// step is deltaTime * |goalLevel| / time. Example: pitch 1, goal 2 and time 1 give a rate of 2
    /// per second, so pitch reaches 2 after about 0.5 seconds.
    /// </summary>
    public void SetPitch(float goalLevel, float time, AudioSource obj)
    {
        if (obj.pitch > goalLevel)
            obj.pitch -= (Time.deltaTime) * Mathf.Abs(goalLevel) / time;
        if (obj.pitch < goalLevel)
            obj.pitch += (Time.deltaTime) * Mathf.Abs(goalLevel) / time;
    }

    public AudioClip GetClip(string name)
    {
        return clips[name];
    }

    /// <summary>
    /// Pauses rather than stops, and acts only on the first source holding the clip, whether or not
    /// it is playing.
    /// </summary>
    public void StopSounds(string name)
    {
        AudioSource obj = FindSources(name);

        if (obj != null)
        {
            obj.Pause();
        }
    }

    public void SetBackgroundLowPassFilter(float value)
    {
        var filter = this.background.GetOrAddComponent<AudioLowPassFilter>();
        filter.cutoffFrequency = value;
    }

    public void ResetBackgroundLowPassFilter()
    {
        var filter = this.background.GetOrAddComponent<AudioLowPassFilter>();
        filter.cutoffFrequency = 5000;
    }

    /// <summary>
    /// Affects only the first pooled source holding that clip; Play resets the cutoff to 5000 the
    /// next time that source is started.
    /// </summary>
    public void SetClipLowPassFilter(string name, float value)
    {
        AudioSource source = FindSources(name);

        if (source != null)
        {
            var filter = source.GetOrAddComponent<AudioLowPassFilter>();
            filter.cutoffFrequency = value;
        }
    }

    /// <summary>
    /// Unlike Exist and IsPlaying, ignores whether the source is playing.
    /// </summary>
    private AudioSource FindSources(string name)
    {
        return soundObjects.Find(x => x.clip != null && x.clip.name == name);
    }
}
