using System;
using System.IO;
using UnityEngine;
using Xunit;

// The download screen's warnings and popups, through the player, against the shipped content server or a copy of it.
public class DownloadTests
{
	// A copy of the shipped content server in a temp folder, as a file:// URL.
	private static string NewServer(out string folder)
	{
		string data = Path.Combine(AppContext.BaseDirectory, "data");
		// NewPlayerData serves here only to get a fresh empty folder.
		folder = PlayerRun.NewPlayerData();
		Directory.CreateDirectory(Path.Combine(folder, "assets"));
		foreach (string name in new[] { "contentVersion.json", "contentDatabase.json", "assets/langEN.json" })
			File.Copy(Path.Combine(data, name), Path.Combine(folder, name));
		// The trailing slash makes the URL a folder, so the content file names resolve under it.
		return new Uri(folder + "/").AbsoluteUri;
	}

	private static void Edit(string file, string from, string to)
	{
		string text = File.ReadAllText(file);
		// Checked first, so a data file whose text has changed fails the test here instead of
		// leaving the server unedited.
		Assert.Contains(from, text);
		File.WriteAllText(file, text.Replace(from, to));
	}

	[Fact]
	public void MissingServerShowsServerErrorThatRetriesOrQuits()
	{
		string log = PlayerRun.Run("wait 0.5\nlook\ntap Retry\nwait 0.5\nlook\ntap Exit\nwait 1\nlook\n", null, "CONTENT_SERVER", "file:///nonexistent/content/");
		// Split gives one more piece than there are matches, so this counts two popups: one before
		// Retry and one after it.
		Assert.Equal(2, log.Split("\"Server error\" bootPopup(Clone)/Title").Length - 1);
		Assert.Equal(2, log.Split("AppManager: checking version at file:///nonexistent/content/contentVersion.json").Length - 1);
		// The run stops at Exit, so nothing after it in the script is reached.
		Assert.EndsWith("> tap Exit\n", log.Replace("\r", ""));
	}

	[Fact]
	public void On3GThePopupAsksAndOkContinues()
	{
		string log = PlayerRun.Run("wait 0.5\nlook\ntap OK\nwait 0.5\n", null, "DEVICE_NETWORK", "3g");
		int popup = log.IndexOf("\"Mobile data\" bootPopup(Clone)/Title", StringComparison.Ordinal);
		Assert.True(popup > 0);
		// The download must come after the popup, not before it.
		Assert.True(log.IndexOf("AppManager: downloaded", StringComparison.Ordinal) > popup);
		Assert.Contains("AppManager: starting mainScene", log);
	}

	// Without a connection: a popup while content is missing; complete content starts offline.
	[Fact]
	public void NoConnectionAsksUnlessTheContentIsComplete()
	{
		string playerData = PlayerRun.NewPlayerData();
		string log = PlayerRun.Run("wait 0.5\nlook\n", playerData, "DEVICE_NETWORK", "none");
		Assert.Contains("\"No connection\" bootPopup(Clone)/Title", log);
		Assert.DoesNotContain("AppManager: starting", log);
		// A run with the network on downloads the content into the same folder.
		PlayerRun.Run("wait 1\n", playerData);
		log = PlayerRun.Run("wait 1\n", playerData, "DEVICE_NETWORK", "none");
		Assert.DoesNotContain("checking version", log);
		Assert.Contains("AppManager: loaded 1 of 1 bundles", log);
		Assert.Contains("AppManager: starting mainScene", log);
	}

	[Fact]
	public void CancelPausesTheDownloadUntilTheUserAnswers()
	{
		// At 0.07 s the download is still running when Cancel is tapped.
		string log = PlayerRun.Run("wait 0.07\ntap Download/Cancel\nwait 0.5\nlook\ntap Continue\nwait 0.5\n");
		int popup = log.IndexOf("\"Cancel download\" bootPopup(Clone)/Title", StringComparison.Ordinal);
		Assert.True(popup > 0);
		Assert.True(log.IndexOf("AppManager: downloaded", StringComparison.Ordinal) > popup);
		log = PlayerRun.Run("wait 0.07\ntap Download/Cancel\nwait 0.5\ntap Quit\nwait 1\n");
		Assert.DoesNotContain("AppManager: downloaded", log);
		Assert.EndsWith("> tap Quit\n", log.Replace("\r", ""));
	}

	// A newer app version: optional asks and "Later" goes on; required only offers the store.
	[Fact]
	public void NewerAppVersionAsksForTheUpdate()
	{
		string folder;
		string server = NewServer(out folder);
		string version = Path.Combine(folder, "contentVersion.json");
		// An app version of 1.1 on the server gives the optional popup; a required version of 1.1
		// further down gives the required one.
		Edit(version, "\"appVersion\": \"1.0\"", "\"appVersion\": \"1.1\"");
		string log = PlayerRun.Run("wait 0.2\nlook\ntap Later\nwait 0.5\n", null, "CONTENT_SERVER", server);
		Assert.Contains("\"Update available\" bootPopup(Clone)/Title", log);
		Assert.Contains("AppManager: starting mainScene", log);
		Edit(version, "\"requiredAppVersion\": \"1.0\"", "\"requiredAppVersion\": \"1.1\"");
		log = PlayerRun.Run("wait 0.2\nlook\ntap Update\nwait 0.5\n", null, "CONTENT_SERVER", server);
		Assert.Contains("\"Update required\" bootPopup(Clone)/Title", log);
		Assert.DoesNotContain("[Later]", log);
		Assert.Contains("Application.OpenURL market://", log);
		Assert.DoesNotContain("AppManager: starting", log);
	}

	// A bundle downloads again when the server has a newer version or a local file is gone.
	[Fact]
	public void StaleOrIncompleteBundlesDownloadAgain()
	{
		string folder;
		string server = NewServer(out folder);
		string playerData = PlayerRun.NewPlayerData();
		PlayerRun.Run("wait 1\n", playerData, "CONTENT_SERVER", server);
		// A higher database version than the one already downloaded makes the next run fetch the
		// content again.
		Edit(Path.Combine(folder, "contentDatabase.json"), "\"_version\": 1", "\"_version\": 2");
		Assert.Contains("AppManager: downloaded", PlayerRun.Run("wait 1\n", playerData, "CONTENT_SERVER", server));
		// A local file missing from app_content also makes the next run download.
		File.Delete(Path.Combine(playerData, "app_content", "assets", "langEN.json"));
		Assert.Contains("AppManager: downloaded", PlayerRun.Run("wait 1\n", playerData, "CONTENT_SERVER", server));
	}

	// Once the content is loaded the screens show its text, not the shipped text.
	[Fact]
	public void TextOfTheDownloadedContentShows()
	{
		string folder;
		string server = NewServer(out folder);
		Edit(Path.Combine(folder, "assets", "langEN.json"), "Welcome to the arena!", "Welcome, newcomer!");
		Assert.Contains("\"Welcome, newcomer! Tap to begin", PlayerRun.Run("wait 3\nlook\n", null, "CONTENT_SERVER", server));
	}

	[Fact]
	public void TooLittleFreeSpaceAsksBeforeDownloading()
	{
		// With 100 as the free space the popup shows again after Retry, and nothing downloads.
		string log = PlayerRun.Run("wait 0.5\nlook\ntap Retry\nwait 0.5\nlook\n", null, "DEVICE_FREE_SPACE", "100");
		Assert.Equal(2, log.Split("\"Not enough space\" bootPopup(Clone)/Title").Length - 1);
		Assert.DoesNotContain("AppManager: downloaded", log);
	}

	[Fact]
	public void FileMissingOnTheServerShowsMissingFiles()
	{
		string folder;
		string server = NewServer(out folder);
		File.Delete(Path.Combine(folder, "assets", "langEN.json"));
		string log = PlayerRun.Run("wait 0.5\nlook\ntap Retry\nwait 0.5\nlook\n", null, "CONTENT_SERVER", server);
		Assert.Equal(2, log.Split("\"Missing files\" bootPopup(Clone)/Title").Length - 1);
		Assert.DoesNotContain("AppManager: loaded", log);
	}
}
