// Engine stand-in: UnityEngine.MonoBehaviour, a script with messages, coroutines and invokes.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[System.NonSerialized]
		internal bool _started;
		[System.NonSerialized]
		internal bool _on;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time);
		}

	}

	public class ScriptableObject : Object
	{
	}

	public sealed class Coroutine
	{
		internal IEnumerator _routine;
		internal MonoBehaviour _owner;
		internal object _waitingOn;
		internal float _resumeAt;
		internal int _frame;
		internal bool _done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}
}
