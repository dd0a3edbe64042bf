/*
 * Fades music in from silence by easing the volume toward targetVolume each frame; a larger
 * smoothVolume gives a faster fade.
 */
using UnityEngine;

public class MainMenuMusic : MonoBehaviour {
    public AudioSource audioSource;
    public float targetVolume;
    public float smoothVolume;

    void Start() {
        audioSource.volume =0;
    }
    void Update() {
        audioSource.volume = Mathf.Lerp(audioSource.volume, targetVolume, Time.deltaTime * smoothVolume);
    }
}
