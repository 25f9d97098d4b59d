// Engine stand-in: Animation, AnimationClip, AnimationState and WrapMode (clips keep names, lengths, state and time).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// PingPong (4) and Clamp, which Unity defines as the same value as Once, are missing from this
	/// enum.
	/// </summary>
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal AnimationClip _clip;
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public WrapMode wrapMode;
		internal float _fadeIn;
		internal float _fadeOut;

		public float length { get { return _clip.length; } }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public List<AnimationClip> _clips = new List<AnimationClip>();
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		[System.NonSerialized]
		private Dictionary<string, AnimationState> _states;

		private Dictionary<string, AnimationState> States
		{
			get
			{
				if (_states == null)
				{
					_states = new Dictionary<string, AnimationState>();
					if (clip != null)
						AddClip(clip, clip.name);
					foreach (AnimationClip c in _clips)
						if (c != null)
							AddClip(c, c.name);
				}
				return _states;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return States.TryGetValue(name, out s) ? s : null;
			}
		}

		public void AddClip(AnimationClip c, string newName)
		{
			AnimationState s = new AnimationState { _clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
			if (c.name != newName)
				s._clip = new AnimationClip { name = newName, length = c.length, wrapMode = c.wrapMode };
			States[newName] = s;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			// Every other state is disabled, since there are no layers; Unity's Play stops only
			// the clips of the same layer by default.
			foreach (AnimationState other in States.Values)
				other.enabled = false;
			Start(s, 0f);
			return true;
		}

		private static void Start(AnimationState s, float fade)
		{
			if (!s.enabled)
				s.time = 0f;
			s.enabled = true;
			s._fadeOut = 0f;
			s.weight = fade > 0f ? s.weight : 1f;
			s._fadeIn = fade;
		}

		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f);
		}

		// Fades the clip in and the others out over fadeLength; a playing clip keeps its time.
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s == null)
				return;
			foreach (AnimationState other in States.Values)
				if (other != s && other.enabled)
				{
					other._fadeOut = Mathf.Max(fadeLength, 1e-4f);
					other._fadeIn = 0f;
				}
			Start(s, fadeLength);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s._clip;
		}

		public void Stop()
		{
			foreach (AnimationState s in States.Values)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States.Values)
					if (s.enabled)
						return true;
				return false;
			}
		}

		internal override void Awaken()
		{
			if (playAutomatically)
				Play();
		}

		/// <summary>
		/// Only each state's time and weight advance; unlike Unity, no clip curves are sampled, so
		/// nothing in the scene moves.
		/// </summary>
		internal override void Tick()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in States.Values)
			{
				if (!s.enabled)
					continue;
				s.time += dt * s.speed;
				if (s._fadeIn > 0f)
					s.weight = Mathf.MoveTowards(s.weight, 1f, dt / s._fadeIn);
				if (s._fadeOut > 0f)
				{
					s.weight = Mathf.MoveTowards(s.weight, 0f, dt / s._fadeOut);
					if (s.weight <= 0f)
						s.enabled = false;
				}
				if (s.time >= s.length && (s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default))
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}
	}
}
