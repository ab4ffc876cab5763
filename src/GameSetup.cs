/*
 * Copies the saved sound-effect volume and mute flag onto the shared PlayAudio sound emitter when
 * the scene starts, then destroys this component.
 */
using UnityEngine;

public class GameSetup : MonoBehaviour
{
    [SerializeField]
    private AudioSource MusicVolumeObj;

    [SerializeField]
    private AudioSource SoundEffectsVolumeObj;

    private void Awake()
    {
        SoundEffectsVolumeObj = PlayAudio.Current.SoundEmitter;
        SoundEffectsVolumeObj.volume = Settings.SoundEffectsVolume;
        SoundEffectsVolumeObj.mute = !Settings.SoundEnabled;
        Destroy(this);
    }
}
