using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// Runs the player in-process on made-up commands and returns what it printed.
public static class PlayerRun
{
	private static Dictionary<FieldInfo, object> _statics;

	// Each run starts as a new process would: the static fields of the game and of the plugin stand-ins go back to their first values.
	public static void ResetStatics()
	{
		if (_statics == null)
		{
			_statics = new Dictionary<FieldInfo, object>();
			List<Type> types = new List<Type>(typeof(GameManager).Assembly.GetTypes());
			foreach (Type type in typeof(IABAndroidManager).Assembly.GetTypes())
				if (type.Namespace != "UnityEngine")
					types.Add(type);
			foreach (Type type in types)
				if (!type.ContainsGenericParameters)
					foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
							_statics[f] = f.GetValue(null);
		}
		foreach (KeyValuePair<FieldInfo, object> f in _statics)
			f.Key.SetValue(null, f.Value);
	}

	// A fresh, empty PLAYER_DATA folder.
	public static string NewPlayerData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Runs the commands with PLAYER_DATA set to playerData (a fresh folder when null); the other settings as Prepare sets them.
	public static string Run(string commands, string playerData = null, params string[] settings)
	{
		return RunFrom(null, commands, playerData, settings);
	}

	// The same, starting from the named scene instead of the boot scene (for screens the start can't reach yet).
	public static string RunFrom(string scene, string commands, string playerData = null, params string[] settings)
	{
		Prepare(playerData ?? NewPlayerData(), settings);
		return Log(() =>
		{
			EnginePlayer.Begin(scene);
			StringReader reader = new StringReader(commands);
			string line;
			while ((line = reader.ReadLine()) != null && EnginePlayer.Do(line))
			{
			}
			EnginePlayer.End();
		});
	}

	// Readies a start as a new process's: PLAYER_DATA set to playerData; the other settings (CONTENT_SERVER,
	// DEVICE_NETWORK, DEVICE_GAMEPAD, DEVICE_FREE_SPACE) taken from the pairs given, else unset; the statics reset.
	public static void Prepare(string playerData, params string[] settings)
	{
		string[] names = { "CONTENT_SERVER", "DEVICE_NETWORK", "DEVICE_GAMEPAD", "DEVICE_FREE_SPACE" };
		foreach (string name in names)
			Environment.SetEnvironmentVariable(name, null);
		for (int i = 0; i + 1 < settings.Length; i += 2)
			Environment.SetEnvironmentVariable(settings[i], settings[i + 1]);
		Environment.SetEnvironmentVariable("PLAYER_DATA", playerData);
		ResetStatics();
	}

	// Runs commands, one a line, in the world the last run left; returns what they printed.
	public static string Do(string commands)
	{
		return Log(() =>
		{
			foreach (string line in commands.Split('\n'))
				EnginePlayer.Do(line);
		});
	}

	// What the game prints while `act` runs.
	public static string Log(Action act)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			act();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
