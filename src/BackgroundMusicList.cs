using UnityEngine;

// scriptable object that holds a list of labels/audioclips for dinamic use
public class BackgroundMusicList : ScriptableObject
{
	public string[] _backgroundMusicLabel;
	/// <summary>
	/// Clips are loaded late through LateList, matched by index to the ids below.
	/// </summary>
	[Late]
	public AudioClip[] _backgroundMusic;

	public string[] BackgroundMusicLabel
	{
		get
		{
			return _backgroundMusicLabel;
		}
	}
	[HideInInspector]
	public string[] _backgroundMusicIds;	
	
	public LateList<AudioClip> BackgroundMusic 
	{
		get
		{
			// A new wrapper is built on every read, so callers should keep the result rather than
			// re-read it.
			return new LateList<AudioClip> (_backgroundMusic, _backgroundMusicIds);
		}
	}
}
