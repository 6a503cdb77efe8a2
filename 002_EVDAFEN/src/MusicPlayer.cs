/*
 * Starts the music shortly after the scene begins, and again after the app resumes if the music
 * has stopped. It plays the clip fresh, or cross-fades into it over half a second if music is
 * already playing.
 */
using UnityEngine;
using EVDAFEN;
using Quaravel;

public class MusicPlayer : MonoBehaviour 
{
	public AudioClip SndMusic;
	
	bool _tryPlay = true;
	
	void Start()
	{
		Timer.ApplicationUnpaused += OnApplicationResume;
	}
	
	void OnDestroy()
	{
		Timer.ApplicationUnpaused -= OnApplicationResume;
	}
	
	void OnApplicationResume()
	{
		if(!Audio.IsMusicPlaying())
		{
			_tryPlay = true;
		}
	}

	void LateUpdate () 
	{
		if(_tryPlay)
		{
			Timer.Delay(0.1f,PlayMusic);
			_tryPlay = false;
		}
	}
	
	void PlayMusic()
	{
		if(!Audio.IsMusicPlaying())
		{
			Audio.PlayMusic(SndMusic);
		}
		else
		{
			Audio.CrossFadeMusic(.5f,SndMusic);
		}
	}
}
