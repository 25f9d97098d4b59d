using System;
using System.IO;
using UnityEngine;

// Runs the player in-process on made-up commands and returns what it printed.
public static class PlayerRun
{
	// A fresh, empty PLAYER_DATA folder.
	public static string NewPlayerData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Runs the commands with PLAYER_DATA set to playerData (a fresh folder when null); the other settings
	// (CONTENT_SERVER, DEVICE_NETWORK, DEVICE_GAMEPAD) are taken from the pairs given, else unset.
	public static string Run(string commands, string playerData = null, params string[] settings)
	{
		string[] names = { "CONTENT_SERVER", "DEVICE_NETWORK", "DEVICE_GAMEPAD" };
		foreach (string name in names)
			Environment.SetEnvironmentVariable(name, null);
		for (int i = 0; i + 1 < settings.Length; i += 2)
			Environment.SetEnvironmentVariable(settings[i], settings[i + 1]);
		Environment.SetEnvironmentVariable("PLAYER_DATA", playerData ?? NewPlayerData());
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			EnginePlayer.Run(new StringReader(commands));
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
