// The start: the engine stand-in's player runs the boot scene, reading commands from a file argument or standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		using (TextReader commands = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
			EnginePlayer.Run(commands);
	}
}
