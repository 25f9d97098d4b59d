/*
 * Tests that run the player in-process from the boot scene and check its start-up: the bootstrap
 * log, the first start's download into a fresh PLAYER_DATA, a second start that reuses it, ids
 * that fall back to shipped assets, and restart. Each test goes through PlayerRun, which resets
 * the settings and statics first. Each then checks the captured console text or the static world
 * the run left behind, read after the run has ended.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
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

	// First start: version check, download into PLAYER_DATA, load, main scene; content ids resolve from the download.
	[Fact]
	public void FirstStartDownloadsAndLoadsContentThenMainScene()
	{
		string playerData = PlayerRun.NewPlayerData();
		// Twelve short waits, each followed by a look, so every stage of the download screen shows
		// up in at least one snapshot.
		string log = PlayerRun.Run(string.Concat(Enumerable.Repeat("wait 0.0333\nlook\n", 12)), playerData);
		// The log must report exactly the shipped langEN.json's byte count as downloaded; the
		// total after "of" may be any number.
		int size = (int)new FileInfo(Path.Combine(AppContext.BaseDirectory, "data", "assets", "langEN.json")).Length;
		Assert.Contains("\"Checking version\" Download/Title", log);
		Assert.Contains("\"Downloading\" Download/Title", log);
		Assert.Contains(" KB\" Download/Text", log);
		Assert.Contains("\"Loading\" Download/Title", log);
		Assert.Contains("\"100%\" Download/Progress", log);
		Assert.Matches("AppManager: downloaded " + size + " of [0-9]+ bytes", log);
		Assert.Contains("AppManager: loaded 1 of 1 bundles", log);
		Assert.Contains("AppManager: starting mainScene", log);
		Assert.NotEqual("bootScene", Application.loadedLevelName);
		Assert.True(File.Exists(Path.Combine(playerData, "app_content", "assets", "langEN.json")));
		Assert.Equal("content1", AppManager.Instance.LoadedAssetBundlesId);
		Assert.NotNull(AppManager.Instance.LoadAsset("langEN", typeof(LangDatabase)));
		Assert.Same(AppManager.Instance.LoadAsset("langEN", typeof(LangDatabase)), AssetId.FromId<LangDatabase>("langEN"));
	}

	[Fact]
	public void SecondStartDownloadsNothing()
	{
		string playerData = PlayerRun.NewPlayerData();
		// Both runs share one PLAYER_DATA, so the second start finds the first start's download
		// already there.
		PlayerRun.Run("wait 1\n", playerData);
		string log = PlayerRun.Run("wait 1\n", playerData);
		Assert.DoesNotContain("AppManager: downloaded", log);
		Assert.Contains("AppManager: loaded 1 of 1 bundles", log);
		Assert.Contains("AppManager: starting mainScene", log);
	}

	// An id that no loaded bundle holds still resolves from the shipped assets.
	[Fact]
	public void IdsOutsideTheContentResolveFromShippedAssets()
	{
		PlayerRun.Run("wait 1\n");
		// No loaded bundle holds bootPopup, so AppManager gives null while AssetId still finds the
		// shipped asset.
		Assert.Null(AppManager.Instance.LoadAsset("bootPopup", typeof(GameObject)));
		Assert.NotNull(AssetId.FromId<GameObject>("bootPopup"));
		Assert.Null(AssetId.FromId<GameObject>(""));
		LateList<LangDatabase> list = new LateList<LangDatabase>(null, new[] { "langEN" });
		Assert.Same(AssetId.FromId<LangDatabase>("langEN"), list[0]);
	}

	// RestartIfNeeded does nothing during the start-up; afterwards it raises AppWillRestart and runs the start-up again.
	[Fact]
	public void RestartRunsTheStartUpAgainOnceStarted()
	{
		int restarts = 0;
		// Called with no commands, only to reset the settings and statics with a fresh
		// PLAYER_DATA; the steps below then drive the player by hand so the test can act between
		// commands.
		PlayerRun.Run("", null); // default settings, fresh PLAYER_DATA
		string log = PlayerRun.Log(() =>
		{
			EnginePlayer.Begin(null);
			// 0.07 s stops inside the start-up, so the first RestartIfNeeded call is ignored.
			EnginePlayer.Do("wait 0.07");
			AppManager.Instance.AppWillRestart += () => restarts++;
			AppManager.Instance.RestartIfNeeded();
			EnginePlayer.Do("wait 1");
			Assert.Equal(0, restarts);
			AppManager.Instance.RestartIfNeeded();
			EnginePlayer.Do("wait 1");
			// After the restart, the managers are not duplicated.
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(AppManager)));
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PlayhavenManager)));
			EnginePlayer.End();
		});
		Assert.Equal(1, restarts);
		// Splitting on a phrase gives one more piece than it has occurrences, so this counts two
		// start-ups.
		Assert.Equal(2, log.Split("AppManager: starting mainScene").Length - 1);
		Assert.Equal(2, log.Split("system:").Length - 1);
	}
}
