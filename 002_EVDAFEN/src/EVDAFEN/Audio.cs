/*
 * Plays sound effects and music through AudioSource components on child objects of a single host
 * object that survives scene loads. Sound effects live in units keyed by id: a repeat play under
 * an id stops and reuses that unit's source, while an id-less play gets a generated id and is
 * destroyed by Update once it stops. Music uses one looping source; a cross-fade adds a second,
 * outgoing source that Update fades out each frame, as driven by the AudioHost component. The
 * volume and mute setters write PlayerPrefs, then ApplySettings pushes the values onto every live
 * source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
	/// <summary>
	/// One playing (or last played) sound effect.
	/// </summary>
	public class AudioUnit
	{
		internal AudioSource Source;
		internal bool IsNamed;
		/// <summary>
		/// Real time of the last Play; HasEnded measures from here, so a paused or slowed timeScale
		/// does not stretch a sound.
		/// </summary>
		internal float StartTime;

		public float Pitch
		{
			get { return Source.pitch; }
			set { Source.pitch = value; }
		}

		internal bool HasEnded
		{
			get
			{
				// A looping source never ends. Otherwise the clip lasts its length divided by the
				// pitch's size, floored at 0.01 to avoid dividing by zero: a 2 s clip at pitch 2
				// ends after 1 s, and at pitch 0 after 200 s.
				return !Source.loop && (Source.clip == null
					|| Time.realtimeSinceStartup - StartTime >= Source.clip.length / Mathf.Max(Mathf.Abs(Source.pitch), 0.01f));
			}
		}
	}

	/// <summary>
	/// Sound effects and music on audio sources of one object kept across scenes. A sound played
	/// under an id replaces the one playing under that id; a sound played without one gets its own
	/// unit, dropped once it ends. Volumes and mute flags are kept in PlayerPrefs.
	/// </summary>
	public static class Audio
	{
		private const string SoundEffectsVolumeKey = "Audio.SoundEffectsVolume";
		private const string MusicVolumeKey = "Audio.MusicVolume";
		private const string SoundEffectsMutedKey = "Audio.SoundEffectsMuted";
		private const string MusicMutedKey = "Audio.MusicMuted";

		private static GameObject _host;
		private static Dictionary<string, AudioUnit> _units = new Dictionary<string, AudioUnit>();
		/// <summary>
		/// Numbers the generated ids "Sound0", "Sound1" and so on; it is not reset when the host is
		/// recreated.
		/// </summary>
		private static int _nextId;
		private static AudioSource _music;
		/// <summary>
		/// Set only while a cross-fade runs; _fadeStart and _fadeDuration are meaningful only then.
		/// </summary>
		private static AudioSource _fadingOutMusic;
		private static float _fadeStart;
		private static float _fadeDuration;

		public static float SoundEffectsVolume
		{
			get { return PlayerPrefs.GetFloat(SoundEffectsVolumeKey, 1f); }
			set { PlayerPrefs.SetFloat(SoundEffectsVolumeKey, value); ApplySettings(); }
		}

		public static float MusicVolume
		{
			get { return PlayerPrefs.GetFloat(MusicVolumeKey, 1f); }
			set { PlayerPrefs.SetFloat(MusicVolumeKey, value); ApplySettings(); }
		}

		public static bool IsSoundEffectsMuted
		{
			get { return PlayerPrefs.GetInt(SoundEffectsMutedKey, 0) == 1; }
			set { PlayerPrefs.SetInt(SoundEffectsMutedKey, value ? 1 : 0); ApplySettings(); }
		}

		public static bool IsMusicMuted
		{
			get { return PlayerPrefs.GetInt(MusicMutedKey, 0) == 1; }
			set { PlayerPrefs.SetInt(MusicMutedKey, value ? 1 : 0); ApplySettings(); }
		}

		public static string Play(AudioClip pClip)
		{
			return Play(pClip, null);
		}

		/// <summary>
		/// Plays at the transform's position and returns the new unit's id.
		/// </summary>
		public static string Play(AudioClip pClip, Transform pAt)
		{
			string id = "Sound" + (_nextId++);
			Play(id, pClip, pAt, false);
			// The unit was just created as named; marking it unnamed lets Update destroy it once
			// it stops.
			_units[id].IsNamed = false;
			return id;
		}

		public static void Play(string pId, AudioClip pClip)
		{
			Play(pId, pClip, null, false);
		}

		public static void Play(string pId, AudioClip pClip, Transform pAt, bool pLoop)
		{
			AudioUnit unit = GetAudioUnit(pId);
			if (unit == null)
			{
				GameObject go = new GameObject(pId);
				go.transform.parent = Host.transform;
				unit = new AudioUnit { Source = go.AddComponent<AudioSource>(), IsNamed = true };
				unit.Source.playOnAwake = false;
				_units[pId] = unit;
			}
			// Stopping first makes a replayed id start from the beginning, and the pitch reset
			// keeps a pitch set through AudioUnit.Pitch from carrying over.
			unit.Source.Stop();
			unit.Source.clip = pClip;
			unit.Source.loop = pLoop;
			unit.Source.pitch = 1f;
			unit.Source.volume = SoundEffectsVolume;
			unit.Source.mute = IsSoundEffectsMuted;
			if (pAt != null)
			{
				unit.Source.transform.position = pAt.position;
			}
			unit.StartTime = Time.realtimeSinceStartup;
			unit.Source.Play();
		}

		public static AudioUnit GetAudioUnit(string pId)
		{
			AudioUnit unit;
			return _units.TryGetValue(pId, out unit) ? unit : null;
		}

		public static bool IsMusicPlaying()
		{
			return _music != null && _music.isPlaying;
		}

		public static void PlayMusic(AudioClip pClip)
		{
			// Ends any cross-fade first, destroying the outgoing source, so only one music source
			// remains.
			StopFade();
			if (_music == null)
			{
				_music = NewMusicSource();
			}
			StartMusic(_music, pClip, MusicVolume);
		}

		/// <summary>
		/// Fades the playing music out and pClip in over pDuration seconds of real time.
		/// </summary>
		public static void CrossFadeMusic(float pDuration, AudioClip pClip)
		{
			// Without playing music or a positive duration, the switch happens at once; this also
			// keeps _fadeDuration above zero for the division in Update.
			if (!IsMusicPlaying() || pDuration <= 0f)
			{
				PlayMusic(pClip);
				return;
			}
			if (_music.clip == pClip)
			{
				return;
			}
			// A fade still running ends at once: its outgoing source is destroyed and the current
			// music, back at full volume, becomes the new outgoing source.
			StopFade();
			_fadingOutMusic = _music;
			_music = NewMusicSource();
			StartMusic(_music, pClip, 0f);
			_fadeStart = Time.realtimeSinceStartup;
			_fadeDuration = pDuration;
		}

		public static void PauseMusic()
		{
			if (_music != null)
			{
				_music.Pause();
			}
			// Ending the fade here leaves a single paused source that ResumeMusic can restart.
			StopFade();
		}

		public static void ResumeMusic()
		{
			if (_music != null && _music.clip != null && !_music.isPlaying)
			{
				_music.Play();
			}
		}

		private static GameObject Host
		{
			get
			{
				if (_host == null)
				{
					// A new host (first use, or after the old one was destroyed) starts with no units.
					_units.Clear();
					_music = null;
					_fadingOutMusic = null;
					_host = new GameObject("Audio");
					// The host and its child sources survive scene loads, and AudioHost calls
					// Update each frame.
					Object.DontDestroyOnLoad(_host);
					_host.AddComponent<AudioHost>();
				}
				return _host;
			}
		}

		private static AudioSource NewMusicSource()
		{
			GameObject go = new GameObject("Music");
			go.transform.parent = Host.transform;
			AudioSource source = go.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.loop = true;
			return source;
		}

		private static void StartMusic(AudioSource pSource, AudioClip pClip, float pVolume)
		{
			pSource.Stop();
			pSource.clip = pClip;
			pSource.volume = pVolume;
			pSource.mute = IsMusicMuted;
			pSource.Play();
		}

		private static void StopFade()
		{
			if (_fadingOutMusic != null)
			{
				Object.Destroy(_fadingOutMusic.gameObject);
				_fadingOutMusic = null;
				if (_music != null)
				{
					_music.volume = MusicVolume;
				}
			}
		}

		private static void ApplySettings()
		{
			foreach (AudioUnit unit in _units.Values)
			{
				unit.Source.volume = SoundEffectsVolume;
				unit.Source.mute = IsSoundEffectsMuted;
			}
			if (_music != null)
			{
				_music.mute = IsMusicMuted;
				// During a fade Update sets both music volumes every frame, so only the mute flag
				// is applied here.
				if (_fadingOutMusic == null)
				{
					_music.volume = MusicVolume;
				}
			}
			if (_fadingOutMusic != null)
			{
				_fadingOutMusic.mute = IsMusicMuted;
			}
		}

		/// <summary>
		/// Ends sounds whose clip has played out, drops the units of unnamed ones, and advances the
		/// cross-fade.
		/// </summary>
		internal static void Update()
		{
			// Ids are gathered and removed after the loop, because a dictionary cannot change
			// while it is enumerated.
			List<string> ended = new List<string>();
			foreach (KeyValuePair<string, AudioUnit> pair in _units)
			{
				if (pair.Value.Source.isPlaying && pair.Value.HasEnded)
				{
					pair.Value.Source.Stop();
				}
				if (!pair.Value.IsNamed && !pair.Value.Source.isPlaying)
				{
					ended.Add(pair.Key);
				}
			}
			foreach (string id in ended)
			{
				Object.Destroy(_units[id].Source.gameObject);
				_units.Remove(id);
			}

			if (_fadingOutMusic != null)
			{
				// With a 2 s fade and 0.5 s elapsed, t is 0.25: the new music plays at 25% of
				// MusicVolume and the old at 75%. At t 1, StopFade removes the old source.
				float t = Mathf.Clamp01((Time.realtimeSinceStartup - _fadeStart) / _fadeDuration);
				_music.volume = MusicVolume * t;
				_fadingOutMusic.volume = MusicVolume * (1f - t);
				if (t >= 1f)
				{
					StopFade();
				}
			}
		}
	}

	internal class AudioHost : MonoBehaviour
	{
		void Update()
		{
			Audio.Update();
		}
	}
}
