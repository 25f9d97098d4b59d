using System;
using UnityEngine;

/// <summary>
/// Plays the background music, looked up by label in the music list, and the sound effects, each
/// as the settings allow.
/// </summary>
public class SoundManager : MonoBehaviour
{
	[SerializeField] private BackgroundMusicList _backgroundMusicList;

	private AudioSource _bgmSource;
	private AudioSource _sfxSource;

	static private SoundManager _instance;
	static public SoundManager Instance
	{
		get
		{
			if ((_instance == null) || (!_instance))
			{
				_instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			}
			return _instance;
		}
	}

	private void Awake()
	{
		_bgmSource = gameObject.AddComponent<AudioSource>();
		_bgmSource.loop = true;
		_sfxSource = gameObject.AddComponent<AudioSource>();
	}

	// The music setting can change while a track plays.
	private void Update()
	{
		_bgmSource.mute = !SettingsManager.Instance.BGMEnabled;
	}

	/// <summary>
	/// A track that is already playing goes on, at the new volume.
	/// </summary>
	public void PlayBGM(string label, float volume)
	{
		int index = Array.IndexOf(_backgroundMusicList.BackgroundMusicLabel, label);
		if (index < 0)
		{
			Debug.LogError("SoundManager: no background music labelled " + label);
			return;
		}
		AudioClip clip = _backgroundMusicList.BackgroundMusic[index];
		_bgmSource.volume = volume;
		_bgmSource.mute = !SettingsManager.Instance.BGMEnabled;
		if (_bgmSource.clip != clip || !_bgmSource.isPlaying)
		{
			_bgmSource.clip = clip;
			_bgmSource.Play();
		}
	}

	public void PlaySoundEffect(AudioClip clip)
	{
		if (clip != null && SettingsManager.Instance.SFXEnabled)
		{
			_sfxSource.PlayOneShot(clip);
		}
	}
}
