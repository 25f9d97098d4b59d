// Engine stand-in: AudioClip and AudioSource (nothing is heard; clip and play state are kept).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;
		private bool _playing;

		private float _oneShot;

		public bool isPlaying { get { return _playing || _oneShot > 0f; } }

		public void Play()
		{
			_playing = clip != null;
			time = 0f;
		}

		public void Stop()
		{
			_playing = false;
			_oneShot = 0f;
		}

		public void Pause()
		{
			_playing = false;
		}

		// A one-shot plays beside the source's clip; the source counts as playing until the longest one-shot ends.
		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null)
				_oneShot = Mathf.Max(_oneShot, clip.length);
		}

		internal override void Awaken()
		{
			if (playOnAwake)
				Play();
		}

		internal override void Tick()
		{
			_oneShot = Mathf.Max(0f, _oneShot - Time.deltaTime);
			if (!_playing)
				return;
			time += Time.deltaTime * pitch;
			if (time >= clip.length)
			{
				time = loop ? time - clip.length : 0f;
				_playing = loop;
			}
		}
	}
}
