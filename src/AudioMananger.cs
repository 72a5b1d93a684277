/*
 * Plays game audio through one shared instance reached by static methods: a looping background
 * source and a one-shot effects source, both added at Start with volumes read from player prefs,
 * defaulting to 1. Pausing records the loop's playback time so resuming can continue from it. The
 * static methods read the instance's sources, so Awake and Start must have run first.
 */
using UnityEngine;

public class AudioMananger : MonoBehaviour
{
	static AudioMananger _instance;
	AudioSource _loopSource;
	AudioSource _oneshotSource;
	float _pauseTime;
	
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
	}
	// Use this for initialization
	void Start ()
	{
		_loopSource = gameObject.AddComponent<AudioSource>();
		_loopSource.loop = true;
		_loopSource.playOnAwake = false;
		SetLoopVolume(PlayerPrefs.GetFloat("BG_VOLUME", 1f));
		
		_oneshotSource = gameObject.AddComponent<AudioSource>();
		SetSFXVolume(PlayerPrefs.GetFloat("SFX_VOLUME", 1f));
	}
	
	public static void PlayLoop(AudioClip clip)
	{
		// Restarts only when the clip changes or the loop has stopped, so asking again for the
		// clip already playing does not rewind it.
		if(_instance._loopSource.audio.clip != clip)
		{
			_instance._loopSource.audio.clip = clip;
			_instance._loopSource.Play();
		}
		else if(!_instance._loopSource.isPlaying)
		{
			_instance._loopSource.Play();
		}
	}
	
	public static void StopLoop(bool clearAudioClip)
	{
		if(_instance._loopSource.isPlaying)
		{
			_instance._loopSource.Stop();
		}
		if(clearAudioClip)
		{
			_instance._loopSource.audio.clip = null;
		}
	}
	
	public static void PauseLoop()
	{
		_instance._loopSource.Pause();
		_instance._pauseTime = _instance._loopSource.time;
	}
	
	public static void ResumeLoop()
	{
		_instance._loopSource.Play();
		_instance._loopSource.time = _instance._pauseTime;
	}
	
	public static void SetLoopVolume(float volume)
	{
		_instance._loopSource.volume = volume;
	}
	
	public static void SetSFXVolume(float volume)
	{
		_instance._oneshotSource.volume = volume;
	}
	
	public static void PlayOneShot(AudioClip clip)
	{
		_instance._oneshotSource.PlayOneShot(clip);
	}				
}
