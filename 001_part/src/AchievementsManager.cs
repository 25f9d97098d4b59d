using System;
using UnityEngine;

/// <summary>
/// Counts what the achievements are judged on: this combat's last attacks and special attacks,
/// and the victories, defeats and level-ups so far.
/// </summary>
public class AchievementsManager : MonoBehaviour, ISaveable
{
	private const string SAVE_TAG_VICTORIES = "Victories";
	private const string SAVE_TAG_DEFEATS = "Defeats";
	private const string SAVE_TAG_LEVEL_UPS = "LevelUps";

	private int _victories;
	private int _defeats;
	private int _levelUps;

	private int _lastAttacks;
	private int _specialAttacks;
	private int _specialAttacksSucceeded;

	static private AchievementsManager _instance;
	static public AchievementsManager Instance
	{
		get
		{
			if ((_instance == null) || (!_instance))
			{
				_instance = FindObjectOfType(typeof(AchievementsManager)) as AchievementsManager;
			}
			return _instance;
		}
	}

	public void ResetCombatValues()
	{
		_lastAttacks = 0;
		_specialAttacks = 0;
		_specialAttacksSucceeded = 0;
	}

	public void LastAttack(int value1, int value2)
	{
		_lastAttacks++;
	}

	public void SpecialAttack(int value, bool success)
	{
		_specialAttacks++;
		if (success)
		{
			_specialAttacksSucceeded++;
		}
	}

	public void LevelUp()
	{
		_levelUps++;
	}

	public void CombatEnd(bool victory, CombatEnums.FightStyles fightStyle, RewardInfo rewardInfo)
	{
		if (victory)
		{
			_victories++;
		}
		else
		{
			_defeats++;
		}
	}

	// Counting against goals and showing the reached ones: issue 12.
	public void TournamentEnd()
	{
		throw new NotImplementedException();
	}

	public void TournamentGroupEnd()
	{
		throw new NotImplementedException();
	}

	public void LeagueEnd()
	{
		throw new NotImplementedException();
	}

	public void ShowAchievements()
	{
		throw new NotImplementedException();
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SAVE_TAG_VICTORIES] = _victories;
		saveObject[SAVE_TAG_DEFEATS] = _defeats;
		saveObject[SAVE_TAG_LEVEL_UPS] = _levelUps;
	}

	/// <summary>
	/// A null saveObject (no "Achievements" section) starts from zero.
	/// </summary>
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		_victories = saveObject == null ? 0 : (int)saveObject[SAVE_TAG_VICTORIES];
		_defeats = saveObject == null ? 0 : (int)saveObject[SAVE_TAG_DEFEATS];
		_levelUps = saveObject == null ? 0 : (int)saveObject[SAVE_TAG_LEVEL_UPS];
	}
}
