using UnityEngine;

/// <summary>
/// Keeps the player's place in league, tournament set, tournament, tier and combat, the combat
/// statuses of the tournament in progress and how often each tournament was completed.
/// </summary>
public class LeagueManager : MonoBehaviour, ISaveable
{
	private const string SAVE_TAG_LEAGUE = "League";
	private const string SAVE_TAG_TOURNAMENT_SET = "TournamentSet";
	private const string SAVE_TAG_TOURNAMENT = "Tournament";
	private const string SAVE_TAG_TIER = "Tier";
	private const string SAVE_TAG_COMBAT = "Combat";
	private const string SAVE_TAG_IN_PROGRESS = "InProgress";
	private const string SAVE_TAG_TOURNAMENT_END = "TournamentEnd";
	private const string SAVE_TAG_STATUSES = "Statuses";
	private const string SAVE_TAG_COMPLETED = "Completed";

	[SerializeField] private League[] _leagues;
	[SerializeField] private RewardDecay _rewardDecay;

	private int _currentLeagueIndex;
	private int _currentTournamentSetIndex;
	private int _currentTournamentIndex;
	private int _currentTierIndex;
	private int _currentCombatIndex;
	private bool _tournamentInProgress;
	private bool _tournamentEnd;

	public int CurrentLeagueIndex { get { return _currentLeagueIndex; } }
	public int CurrentTournamentSetIndex { get { return _currentTournamentSetIndex; } }
	public int CurrentTournamentIndex { get { return _currentTournamentIndex; } }
	public int CurrentTierIndex { get { return _currentTierIndex; } }
	public int CurrentCombatIndex { get { return _currentCombatIndex; } }

	/// <summary>
	/// Set when the last tier is won; cleared only by ResetTournamentEnd.
	/// </summary>
	public bool TournamentEnd { get { return _tournamentEnd; } }

	public bool IsInTutorial
	{
		get { return _currentLeagueIndex == 0 && _currentTournamentSetIndex == 0 && _currentTournamentIndex == 0; }
	}

	public League[] GetLeagues()
	{
		return _leagues;
	}

	public League GetCurrentLeague()
	{
		return _leagues[_currentLeagueIndex];
	}

	public TournamentData GetCurrentTournament()
	{
		return GetCurrentLeague().TournamentSets[_currentTournamentSetIndex].Tournaments[_currentTournamentIndex];
	}

	public TournamentData.Tier GetCurrentTier()
	{
		return GetCurrentTournament().Tiers[_currentTierIndex];
	}

	public TournamentData.CombatData GetCombatData()
	{
		return GetCurrentTier().Combats[_currentCombatIndex];
	}

	public TournamentData.Progression GetTournamentProgression()
	{
		return new TournamentData.Progression(_currentTierIndex, GetCurrentTournament().Tiers.Length);
	}

	/// <summary>
	/// A replayed tournament pays its rewards scaled by the regular or elite decay factors.
	/// </summary>
	public RewardDecayFactor GetRewardFactor()
	{
		RewardDecayFactor factor = new RewardDecayFactor();
		TournamentData tournament = GetCurrentTournament();
		if (tournament.TimesCompleted > 0)
		{
			factor.XpFactor = tournament.Elite ? _rewardDecay.EliteTournamentXpFactor : _rewardDecay.RegularTournamentXpFactor;
			factor.ScFactor = tournament.Elite ? _rewardDecay.EliteTournamentScFactor : _rewardDecay.RegularTournamentScFactor;
		}
		return factor;
	}

	/// <summary>
	/// Drops any tournament in progress and starts the selected one at its first tier.
	/// </summary>
	public void OnTournamentSelection(int tournamentIndex, int leagueIndex, int setIndex)
	{
		ResetCurrentTournament();
		_currentLeagueIndex = leagueIndex;
		_currentTournamentSetIndex = setIndex;
		_currentTournamentIndex = tournamentIndex;
		ResetCurrentTournament();
		_tournamentInProgress = true;
	}

	public void OnCombatSelected(int combatIndex)
	{
		_currentCombatIndex = combatIndex;
	}

	public bool IsUnfinishedTournament()
	{
		return _tournamentInProgress;
	}

	/// <summary>
	/// Sets the combat's status at once and moves on to the next tier; winning the last tier ends
	/// the tournament.
	/// </summary>
	public void CombatVictory(bool invictus)
	{
		GetCombatData().Status = invictus ? TournamentData.CombatData.CombatStatus.INVICTUS : TournamentData.CombatData.CombatStatus.FINISHED;
		TournamentData tournament = GetCurrentTournament();
		if (_currentTierIndex < tournament.Tiers.Length - 1)
		{
			_currentTierIndex++;
			_currentCombatIndex = 0;
		}
		else
		{
			tournament.TimesCompleted++;
			_tournamentEnd = true;
			_tournamentInProgress = false;
		}
	}

	/// <summary>
	/// The lost combat stays to be fought again.
	/// </summary>
	public void CombatDefeat()
	{
		GetCombatData().Status = TournamentData.CombatData.CombatStatus.INIT;
	}

	/// <summary>
	/// Clears the progress and the combat statuses of the current tournament; the indices and
	/// TournamentEnd stay.
	/// </summary>
	public void ResetCurrentTournament()
	{
		ResetCombatStatuses(GetCurrentTournament());
		_currentTierIndex = 0;
		_currentCombatIndex = 0;
		_tournamentInProgress = false;
	}

	public void ResetTournamentEnd()
	{
		_tournamentEnd = false;
	}

	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SAVE_TAG_LEAGUE] = _currentLeagueIndex;
		saveObject[SAVE_TAG_TOURNAMENT_SET] = _currentTournamentSetIndex;
		saveObject[SAVE_TAG_TOURNAMENT] = _currentTournamentIndex;
		saveObject[SAVE_TAG_TIER] = _currentTierIndex;
		saveObject[SAVE_TAG_COMBAT] = _currentCombatIndex;
		saveObject[SAVE_TAG_IN_PROGRESS] = _tournamentInProgress;
		saveObject[SAVE_TAG_TOURNAMENT_END] = _tournamentEnd;

		// [tier, combat, status] for each combat of the current tournament that is not INIT
		SaveArray statuses = new SaveArray();
		TournamentData.Tier[] tiers = GetCurrentTournament().Tiers;
		for (int t = 0; t < tiers.Length; t++)
		{
			for (int c = 0; c < tiers[t].Combats.Length; c++)
			{
				if (tiers[t].Combats[c].Status != TournamentData.CombatData.CombatStatus.INIT)
				{
					statuses.Add(Entry(t, c, (int)tiers[t].Combats[c].Status));
				}
			}
		}
		saveObject[SAVE_TAG_STATUSES] = statuses;

		// [league, set, tournament, times completed] for each tournament completed at least once
		SaveArray completed = new SaveArray();
		for (int l = 0; l < _leagues.Length; l++)
		{
			for (int s = 0; s < _leagues[l].TournamentSets.Length; s++)
			{
				TournamentData[] tournaments = _leagues[l].TournamentSets[s].Tournaments;
				for (int t = 0; t < tournaments.Length; t++)
				{
					if (tournaments[t].TimesCompleted > 0)
					{
						SaveArray entry = Entry(l, s, t);
						entry.Add(tournaments[t].TimesCompleted);
						completed.Add(entry);
					}
				}
			}
		}
		saveObject[SAVE_TAG_COMPLETED] = completed;
	}

	/// <summary>
	/// A null saveObject (no "Tournament" section) starts with nothing selected or completed.
	/// </summary>
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		foreach (League league in _leagues)
		{
			foreach (League.TournamentSet set in league.TournamentSets)
			{
				foreach (TournamentData tournament in set.Tournaments)
				{
					tournament.TimesCompleted = 0;
					ResetCombatStatuses(tournament);
				}
			}
		}

		if (saveObject == null)
		{
			_currentLeagueIndex = _currentTournamentSetIndex = _currentTournamentIndex = 0;
			_currentTierIndex = _currentCombatIndex = 0;
			_tournamentInProgress = _tournamentEnd = false;
			return;
		}

		_currentLeagueIndex = (int)saveObject[SAVE_TAG_LEAGUE];
		_currentTournamentSetIndex = (int)saveObject[SAVE_TAG_TOURNAMENT_SET];
		_currentTournamentIndex = (int)saveObject[SAVE_TAG_TOURNAMENT];
		_currentTierIndex = (int)saveObject[SAVE_TAG_TIER];
		_currentCombatIndex = (int)saveObject[SAVE_TAG_COMBAT];
		_tournamentInProgress = (bool)saveObject[SAVE_TAG_IN_PROGRESS];
		_tournamentEnd = (bool)saveObject[SAVE_TAG_TOURNAMENT_END];

		SaveArray statuses = (SaveArray)saveObject[SAVE_TAG_STATUSES];
		if (statuses != null)
		{
			TournamentData.Tier[] tiers = GetCurrentTournament().Tiers;
			foreach (SaveArray entry in statuses)
			{
				tiers[(int)entry[0]].Combats[(int)entry[1]].Status = (TournamentData.CombatData.CombatStatus)(int)entry[2];
			}
		}

		SaveArray completed = (SaveArray)saveObject[SAVE_TAG_COMPLETED];
		if (completed != null)
		{
			foreach (SaveArray entry in completed)
			{
				_leagues[(int)entry[0]].TournamentSets[(int)entry[1]].Tournaments[(int)entry[2]].TimesCompleted = (int)entry[3];
			}
		}
	}

	private static void ResetCombatStatuses(TournamentData tournament)
	{
		foreach (TournamentData.Tier tier in tournament.Tiers)
		{
			foreach (TournamentData.CombatData combat in tier.Combats)
			{
				combat.Status = TournamentData.CombatData.CombatStatus.INIT;
			}
		}
	}

	private static SaveArray Entry(int a, int b, int c)
	{
		SaveArray entry = new SaveArray();
		entry.Add(a);
		entry.Add(b);
		entry.Add(c);
		return entry;
	}
}
