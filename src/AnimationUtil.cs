using UnityEngine;

/// <summary>
/// Plays a model's clips through its legacy Animation, with pause, resume and a time scale of its own.
/// </summary>
public class AnimationUtil
{
	private Animation _animation;
	private AnimationClip _currentClip;
	private float _timeScale = 1;
	private bool _paused;

	public AnimationUtil(Animation animation)
	{
		_animation = animation;
	}

	public float TimeScale
	{
		get { return _timeScale; }
		set
		{
			_timeScale = value;
			ApplySpeed();
		}
	}

	public bool IsPaused
	{
		get { return _paused; }
	}

	public void Play(AnimationClip clip, WrapMode wrapMode)
	{
		Prepare(clip);
		_animation[clip.name].wrapMode = wrapMode;
		_animation.Play(clip.name);
	}

	public void CrossFade(AnimationClip clip)
	{
		Prepare(clip);
		_animation.CrossFade(clip.name);
	}

	public void CrossFade(AnimationClip clip, float fadeLength, WrapMode wrapMode)
	{
		Prepare(clip);
		_animation[clip.name].wrapMode = wrapMode;
		_animation.CrossFade(clip.name, fadeLength);
	}

	public bool IsPlaying()
	{
		return _animation.isPlaying;
	}

	public void Pause()
	{
		_paused = true;
		ApplySpeed();
	}

	public void Resume()
	{
		_paused = false;
		ApplySpeed();
	}

	// Also lifts a pause, so a restarted fight does not begin frozen.
	public void Stop()
	{
		_animation.Stop();
		_paused = false;
		_currentClip = null;
	}

	private void Prepare(AnimationClip clip)
	{
		if (_animation[clip.name] == null)
		{
			_animation.AddClip(clip, clip.name);
		}
		_currentClip = clip;
		ApplySpeed();
	}

	private void ApplySpeed()
	{
		if (_currentClip != null)
		{
			_animation[_currentClip.name].speed = _paused ? 0 : _timeScale;
		}
	}
}
