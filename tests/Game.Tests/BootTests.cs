using System;
using Xunit;

// The engine stand-in is one static world, so tests that run the player must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	[Fact]
	public void BootSceneRunsBootstrap()
	{
		string[] lines = PlayerRun.Run("wait 1\nquit\n").Split('\n');
		Assert.Contains(lines, l => l.StartsWith("system:", StringComparison.Ordinal));
		Assert.Contains(lines, l => l.StartsWith("IABAndroid.init", StringComparison.Ordinal));
	}
}
