/*
 * Drives the player through situations that reach outside services and checks what it prints and
 * how currency and saves change. Helpers write saves that put the start at a known screen, and
 * WinAndGoToLeagueMenu plays the last fight of a tournament to reach the review popup; tests then
 * feed service events through the managers' Raise methods and read the calls the game logs back.
 * PlayerRun.Do and EnginePlayer.Do continue the world the last Run left, so each test's steps only
 * make sense in their order.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// Outside services: the review request, the offer wall, placements, push restart, background and foreground,
// and the welcome-back image.
public class ServicesTests
{
	// A save past the tutorial in the last fight of tournament 0/0/1: the start enters enemy selection.
	private static string LastFightOfTournament1()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		SaveTests.ChangeSave(data, root =>
		{
			SaveObject tournament = (SaveObject)root["Tournament"];
			foreach (string tag in new[] { "League", "TournamentSet", "Combat" })
				tournament[tag] = 0;
			tournament["Tournament"] = 1;
			tournament["Tier"] = 2;
			tournament["InProgress"] = true;
			tournament["TournamentEnd"] = false;
			// Past level 5 the win's XP crosses no level, so no level-up window comes between.
			SaveTests.Profile(root)["CurrentLevel"] = 5;
		});
		return data;
	}

	// Wins that fight through the player (the enemy's hit points taken at once, as the combat tests do), then goes
	// to the league menu by the event the victory window raises.
	private static void WinAndGoToLeagueMenu(string data)
	{
		// Run starts a fresh process on the save; 100000 damage is far above the enemy's hit
		// points, and the 14-second wait lets the victory reach TournamentEnd.
		PlayerRun.Run("wait 6\ntap Fight\nwait 4\n", data);
		CombatController combat = GameObject.Find("CombatController").GetComponent<CombatController>();
		combat.EnemyControllerWrapper.ReduceHitPoints(100000);
		PlayerRun.Do("wait 14");
		Assert.True(GameObject.Find("LeagueManager").GetComponent<LeagueManager>().TournamentEnd);
		// The victory window's Continue, then the tournament window's, lead to the league menu.
		PlayerRun.Do("tap buttonBack\nwait 2\ntap buttonBack\nwait 3");
	}

	private static string PastTutorial()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		return data;
	}

	private static int HardCurrency
	{
		get { return GameManager.Instance.PlayerProfile.CurrentHardCurrency; }
	}

	private static int SavedHardCurrency(string data)
	{
		return (int)SaveTests.SavedProfile(data)["CurrentHardCurrency"];
	}

	private static Hashtable Push(bool restart)
	{
		// The payload is shaped like an APNs message: an aps dictionary with an alert text, plus a
		// restart key only when asked for.
		Hashtable payload = new Hashtable { { "aps", new Hashtable { { "alert", "New content" } } } };
		if (restart)
			payload["restart"] = 1;
		return payload;
	}

	[Fact]
	public void ReviewAfterTournament1WonRateAwardsFiveCreditsAfterTwoSecondsAndNeverAsksAgain()
	{
		string data = LastFightOfTournament1();
		WinAndGoToLeagueMenu(data);
		int before = HardCurrency;
		// The log is split on "screen:", so screens[1] is the first look and screens[2] the
		// second; at 1.5 s after Rate no credits have come yet, and one second more brings them.
		string log = PlayerRun.Do("look\ntap Rate\nwait 1.5\nlook");
		string[] screens = log.Split("screen:");
		Assert.Contains("[Rate] flowPopup(Clone)/ButtonOne", screens[1]);
		Assert.Contains("[Cancel] flowPopup(Clone)/ButtonTwo", screens[1]);
		Assert.Contains("Application.OpenURL market://details?id=", log);
		Assert.DoesNotContain("flowPopup", screens[2]);
		Assert.Equal(before, HardCurrency);
		PlayerRun.Do("wait 1");
		Assert.Equal(before + 5, HardCurrency);
		Assert.Equal(before + 5, SavedHardCurrency(data));
		// RateGame reads 2 once the review is rated; after Cancel (next test) it stays 0.
		Assert.Equal(2, PlayerPrefs.GetInt("RateGame"));

		// A fresh start on the same save shows the league menu's Bronze Cup without the review
		// popup, and the credits aren't given again.
		log = PlayerRun.Run("wait 3\nlook\n", data);
		Assert.Contains("[Bronze Cup]", log);
		Assert.DoesNotContain("[Rate]", log);
		Assert.Equal(before + 5, HardCurrency);
	}

	[Fact]
	public void RateLeftBeforeTheAwardKeepsTheReviewAndItsRewardForTheNextStart()
	{
		string data = LastFightOfTournament1();
		WinAndGoToLeagueMenu(data);
		int before = HardCurrency;
		PlayerRun.Do("tap Rate\nwait 1");
		// End is wrapped in Log only to keep its printing out of the test output.
		PlayerRun.Log(EnginePlayer.End);

		Assert.Contains("[Rate] flowPopup(Clone)/ButtonOne", PlayerRun.Run("wait 3\nlook\n", data));
		Assert.Equal(before, HardCurrency);
	}

	[Fact]
	public void ReviewLaterOnlyClosesThePopupSoTheNextStartAsksAgain()
	{
		string data = LastFightOfTournament1();
		WinAndGoToLeagueMenu(data);
		int before = HardCurrency;
		string log = PlayerRun.Do("tap Cancel\nwait 3\nlook");
		Assert.DoesNotContain("flowPopup", log.Split("screen:")[1]);
		Assert.DoesNotContain("Application.OpenURL", log);
		Assert.Equal(before, HardCurrency);
		Assert.Equal(0, PlayerPrefs.GetInt("RateGame"));

		Assert.Contains("[Rate] flowPopup(Clone)/ButtonOne", PlayerRun.Run("wait 3\nlook\n", data));
	}

	[Fact]
	public void OfferWallPointsBecomeHardCurrencyOnceAndAreSpentOnlyAfterASave()
	{
		string data = PastTutorial();
		PlayerRun.Run("wait 3\n", data);
		string log = PlayerRun.Log(() =>
		{
			// Two grants of 50 in a row add only 50 (20 to 70), and the game saves before it asks
			// the service to spend the points.
			TapjoyAndroidManager.RaiseEarnedTapPoints("50");
			TapjoyAndroidManager.RaiseEarnedTapPoints("50");
		});
		Assert.Equal(70, HardCurrency);
		Assert.Equal(70, SavedHardCurrency(data));
		Assert.Contains("TapjoyAndroid.spendTapPoints: 50", log);

		// After a one-second wait a new grant is taken (120); the spend failure then takes those
		// 50 back, and the file still holds 70.
		EnginePlayer.Do("wait 1");
		TapjoyAndroidManager.RaiseEarnedTapPoints("50");
		Assert.Equal(120, HardCurrency);
		TapjoyAndroidManager.RaiseSpendPointsFailed("50");
		Assert.Equal(70, HardCurrency);
		Assert.Equal(70, SavedHardCurrency(data));

		// Replacing the save file with a folder makes the next save fail, so the grant logs "Save
		// failed" and asks for no spend.
		File.Delete(SaveTests.SavePath(data));
		Directory.CreateDirectory(SaveTests.SavePath(data));
		log = PlayerRun.Log(() => TapjoyAndroidManager.RaiseEarnedTapPoints("30"));
		Assert.DoesNotContain("spendTapPoints", log);
		Assert.Contains("Save failed", log);
	}

	[Fact]
	public void BackgroundOutsideCombatRestartsOnlyAfterMoreThanSixtySeconds()
	{
		// The log is split at each background command so each part holds only what followed it: 5
		// seconds away asks for the offer-wall points, 70 seconds restarts into the league menu.
		string log = PlayerRun.Run("wait 3\nbackground 5\nwait 1\nbackground 70\nwait 3\n", PastTutorial());
		string[] parts = log.Split("> background 70");
		Assert.Contains("TapjoyAndroid.getTapPoints", parts[0].Split("> background 5")[1]);
		Assert.DoesNotContain("AppManager: restart", parts[0]);
		Assert.Contains("AppManager: restart", parts[1]);
		Assert.Contains("AppManager: starting mainScene", parts[1]);
		Assert.Equal(GameManager.State.LEAGUE_SELECT, GameManager.Instance.CurrentState);
	}

	[Fact]
	public void PushWithRestartKeyRestartsTheApp()
	{
		PlayerRun.Run("wait 3\n", PastTutorial());
		string log = PlayerRun.Log(() =>
		{
			EtceteraManager.RaiseRemoteNotificationReceived(Push(false));
			EnginePlayer.Do("wait 1");
		});
		Assert.Contains("Received push notification: New content", log);
		Assert.DoesNotContain("AppManager: restart", log);

		log = PlayerRun.Log(() =>
		{
			EtceteraManager.RaiseRemoteNotificationReceived(Push(true));
			EnginePlayer.Do("wait 3");
		});
		Assert.Contains("AppManager: restart", log);
		Assert.Contains("AppManager: starting mainScene", log);
		// A grant after the restart adds 50 once, taking hard currency from 20 to 70.
		TapjoyAndroidManager.RaiseEarnedTapPoints("50");
		Assert.Equal(70, HardCurrency);
	}

	[Fact]
	public void InCombatNeitherBackgroundNorPushRestarts()
	{
		// A new player starts in the tutorial's first fight, where neither a 70-second background
		// nor a restart push is expected to act, or even log the push.
		string log = PlayerRun.Run("wait 3\nbackground 70\nwait 1\n", PlayerRun.NewPlayerData());
		Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
		log += PlayerRun.Log(() =>
		{
			EtceteraManager.RaiseRemoteNotificationReceived(Push(true));
			EnginePlayer.Do("wait 1");
		});
		Assert.DoesNotContain("AppManager: restart", log);
		Assert.DoesNotContain("Received push notification", log);
	}

	[Fact]
	public void LaunchPlacementAsksForTheFeaturedAppOnceAndMoreGamesOpensTheOfferWall()
	{
		// Splitting at "tap Bronze Cup" separates the launch, which asks for the featured app,
		// from the later screens, which must not ask again while More games opens the offers.
		string log = PlayerRun.Run("wait 3\ntap Bronze Cup\nwait 1\ntap Fight\nwait 3\ntap More games\nwait 0.5\n", PastTutorial());
		string[] parts = log.Split("> tap Bronze Cup");
		Assert.Contains("TapjoyAndroid.getFeaturedApp", parts[0]);
		Assert.DoesNotContain("TapjoyAndroid.getFeaturedApp", parts[1]);
		Assert.Contains("TapjoyAndroid.showOffers", parts[1]);
	}

	// Loses a tutorial fight after the given number of earlier defeats, then goes to enemy selection.
	private static string LoseTutorialFight(int defeatsBefore)
	{
		string data = PlayerRun.NewPlayerData();
		// DefeatedTimesTutorial sets how many tutorial defeats came before; the fight is then lost
		// through the combat controller's end event.
		SaveTests.WriteSave(data, root => ((SaveObject)root["PlayerProfile"])["DefeatedTimesTutorial"] = defeatsBefore);
		PlayerRun.Run("wait 3\n", data);
		return PlayerRun.Log(() =>
		{
			CombatController combat = GameObject.Find("CombatController").GetComponent<CombatController>();
			combat.EventOnCombatEnd(false, false, false);
			combat.EventOnGoToEnemySelection();
			EnginePlayer.Do("wait 3");
		});
	}

	[Fact]
	public void TutorialDefeatPlacementComesAfterTheThirdDefeat()
	{
		// With 1 earlier defeat this is the second and nothing is asked for; with 2 it is the
		// third and the featured app is asked for.
		Assert.DoesNotContain("TapjoyAndroid.getFeaturedApp", LoseTutorialFight(1));
		Assert.Contains("TapjoyAndroid.getFeaturedApp", LoseTutorialFight(2));
	}

	private static Texture WelcomeImage
	{
		get { return GameObject.Find("WelcomeBack").GetComponent<WelcomeBackController>()._displayImage.renderer.material.mainTexture; }
	}

	// The start shows the welcome image the content server's folder serves; where it can't be had, the fallback
	// once the four tries have failed.
	[Fact]
	public void TheStartShowsTheWelcomeImageOrAfterFourFailedTriesTheFallback()
	{
		// Without CONTENT_SERVER welcome.png is shown within 0.06 s; pointing it at an empty
		// folder as a file URI leaves no texture at 0.06 s and the fallback by 0.19 s in all.
		PlayerRun.Run("wait 0.06\n");
		Assert.Equal("welcome.png", WelcomeImage.name);
		PlayerRun.Run("wait 0.06\n", null, "CONTENT_SERVER", new Uri(PlayerRun.NewPlayerData() + "/").AbsoluteUri);
		Assert.Null(WelcomeImage);
		PlayerRun.Do("wait 0.13");
		Assert.Equal("welcomeBackFallback", WelcomeImage.name);
	}
}
