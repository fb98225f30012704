/*
 * Options handlers: one writes the "volume" exposed parameter on the mixer, the other toggles
 * fullscreen.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SetOptions : MonoBehaviour
{
    public AudioMixer audio_mixer;
    public void SetVolume(float volume)
    {
        audio_mixer.SetFloat("volume", volume);

    }

    public void SetFullscreen(bool fullscreen)
    {
        Screen.fullScreen = fullscreen;
    }

}
