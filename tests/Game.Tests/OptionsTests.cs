/*
 * Runs the game from a save in the middle of a tournament with a chosen playerprefs.json, opens
 * the options window from enemy selection or the fight's pause menu, and checks the tabs, the
 * toggles and their effects on audio, purchases, blood and text lookup. Data writes the prefs file
 * and can set the soft currency; Run puts a 5 s wait before each script so that it begins in enemy
 * selection; Screens drops the text before the first look. Several tests run twice on the same
 * data directory, so the second run reads the settings the first run wrote.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The options window (enemy selection's options button, the pause menu's settings), the settings it switches, the English texts.
public class OptionsTests
{
	private const string Settings = "OptionsWindow/Window/List/Settings/";

	// A save in the middle of a tournament (the start ends in enemy selection), with these PlayerPrefs.
	private static string Data(string prefs = "{}", int soft = 0)
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		// A JSON object of pref names and values: "{}" leaves every toggle at its default, and a 0
		// turns a toggle off, as {"CrowdFeedback":0} does.
		File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs);
		// A soft value of 0 leaves the saved currency as it was.
		if (soft > 0)
		{
			SaveTests.ChangeSave(data, root => SaveTests.Profile(root)["CurrentSoftCurrency"] = soft);
		}
		return data;
	}

	private static string Run(string commands, string data)
	{
		return PlayerRun.Run("wait 5\n" + commands, data);
	}

	private static string[] Screens(string commands, string data)
	{
		return Run(commands, data).Split("screen:").Skip(1).ToArray();
	}

	private static AudioSource Source(bool music)
	{
		// The music source is taken to be the looping one and the effects source the non-looping
		// one; Single throws if not exactly one source matches.
		return SoundManager.Instance.GetComponentsInChildren<AudioSource>().Single(s => s.loop == music);
	}

	[Fact]
	public void OptionsOpenOnTheSettingsTabWithEachToggleState()
	{
		// Element 1 is the first look's screen, and it runs on to the end of the log, taking in
		// the Content tap that follows.
		string screen = Run("tap Options\nwait 0.2\nlook\ntap Content/Button\n", Data("{\"CrowdFeedback\":0}")).Split("screen:")[1];
		Assert.Contains("\"Music\" " + Settings + "Music/Title", screen);
		Assert.Contains("[Off] " + Settings + "Crowd/Button", screen);
		Assert.Contains("\"Off\" " + Settings + "Crowd/Button/Switch/Label", screen);
		foreach (string on in new[] { "Music", "Sound", "BuyingConfirmation", "PushNotifications" })
			Assert.Contains("[On] " + Settings + on + "/Button", screen);
		Assert.Contains("[More games] " + Settings + "Content/Button", screen);
		Assert.DoesNotContain("Violence", screen);
		Assert.DoesNotContain("SocialTitle", screen);
		Assert.DoesNotContain("OptionsWindow/Panels", screen);
		// The main camera is off while the options window is open.
		Assert.False(Camera.main.enabled);
		// The offers call is searched for only from the Content tap on, tying it to the More games
		// button.
		Assert.Contains("TapjoyAndroid.showOffers", screen.Substring(screen.IndexOf("> tap Content")));
	}

	[Fact]
	public void MusicAndPushSwitchedOffStayOffAfterARestartAndTheMusicIsSilent()
	{
		string data = Data();
		// The first run switches both off; the second run on the same data starts again and must
		// show them still off.
		Screens("tap Options\nwait 0.2\ntap Music/Button\ntap PushNotifications/Button\n", data);
		Assert.True(Source(true).mute);
		string screen = Screens("tap Options\nwait 0.2\nlook\n", data)[0];
		Assert.Contains("[Off] " + Settings + "Music/Button", screen);
		Assert.Contains("[Off] " + Settings + "PushNotifications/Button", screen);
		Assert.Contains("[On] " + Settings + "Sound/Button", screen);
		Assert.Equal("flowBgmEnemySelection", Source(true).clip.name);
		Assert.True(Source(true).mute);
	}

	[Fact]
	public void SoundEffectsPlayOnlyWhileSwitchedOn()
	{
		string data = Data();
		Run("tap Options\nwait 0.2\ntap Sound/Button\ntap OK\ntap Attack potion\n", data);
		Assert.False(Source(false).isPlaying);
		// The first run left sound off, so this tap turns it back on and the potion tap's effect
		// plays.
		Run("tap Options\nwait 0.2\ntap Sound/Button\ntap OK\ntap Stamina potion\n", data);
		Assert.True(Source(false).isPlaying);
	}

	[Fact]
	public void EachTabShowsOnlyItsPanelAndAboutShowsTheBuild()
	{
		string[] screens = Screens("tap Options\nwait 0.2\ntap Help\nlook\ntap Combos\nlook\ntap Credits\nlook\ntap About\nlook\ntap Settings\nlook\n", Data());
		string[] panels = { "Help/Text", "Combo/Text", "Credits/Text", "About/Text", "Settings/Music" };
		for (int i = 0; i < panels.Length; i++)
			for (int j = 0; j < panels.Length; j++)
				Assert.Equal(i == j, screens[i].Contains("OptionsWindow/Window/List/" + panels[j]));
		Assert.Contains("\"Swipe across the screen", screens[0]);
		// Tag and APID are empty in this build's text.
		Assert.Contains("\"Version 1.0 (build 1)\nContent: content1\nTag: \nAPID: \" OptionsWindow/Window/List/About/Text", screens[3]);
	}

	[Fact]
	public void OkAndTheBackKeyReturnToEnemySelectionOrToThePausedFight()
	{
		string[] screens = Screens("tap Options\nwait 0.2\ntap OK\nlook\ntap Options\nwait 0.2\ntap Help\nkey Escape\nlook\ntap Options\nlook\n"
			+ "tap Fight\nwait 4\nkey Escape\nwait 0.2\ntap Settings\nwait 0.2\nlook\ntap OK\nlook\ntap Settings\nwait 0.2\nkey Escape\nlook\n", Data());
		// Screens 0 and 1 follow OK and Escape in enemy selection, 2 the reopened window on the
		// Help panel, 3 the settings from the pause menu, and 4 and 5 OK and Escape from there.
		for (int i = 0; i < 2; i++)
		{
			Assert.DoesNotContain("OptionsWindow", screens[i]);
			Assert.Contains("[Fight] EnemySelectionUI/Fight", screens[i]);
			Assert.DoesNotContain("Are you sure?", screens[i]);
		}
		Assert.Contains("OptionsWindow/Window/List/Help/Text", screens[2]);
		Assert.Contains("[On] " + Settings + "Music/Button", screens[3]);
		Assert.DoesNotContain("PauseOverlay", screens[3]);
		for (int i = 4; i < 6; i++)
		{
			Assert.DoesNotContain("OptionsWindow", screens[i]);
			Assert.Contains("[Restart] PauseOverlay/Restart", screens[i]);
		}
		// Closing the options window leaves the fight paused.
		Assert.False(GameObject.Find("CombatController").GetComponent<CombatController>().IsNotPaused());
	}

	[Fact]
	public void TextLookupGivesNullForAMissingIdOrLanguage()
	{
		Screens("tap Options\nwait 0.2\n", Data());
		Assert.Equal("Options", LocaleManager.GetString("OPTIONS_TITLE"));
		Assert.Null(LocaleManager.GetString("NO_SUCH_TEXT"));
		// A missing id and an empty id both look up to null.
		Assert.Null(LocaleManager.GetString(""));

		// A container with only an English locale: loading FR leaves the manager uninitialised and
		// lookups null, and the lowercase "en" still loads English.
		LocaleContainer container = new GameObject("Locales").AddComponent<LocaleContainer>();
		container._locales = new[] { new LocaleContainer.Locale { _lang = "EN", _langDatabaseId = "langEN" } };
		LocaleManager.LoadDatabase("FR");
		Assert.False(LocaleManager.Initialized);
		Assert.Null(LocaleManager.GetString("OPTIONS_TITLE"));
		LocaleManager.LoadDatabase("en");
		Assert.Equal("Options", LocaleManager.GetString("OPTIONS_TITLE"));
	}

	[Fact]
	public void WithBuyingConfirmationOffAStorePurchaseGoesThroughWithoutItsPopup()
	{
		// 500 coins before and 200 after, so the card cost 300, and no popup asked first.
		string screen = Screens("tap Options\nwait 0.2\ntap BuyingConfirmation/Button\ntap OK\ntap Store\nwait 1\ntap Card1/BtnBuy\nwait 0.2\nlook\n", Data("{}", 500))[0];
		Assert.Contains("\"200\" StoreController/SoftCurrency", screen);
		Assert.Contains("[Equipped] StoreController/List/Card1/BtnEquipped", screen);
		Assert.DoesNotContain("Popup", screen);
	}

	[Fact]
	public void ViolenceOffLeavesNoBloodPoolUnderTheFallenEnemy()
	{
		foreach (bool violence in new[] { true, false })
		{
			Screens("tap Fight\nwait 4\n", Data(violence ? "{}" : "{\"ViolenceEnabled\":0}"));
			// 100000 damage fells the enemy; 6 s later a blood pool exists only when violence is
			// on.
			GameObject.Find("CombatController").GetComponent<CombatController>().EnemyControllerWrapper.ReduceHitPoints(100000);
			EnginePlayer.Do("wait 6");
			Assert.Equal(violence, UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Any(t => t.name == "_bloodPool(Clone)"));
		}
	}

	[Fact]
	public void EveryScreenShowsEnglishTextsNotIds()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WritePastTutorialSave(data);
		string log = Run("look\ntap Bronze Cup\nwait 1\ntap Store\nwait 1\ntap BtnStats\nwait 1\nlook\ntap Store\nwait 1\nlook\ntap Card1/BtnBuy\nwait 0.3\nlook\n", data)
			+ Run("look\ntap Options\nwait 0.2\ntap Help\nlook\ntap Combos\nlook\ntap Credits\nlook\ntap About\nlook\ntap OK\n"
			+ "tap Fight\nwait 4\nlook\nkey Escape\nwait 0.3\nlook\nkey Escape\n", Data());
		GameObject.Find("CombatController").GetComponent<CombatController>().EnemyControllerWrapper.ReduceHitPoints(100000);
		string victory = PlayerRun.Do("wait 8\nlook");
		// The last two screens are the victory window and the screen after the final run.
		string[] screens = (log + victory + PlayerRun.Run("wait 5\nlook\n")).Split("screen:").Skip(1).ToArray();
		Assert.Contains("VictoryWindow", screens[screens.Length - 2]);
		Assert.Contains("Tutorial", screens[screens.Length - 1]);
		foreach (string screen in screens)
			Assert.DoesNotMatch("\n  [\\[\"][^\n]*\\b[A-Z][A-Z0-9]*_[A-Z0-9_]+\\b", screen);
	}

	[Fact]
	public void CrowdSwitchedOffInThePauseMenuIsSilentFromTheRestartedFight()
	{
		Run("tap Fight\nwait 4\n", Data());
		AudioSource ambience = GameObject.Find("Crowd/Ambience").GetComponent<AudioSource>();
		Assert.True(ambience.isPlaying);
		// Restart in the pause menu asks for confirmation; after OK the new fight runs unpaused
		// with the crowd ambience stopped.
		PlayerRun.Do("key Escape\nwait 0.2\ntap Settings\nwait 0.2\ntap Crowd/Button\ntap OK\ntap Restart\nwait 0.3\ntap OK\nwait 4");
		Assert.True(GameObject.Find("CombatController").GetComponent<CombatController>().IsNotPaused());
		Assert.False(ambience.isPlaying);
	}

	[Fact]
	public void CrowdSwitchedOffInThePauseMenuIsSilentWhenTheFightResumes()
	{
		Run("tap Fight\nwait 4\n", Data());
		// Resume, unlike Restart, goes back into the same fight, which must also keep the ambience
		// silent.
		PlayerRun.Do("key Escape\nwait 0.2\ntap Settings\nwait 0.2\ntap Crowd/Button\ntap OK\ntap PauseOverlay/Resume\nwait 0.5");
		Assert.True(GameObject.Find("CombatController").GetComponent<CombatController>().IsNotPaused());
		Assert.False(GameObject.Find("Crowd/Ambience").GetComponent<AudioSource>().isPlaying);
	}
}
