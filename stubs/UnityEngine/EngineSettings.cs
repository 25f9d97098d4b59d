// Engine stand-in: the player's settings, read from the environment (not part of the real engine).
using System;
using System.IO;

namespace UnityEngine
{
	public static class EngineSettings
	{
		// The shipped content folder (data/ next to the binaries).
		public static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

		// PLAYER_DATA: the app's storage (save file, PlayerPrefs, downloads); default ./player_data.
		public static string PlayerData
		{
			get
			{
				string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYER_DATA") ?? "player_data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		// CONTENT_SERVER: a file:// URL of the content server; default the shipped data folder.
		public static string ContentServer { get { return Environment.GetEnvironmentVariable("CONTENT_SERVER") ?? new Uri(DataFolder + "/").AbsoluteUri; } }

		// DEVICE_NETWORK: the device's reachability, "wifi" (default), "3g" or "none".
		public static string DeviceNetwork { get { return (Environment.GetEnvironmentVariable("DEVICE_NETWORK") ?? "wifi").ToLowerInvariant(); } }

		// DEVICE_FREE_SPACE: free bytes on the device's storage; default the real free space of PLAYER_DATA's drive.
		public static long DeviceFreeSpace
		{
			get
			{
				string value = Environment.GetEnvironmentVariable("DEVICE_FREE_SPACE");
				return value != null ? long.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : new DriveInfo(PlayerData).AvailableFreeSpace;
			}
		}

		// DEVICE_GAMEPAD: "open" makes the device a phone with a slide-out gamepad, slid open.
		public static bool DeviceGamepad { get { return Environment.GetEnvironmentVariable("DEVICE_GAMEPAD") == "open"; } }
	}
}
