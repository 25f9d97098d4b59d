using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests that run the player must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	[Fact]
	public void BootSceneRunsBootstrap()
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			EnginePlayer.Run(new StringReader("wait 1\nquit\n"));
		}
		finally
		{
			Console.SetOut(console);
		}
		string[] lines = log.ToString().Split('\n');
		Assert.Contains(lines, l => l.StartsWith("system:", StringComparison.Ordinal));
		Assert.Contains(lines, l => l.StartsWith("IABAndroid.init", StringComparison.Ordinal));
	}
}
