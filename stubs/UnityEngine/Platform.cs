// Engine stand-in: Application, RuntimePlatform, SystemInfo, Screen, ScreenOrientation, QualitySettings and Random.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public enum ScreenOrientation
	{
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static NetworkReachability internetReachability
		{
			get
			{
				switch (EngineSettings.DeviceNetwork)
				{
					case "3g": return NetworkReachability.ReachableViaCarrierDataNetwork;
					case "none": return NetworkReachability.NotReachable;
					default: return NetworkReachability.ReachableViaLocalAreaNetwork;
				}
			}
		}

		internal static bool _quit;

		/// <summary>
		/// Always Android in this stub; Unity reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string loadedLevelName { get; internal set; }

		public static bool isLoadingLevel { get { return Scenes._pending.Count > 0; } }

		public static void LoadLevel(string name)
		{
			Scenes.Request(name, false);
		}

		public static void LoadLevel(int index)
		{
			Scenes.Request(Scenes.Name(index), false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Scenes.Request(name, true);
		}

		/// <summary>
		/// Only logs the URL in this stub; Unity opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
		}

		public static void Quit()
		{
			_quit = true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return "stand-in"; } }
		public static string deviceModel { get { return EngineSettings.DeviceGamepad ? "Sony Ericsson R800i" : "Stand-in Phone"; } }
		public static string operatingSystem { get { return "Android OS 2.3.4 / API-10"; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
	}

	/// <summary>
	/// Always 800 by 480 in this stub; Unity gives the size of the real screen or window.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 1 here and again on Reset, so every run gives the same numbers; Unity seeds
		/// its generator differently each run.
		/// </summary>
		private static System.Random _random = new System.Random(1);

		internal static void Reset()
		{
			_random = new System.Random(1);
		}

		public static float value { get { return (float)_random.NextDouble(); } }

		public static int Range(int min, int max)
		{
			return max <= min ? min : _random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}
	}
}
