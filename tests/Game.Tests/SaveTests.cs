/*
 * Builds save files for other tests and checks how the game reads and writes its save. The helpers
 * start from the initial save asset, edit its SaveObject tree, and write it where the game looks
 * under PLAYER_DATA; WriteInTournamentSave lays a second edit over WritePastTutorialSave through
 * ChangeSave, so those calls must come in that order. The tests then run the player and compare
 * the live profile or the reloaded file with what was set, and exercise SaveDocument's
 * conversions, defaults and failure results directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class SaveTests
{
	// Where the game keeps its save: the device's "etc" folder under PLAYER_DATA.
	internal static string SavePath(string playerData)
	{
		return Path.Combine(playerData, "app_etc", "savegame");
	}

	// Writes the initial save (data/assets/flowInitialSave.json), changed by `change`, as the game's save file.
	internal static void WriteSave(string playerData, Action<SaveObject> change)
	{
		// The asset wraps the save: only its _saveData property is the save itself, parsed again
		// from its raw JSON text.
		string asset = File.ReadAllText(Path.Combine(EngineSettings.DataFolder, "assets", "flowInitialSave.json"));
		using (JsonDocument json = JsonDocument.Parse(asset))
		{
			SaveDocument doc = SaveDocument.Parse(json.RootElement.GetProperty("_saveData").GetRawText());
			change(doc.Root);
			// The folder is created before writing, and the save is asserted to succeed so a
			// broken setup fails here rather than later in the test that relies on it.
			Directory.CreateDirectory(Path.GetDirectoryName(SavePath(playerData)));
			Assert.True(doc.Save(SavePath(playerData)));
		}
	}

	// A save past the tutorial (its tournament won once, no tournament in progress): the start goes to the league menu.
	internal static void WritePastTutorialSave(string playerData)
	{
		WriteSave(playerData, root =>
		{
			SaveObject tutorial = (SaveObject)root["Tutorial"];
			tutorial["FirstPlay"] = false;
			tutorial["FinishedCombatBeforeStoreTutorial"] = true;
			tutorial["FinishedStoreTutorial"] = true;
			((SaveObject)root["Tournament"])["Completed"] = List(List(0, 0, 0, 1));
		});
	}

	// Past the tutorial, in the second tournament with its first tier won: the start goes to enemy selection.
	internal static void WriteInTournamentSave(string playerData)
	{
		WritePastTutorialSave(playerData);
		// ChangeSave reloads the file just written, so it only works after WritePastTutorialSave
		// has created it.
		ChangeSave(playerData, root =>
		{
			SaveObject tournament = (SaveObject)root["Tournament"];
			tournament["Tournament"] = 1;
			tournament["Tier"] = 1;
			tournament["InProgress"] = true;
			tournament["Statuses"] = List(List(0, 0, (int)TournamentData.CombatData.CombatStatus.FINISHED));
		});
	}

	// Changes the game's save file by `change` on its root.
	internal static void ChangeSave(string playerData, Action<SaveObject> change)
	{
		// Load gives null for a missing file (checked in the last test), so the save must already
		// exist or doc.Root throws.
		SaveDocument doc = SaveDocument.Load(SavePath(playerData));
		change(doc.Root);
		Assert.True(doc.Save(SavePath(playerData)));
	}

	// A save array of these values.
	internal static SaveArray List(params SaveValue[] values)
	{
		SaveArray list = new SaveArray();
		foreach (SaveValue value in values)
			list.Add(value);
		return list;
	}

	/// <summary>
	/// The profile object inside a save root, used both while editing a save and after loading one.
	/// </summary>
	internal static SaveObject Profile(SaveObject root)
	{
		return (SaveObject)root["PlayerProfile"];
	}

	// The player profile in the game's save file.
	internal static SaveObject SavedProfile(string playerData)
	{
		return Profile(SaveDocument.Load(SavePath(playerData)).Root);
	}

	[Fact]
	public void NewPlayerStartsFromTheInitialSaveAndWritesIt()
	{
		string data = PlayerRun.NewPlayerData();
		// With no save file in the fresh folder, the start logs that it loads the initial save and
		// enters the tutorial, with the achievements manager's instance shared by GameManager.
		string log = PlayerRun.Run("wait 2\n", data);
		Assert.Contains("Loading Initial save", log);
		Assert.True(GameObject.Find("TutorialManager").GetComponent<TutorialManager>().FirstPlay);
		Assert.Same(GameManager.Instance._achievementsManager, AchievementsManager.Instance);
		// The file is written at the first change the code saves: here, the end of the first fight.
		Assert.Null(SaveDocument.Load(SavePath(data)));
		CombatController combat = GameObject.Find("CombatController").GetComponent<CombatController>();
		// Taking all of the enemy's hit points ends that fight; the three-second wait lets the
		// game get to its save.
		combat.EnemyControllerWrapper.ReduceHitPoints(combat.EnemyControllerWrapper.CurrentHitPoints);
		EnginePlayer.Do("wait 3");
		SaveDocument saved = SaveDocument.Load(SavePath(data));
		Assert.NotNull(saved);
		Assert.Equal(GameManager.Instance.PlayerProfile.CurrentSoftCurrency, (int)Profile(saved.Root)["CurrentSoftCurrency"]);
		// Slot 3 of PlayerEquipment holds the equipped weapon's id.
		Assert.Equal("WeaponGladius", (string)((SaveArray)Profile(saved.Root)["PlayerEquipment"])[3]);
	}

	[Fact]
	public void ChangedProfileSurvivesSaveAndNextStart()
	{
		string data = PlayerRun.NewPlayerData();
		WritePastTutorialSave(data);
		PlayerRun.Run("wait 2\n", data);
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		// Worked numbers: 500 + 700 soft gives 1200; 150 XP crosses the 100 that level 1 needs,
		// leaving level 2 with 50 XP and 3 stat points; equipping Drusus makes AttackPower 18; the
		// level-up counts once in the saved achievements.
		profile.AddSoftCurrency(700);
		profile.AddXP(150);
		ItemData drusus = GameManager.Instance.ItemDatabase["WeaponDrusus"];
		profile.AddItem(drusus);
		profile.EquipItem((ItemEquippable)drusus);
		profile.AddItem(GameManager.Instance.StoreDatabase["HealthPotion_store"]);
		// The second Run resets statics and starts from the file alone, so this save must succeed
		// for anything above to survive.
		Assert.True(GameManager.Instance.SaveImmediately());

		// The absent initial-save line shows this start read the file written above.
		string log = PlayerRun.Run("wait 2\n", data);
		Assert.DoesNotContain("Loading Initial save", log);
		profile = GameManager.Instance.PlayerProfile;
		Assert.Equal(1200, profile.CurrentSoftCurrency);
		Assert.Equal(2, profile.CurrentLevel);
		Assert.Equal(50, profile.CurrentXp);
		Assert.Equal(3, profile.StatPointsBuffer);
		Assert.Equal("WeaponDrusus", profile.PlayerEquipment.Weapon.Id);
		Assert.Equal(1, profile.PlayerInventory.GetItemAmount(drusus));
		Assert.Equal(4, profile.PlayerConfig.ItemHealthPotion.Amount);
		Assert.Equal(18, profile.PlayerConfig.Stats.AttackPower);
		Assert.Equal(1, (int)((SaveObject)SaveDocument.Load(SavePath(data)).Root["Achievements"])["LevelUps"]);
	}

	[Fact]
	public void APotionAndACombatResultAreSavedAtOnce()
	{
		string data = PlayerRun.NewPlayerData();
		WriteInTournamentSave(data);
		// The potion's effect must reach the file with no wait after the tap: AttackPotionUsed is
		// true and the inventory's item list holds 6 entries.
		PlayerRun.Run("wait 1\ntap Attack potion\n", data);
		SaveObject profile = SavedProfile(data);
		Assert.True(profile["AttackPotionUsed"]);
		Assert.Equal(6, ((SaveArray)((SaveObject)profile["Inventory"])["Items"]).Count());

		EnginePlayer.Do("wait 3");
		EnginePlayer.Do("tap Fight");
		EnginePlayer.Do("wait 3");
		// Ending the fight as a win through the controller's event, with no wait after, must
		// already have saved: the potion flag is cleared and the tier moves from 1 to 2.
		GameObject.Find("CombatController").GetComponent<CombatController>().EventOnCombatEnd(true, false, false);
		SaveDocument saved = SaveDocument.Load(SavePath(data));
		Assert.False(Profile(saved.Root)["AttackPotionUsed"]);
		Assert.Equal(2, (int)((SaveObject)saved.Root["Tournament"])["Tier"]);
	}

	[Fact]
	public void UnreadableSaveFallsBackToANewGame()
	{
		string data = PlayerRun.NewPlayerData();
		Directory.CreateDirectory(Path.GetDirectoryName(SavePath(data)));
		// Text that isn't a save makes the start log that it is unreadable and fall back to the
		// initial save, with its 500 soft currency.
		File.WriteAllText(SavePath(data), "not a save");
		string log = PlayerRun.Run("wait 2\n", data);
		Assert.Contains("Save unreadable", log);
		Assert.Contains("Loading Initial save", log);
		Assert.Equal(500, GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
	}

	[Fact]
	public void SaveFileReadsBackWhatItWroteMissingValuesReadAsDefaultsAndFailuresDontThrow()
	{
		// The file goes straight into a fresh folder outside the game's save path, so no run of
		// the player is involved.
		string path = Path.Combine(PlayerRun.NewPlayerData(), "savegame");
		SaveDocument doc = new SaveDocument();
		doc.Version = 3;
		doc.Root["Text"] = "x";
		doc.Root["Hp"] = 812.6f;
		doc.Root["On"] = true;
		doc.Root["List"] = List("a", 7);
		doc.Root["Child"] = new SaveObject();
		Assert.True(doc.Save(path));

		SaveDocument back = SaveDocument.Load(path);
		Assert.Equal(3, back.Version);
		Assert.Equal("x", (string)back.Root["Text"]);
		// 812.6 stored as a float reads back through the int conversion as 812, so that conversion
		// truncates rather than rounds.
		Assert.Equal(812, (int)back.Root["Hp"]);
		Assert.True(back.Root["On"]);
		Assert.Equal(7, (int)((SaveArray)back.Root["List"])[1]);
		Assert.IsType<SaveObject>(back.Root["Child"]);

		// A missing key or index is null, and every conversion takes null.
		Assert.Null(back.Root["Missing"]);
		Assert.Null((SaveArray)back.Root["Missing"]);
		Assert.Equal(0, (int)back.Root["Missing"]);
		Assert.False(back.Root["Missing"]);
		Assert.Null((string)back.Root["Missing"]);
		Assert.Null(((SaveArray)back.Root["List"])[5]);

		// A save that can't be written is false, a missing file null.
		Assert.False(new SaveDocument().Save(Path.Combine(path, "no-such-folder", "savegame")));
		Assert.Null(SaveDocument.Load(path + "2"));
	}
}
