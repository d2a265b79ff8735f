/*
 * Eases its source's volume each frame toward a target set by FadeIn or FadeOut.
 */
using UnityEngine;

public class MusicTrack : MonoBehaviour {
    public AudioSource source;
    private const float fadeSpeed = 1;
    private float targetVolume;

    public void FadeIn() {
        targetVolume = 1;
    }

    public void FadeOut() {
        targetVolume = 0;
    }

    void Update() {
        source.volume = Mathf.Lerp(source.volume, targetVolume, fadeSpeed * Time.deltaTime);
    }
}
