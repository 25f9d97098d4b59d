// Engine stand-in: UnityEngine.Time, a fixed step of 1/30 s a frame.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		private const double ExactStep = 1.0 / 30.0;

		private static double _time;
		private static double _realtime;
		private static float _timeScale = 1f;

		public static float time { get { return (float)_time; } }

		public static float realtimeSinceStartup { get { return (float)_realtime; } }

		public static int frameCount { get; private set; }

		/// <summary>
		/// One fixed step here; Unity's deltaTime is the measured frame time.
		/// </summary>
		public static float deltaTime { get { return Step * timeScale; } }

		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }

		internal static void Advance()
		{
			_time += ExactStep * timeScale;
			_realtime += ExactStep;
			frameCount++;
		}

		internal static void Reset()
		{
			_time = 0;
			_realtime = 0;
			frameCount = 0;
			timeScale = 1f;
		}

		internal static void PassReal(float seconds)
		{
			_realtime += seconds;
		}
	}
}
