/*
 * Each test writes a save with Save, runs the game to the enemy selection through PlayerRun.Run
 * and checks the look output, the saved profile, scene objects or GameManager state. Some tests go
 * on driving the same run with EnginePlayer.Do after Run returns. Save starts from the
 * in-tournament save, sets the HP to 400, replaces every potion item with the given counts and
 * then lets change edit the profile. EnemyClip reads the enemy model's clip from a private field
 * by reflection.
 */
using System;
using UnityEngine;
using Xunit;

public class EnemySelectionTests
{
	// In the second tournament, before its second fight, at 400 of 950 HP, with the potions given; `change` edits the profile.
	private static string Save(int hp, int attack, int stamina, Action<SaveObject> change = null)
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		SaveTests.ChangeSave(data, root =>
		{
			SaveObject profile = SaveTests.Profile(root);
			profile["CurrentHP"] = 400;
			SaveArray items = new SaveArray();
			// Item entries are arrays led by their id; any id containing Potion is left out, so
			// only the counts below remain.
			foreach (SaveArray item in (SaveArray)((SaveObject)profile["Inventory"])["Items"])
				if (!((string)item[0]).Contains("Potion"))
					items.Add(item);
			string[] ids = { "HealthPotion", "AttackPotion", "StaminaPotion" };
			int[] amounts = { hp, attack, stamina };
			for (int i = 0; i < 3; i++)
				if (amounts[i] > 0)
					items.Add(SaveTests.List(ids[i], amounts[i]));
			((SaveObject)profile["Inventory"])["Items"] = items;
			if (change != null)
				change(profile);
		});
		return data;
	}

	// The clip the game's AnimationUtil last started on the enemy model; null when the model plays none.
	private static string EnemyClip
	{
		get
		{
			AnimationUtil util = GameObject.Find("enemyBody(Clone)").transform.parent.GetComponent<ModelSpawner>().GetAnimationUtil();
			// GetField gives null if the private field is renamed, and GetValue on that null then
			// throws.
			object clip = typeof(AnimationUtil).GetField("_currentClip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(util);
			return util.IsPlaying() ? ((AnimationClip)clip).name : null;
		}
	}

	[Fact]
	public void ShowsTheNextOpponentInTheArenaWithHealthProgressionAndThreat()
	{
		string log = PlayerRun.Run("wait 1\nlook\n", Save(3, 1, 1));

		Assert.Contains("\"Brutus\" EnemySelectionUI/EnemyName", log);
		Assert.Contains("\"Veteran\" EnemySelectionUI/EnemyRank", log);
		Assert.Contains("\"400/950\" EnemySelectionUI/Health", log);
		Assert.Contains("\"Fight 2 of 3\" EnemySelectionUI/Progression", log);
		Assert.Contains("\"Threat: high\" EnemySelectionUI/Threat", log);
		// The camera must sit within 0.1 of (0, 1.6, -4).
		Assert.True((new Vector3(0, 1.6f, -4) - Camera.mainCamera.transform.position).magnitude < 0.1f);
		Assert.Equal("pos_helmet", GameObject.Find("enemyHelmet(Clone)").transform.parent.name);
		Assert.Equal("enemyClipSelectionIdle", EnemyClip);
		Quaternion rotation = Camera.mainCamera.transform.rotation;
		// The run is still live after PlayerRun.Run, so this moves it on by half a second.
		EnginePlayer.Do("wait 0.5");
		Assert.NotEqual(rotation, Camera.mainCamera.transform.rotation);
	}

	[Fact]
	public void ThreatFallsAsThePlayersScoreOvertakesTheOpponents()
	{
		// The player's score is 103 plus spent points; the opponent's is 150.
		foreach ((int points, string threat) in new[] { (50, "even"), (100, "low") })
		{
			// With 50 points, the player's 153 is close to the opponent's 150 and shown as even;
			// with 100 points, 203 is shown as low.
			string log = PlayerRun.Run("wait 1\nlook\n", Save(3, 1, 1, p => p["StatAttack"] = points));
			Assert.Contains("\"Threat: " + threat + "\" EnemySelectionUI/Threat", log);
		}
	}

	[Fact]
	public void HealthPotionHealsOnlyBelowFullHpAndBoostsAreDrunkOncePerFight()
	{
		// Health: of 3, one potion heals to 950, and the second tap is refused at full HP, leaving
		// 2. Attack: of 2, one is drunk and the second tap refused, leaving 1. Stamina is already
		// used, so its 1 stays.
		string data = Save(3, 2, 1, p => p["StaminaPotionUsed"] = true);
		string log = PlayerRun.Run("wait 1\ntap Health potion\nwait 0.1\nlook\ntap Health potion\ntap Attack potion\nwait 0.1\ntap Attack potion\ntap Stamina potion\nwait 0.1\nlook\n", data);

		// Piece 1 follows the first look and piece 2 the second.
		string[] looks = log.Split("> look");
		Assert.Contains("\"950/950\" EnemySelectionUI/Health", looks[1]);
		Assert.Contains("\"Health restored!\" EnemySelectionUI/PotionFeedback", looks[1]);
		Assert.Contains("\"2\" EnemySelectionUI/HpPotion/Count", looks[2]);
		Assert.Contains("\"1\" EnemySelectionUI/AttackPotion/Count", looks[2]);
		Assert.Contains("\"1\" EnemySelectionUI/StaminaPotion/Count", looks[2]);
		SaveObject saved = SaveTests.SavedProfile(data);
		Assert.Equal(950, (int)saved["CurrentHP"]);
		Assert.True(saved["AttackPotionUsed"]);
		Assert.Equal(2, GameManager.Instance.PlayerProfile.PlayerConfig.ItemHealthPotion.Amount);

		// At a tournament's first fight the player starts healed, so the health potion is refused.
		data = Save(3, 1, 1);
		SaveTests.ChangeSave(data, root =>
		{
			((SaveObject)root["Tournament"])["Tier"] = 0;
			((SaveObject)root["Tournament"])["Statuses"] = new SaveArray();
		});
		log = PlayerRun.Run("wait 1\ntap Health potion\nwait 0.1\nlook\n", data);
		Assert.Contains("\"950/950\" EnemySelectionUI/Health", log);
		Assert.Contains("\"Fight 1 of 3\" EnemySelectionUI/Progression", log);
		Assert.Contains("\"Your health is already full.\" EnemySelectionUI/PotionFeedback", log);
		Assert.Contains("\"3\" EnemySelectionUI/HpPotion/Count", log);
	}

	[Fact]
	public void WithNoPotionsGetMoreOpensTheStoreOnPotions()
	{
		// Early on, the health potion's "get more" waits for the screen's start-up delay; the others don't.
		string log = PlayerRun.Run("wait 1\ntap EnemySelectionUI/HpPotion/GetMoreButton\nwait 0.1\n", Save(0, 0, 0));
		// Still on the selection: the health potion's tap was ignored.
		Assert.Equal(GameManager.State.ENEMY_SELECT, GameManager.Instance.CurrentState);
		EnginePlayer.Do("tap EnemySelectionUI/AttackPotion/GetMoreButton");
		EnginePlayer.Do("wait 5");
		Assert.Equal(GameManager.State.STORE, GameManager.Instance.CurrentState);
		Assert.Equal("Potions", GameObject.Find("StoreController/Filters/BtnFilter/Name").GetComponent<SpriteText>().ShownText);
	}

	[Fact]
	public void TappingTheOpponentPlaysATauntThenStartsTheFight()
	{
		PlayerRun.Run("wait 3.5\ntap Fight\nwait 0.5\n", Save(3, 1, 1));
		// Either taunt clip, 01 or 02, passes.
		Assert.Matches("^enemyClipTaunt0[12]$", EnemyClip);
		Assert.Equal(GameManager.State.ENEMY_SELECT, GameManager.Instance.CurrentState);
		EnginePlayer.Do("wait 1");
		Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
	}

	[Fact]
	public void OptionsMoreGamesAndStoreOpenFromTheScreen()
	{
		string log = PlayerRun.Run("wait 1\ntap Options\nwait 0.1\nlook\n", Save(3, 1, 1));
		Camera main = GameObject.Find("Main Camera").GetComponent<Camera>();
		Assert.Contains("\"Options\" OptionsWindow/Window/Title", log);
		// The main camera stays off while the options window is open.
		Assert.False(main.enabled);
		EnginePlayer.Do("tap OK");
		EnginePlayer.Do("wait 0.1");
		Assert.True(main.enabled);
		log = PlayerRun.Run("wait 1\ntap More games\nwait 0.1\ntap Store\nwait 1\n", Save(3, 1, 1));
		Assert.Contains("TapjoyAndroid.showOffers", log);
		Assert.Equal(GameManager.State.STORE, GameManager.Instance.CurrentState);
	}
}
