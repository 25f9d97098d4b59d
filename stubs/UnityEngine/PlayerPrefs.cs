// Engine stand-in: PlayerPrefs, kept as JSON in PLAYER_DATA/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> _prefs;

		private static string File { get { return Path.Combine(EngineSettings.PlayerData, "playerprefs.json"); } }

		private static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				if (_prefs == null)
					_prefs = System.IO.File.Exists(File)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
						: new Dictionary<string, JsonElement>();
				return _prefs;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = JsonSerializer.SerializeToElement(value);
		}

		public static void Save()
		{
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Prefs));
		}

		// The engine writes preferences when the app quits; the player reloads them at start.
		internal static void Reset()
		{
			_prefs = null;
		}
	}
}
