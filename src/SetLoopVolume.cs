/*
 * Plays the assigned clip on this object's AudioSource when the scene starts, at the volume saved
 * under BG_VOLUME in PlayerPrefs.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class SetLoopVolume : MonoBehaviour {

    public AudioClip _audioClip;
    private AudioSource _audioSource;

	void Start () {
        _audioSource = gameObject.GetComponent<AudioSource>();
        audio.clip = _audioClip;
        // Falls back to full volume (1.0) when no BG_VOLUME value has been saved yet.
        _audioSource.volume = PlayerPrefs.GetFloat("BG_VOLUME", 1.0f);
        _audioSource.Play();
	}
}
