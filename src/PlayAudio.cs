using UnityEngine;

public class PlayAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] AudioClips;

    /// <summary>
    /// Points to the most recently awakened instance and is cleared when that instance is
    /// destroyed.
    /// </summary>
    public static PlayAudio Current;

    public AudioSource SoundEmitter;

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        if (Current == this)
            Current = null;
    }

    public float Play(int n)
    {
        // The range is checked before any indexing. An out-of-range index plays nothing and
        // returns 0.
        bool inRange = -1 < n && n < AudioClips.Length;
        bool isOn = Settings.SoundEnabled;

        bool isReady = inRange && isOn && AudioClips[n] != null && AudioClips[n].isReadyToPlay;

        if (isReady)
        {
            // Effect volume is scaled by 1/1.5, so a setting of 0.9 plays at 0.6.
            SoundEmitter.PlayOneShot(AudioClips[n], Settings.SoundEffectsVolume / 1.5f);
        }

        // The clip length is still returned when sound is off or the clip is not ready, so
        // callers' timing does not depend on whether it played.
        if (!inRange || AudioClips[n] == null)
            return 0f;

        return AudioClips[n].length;
    }

    public float Play(AudioClip clip)
    {
        if (Settings.SoundEnabled)
        {
            SoundEmitter.PlayOneShot(clip, Settings.SoundEffectsVolume / 1.5f);
        }

        return clip.length;
    }

    public float Play(Sound sound)
    {
        return Play((int)sound);
    }

    public float PlayMusic(AudioClip clip)
    {
        if (Settings.MusicEnabled)
        {
            SoundEmitter.PlayOneShot(clip, Settings.MusicVolume);
        }

        return clip.length;
    }
    /// <summary>
    /// Play sound with custom volume.
    /// IF YOU CHANGE THE VOLUME OF THE AUDIO SOURCE, THIS IS NOT RESERTED!
    /// </summary>
    /// <param name="sound">Sound to play</param>
    /// <param name="volume">New volume value, value in range between [0; 1]</param>
    public float Play(Sound sound, float volume)
    {
        volume = Mathf.Clamp01(volume);

        // The source volume persists for every later sound and is multiplied by PlayOneShot's own
        // volume scale.
        SoundEmitter.volume = volume;

        float length = Play((int)sound);

        return length;
    }

}
