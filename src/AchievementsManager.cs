using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts what happened (victories, defeats, level-ups, combos, special attacks, tournaments,
/// tournament groups and leagues won) against the goals, keeps the counts and the goals reached in
/// the save, and shows the goals newly reached. A fight's combos and special attacks count once
/// the fight ends; a restart drops them.
/// </summary>
public class AchievementsManager : MonoBehaviour, ISaveable
{
	private const string SAVE_TAG_REACHED = "Reached";

	[SerializeField] private AchievementGoal[] _goals = new AchievementGoal[0];
	[TextId] [SerializeField] private string _titleTextId = "FIGHTWRAP_ACHIEVEMENT";

	private int[] _counts = new int[Enum.GetValues(typeof(AchievementGoal.Counter)).Length];
	private List<string> _reached = new List<string>();

	private int _lastAttacks;
	private int _specialAttacks;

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

	private int Count(AchievementGoal.Counter counter)
	{
		return _counts[(int)counter];
	}

	public void ResetCombatValues()
	{
		_lastAttacks = 0;
		_specialAttacks = 0;
	}

	public void LastAttack(int hits, int damage)
	{
		_lastAttacks++;
	}

	public void SpecialAttack(int level, bool success)
	{
		if (success)
		{
			_specialAttacks++;
		}
	}

	public void LevelUp()
	{
		_counts[(int)AchievementGoal.Counter.LevelUps]++;
	}

	public void CombatEnd(bool victory, CombatEnums.FightStyles fightStyle, RewardInfo rewardInfo)
	{
		_counts[(int)(victory ? AchievementGoal.Counter.Victories : AchievementGoal.Counter.Defeats)]++;
		_counts[(int)AchievementGoal.Counter.LastAttacks] += _lastAttacks;
		_counts[(int)AchievementGoal.Counter.SpecialAttacks] += _specialAttacks;
		ResetCombatValues();
		// Written once this frame's calls (the tournament ends, the goals shown) are done.
		GameManager.Instance.Save();
	}

	/// <summary>
	/// Called after every victory; counts only when that victory ended the tournament.
	/// </summary>
	public void TournamentEnd()
	{
		if (LeagueProgress.TournamentEnd)
		{
			_counts[(int)AchievementGoal.Counter.Tournaments]++;
		}
	}

	/// <summary>
	/// A group (tournament set) counts when the victory completed its last tournament not yet won.
	/// </summary>
	public void TournamentGroupEnd()
	{
		if (FirstCompletion() && Completed(LeagueProgress.GetCurrentLeague().TournamentSets[LeagueProgress.CurrentTournamentSetIndex]))
		{
			_counts[(int)AchievementGoal.Counter.TournamentGroups]++;
		}
	}

	public void LeagueEnd()
	{
		if (!FirstCompletion())
		{
			return;
		}
		foreach (League.TournamentSet set in LeagueProgress.GetCurrentLeague().TournamentSets)
		{
			if (!Completed(set))
			{
				return;
			}
		}
		_counts[(int)AchievementGoal.Counter.Leagues]++;
	}

	/// <summary>
	/// One popup names every goal reached since the last call.
	/// </summary>
	public void ShowAchievements()
	{
		string names = null;
		foreach (AchievementGoal goal in _goals)
		{
			if (!_reached.Contains(goal.name) && Count(goal.CounterId) >= goal.Target)
			{
				_reached.Add(goal.name);
				names = (names == null ? "" : names + "\n") + LocaleManager.GetString(goal.NameTextId);
			}
		}
		if (names != null)
		{
			PopupManager.Instance.ShowSimplePopup(_titleTextId, names, PopupManager.PopupType.Small);
		}
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		foreach (AchievementGoal.Counter counter in Enum.GetValues(typeof(AchievementGoal.Counter)))
		{
			saveObject[counter.ToString()] = _counts[(int)counter];
		}
		SaveArray reached = new SaveArray();
		foreach (string goal in _reached)
		{
			reached.Add(goal);
		}
		saveObject[SAVE_TAG_REACHED] = reached;
	}

	/// <summary>
	/// A null saveObject (no "Achievements" section) or a missing entry starts from zero.
	/// </summary>
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		_reached.Clear();
		foreach (AchievementGoal.Counter counter in Enum.GetValues(typeof(AchievementGoal.Counter)))
		{
			_counts[(int)counter] = saveObject == null ? 0 : (int)saveObject[counter.ToString()];
		}
		SaveArray reached = saveObject == null ? null : saveObject[SAVE_TAG_REACHED] as SaveArray;
		if (reached != null)
		{
			foreach (SaveValue goal in reached)
			{
				_reached.Add((string)goal);
			}
		}
	}

	private static LeagueManager LeagueProgress
	{
		get { return GameManager.Instance._leagueManager; }
	}

	// The tournament just won was won for the first time.
	private static bool FirstCompletion()
	{
		return LeagueProgress.TournamentEnd && LeagueProgress.GetCurrentTournament().TimesCompleted == 1;
	}

	private static bool Completed(League.TournamentSet set)
	{
		foreach (TournamentData tournament in set.Tournaments)
		{
			if (tournament.TimesCompleted == 0)
			{
				return false;
			}
		}
		return true;
	}
}
