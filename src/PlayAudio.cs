/*
 * Plays the attached AudioSource on start at the volume saved in PlayerPrefs for its type, music
 * or sound effects, using 0.5 when nothing is saved.
 */
using UnityEngine;

[RequireComponent(typeof (AudioSource))]
public class PlayAudio : MonoBehaviour {
    public enum AudioTypes {SFX, BG_Music};
    public AudioTypes audioType;

	// Use this for initialization
	void Start () {
        float volume = 0;
	    switch (audioType) {
	        case AudioTypes.BG_Music:
	            volume = PlayerPrefs.GetFloat("BG_VOLUME", 0.5f);
	            break;
            case AudioTypes.SFX:
                volume = PlayerPrefs.GetFloat("SFX_VOLUME", 0.5f);
	            break;
	    }

	    audio.volume = volume;

	    audio.Play();
	}
	
	// Update is called once per frame
	void Update () {
	}
}
