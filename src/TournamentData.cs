using System;
using UnityEngine;

/// <summary>
/// A tournament: a ladder of tiers, one opponent step each. The combat statuses and the completion
/// count are run-time state kept by LeagueManager.
/// </summary>
public class TournamentData : ScriptableObject
{
	[Serializable]
	public class CombatData
	{
		public enum CombatStatus
		{
			INIT,
			FINISHED,
			FIRST_FINISHED,
			INVICTUS,
		}

		[SerializeField] private EnemyData _enemyData;
		[SerializeField] private Transform _combatPosition;
		[SerializeField] private Reward _combatReward;
		[SerializeField] private bool _invictusCandidate;
		private CombatStatus _status = CombatStatus.INIT;

		public EnemyData EnemyData { get { return _enemyData; } }
		public Transform CombatPosition { get { return _combatPosition; } }
		public Reward CombatReward { get { return _combatReward; } }
		public bool InvictusCandidate { get { return _invictusCandidate; } }
		public CombatStatus Status { get { return _status; } set { _status = value; } }
	}

	[Serializable]
	public class Tier
	{
		[SerializeField] private CombatData[] _combats;
		[SerializeField] private Arena _arena;

		public CombatData[] Combats { get { return _combats; } }
		public Arena Arena { get { return _arena; } }
	}

	/// <summary>
	/// The position in the ladder, CurrentCombat counted from 0.
	/// </summary>
	public class Progression
	{
		private int _currentCombat;
		private int _totalCombats;

		public Progression(int currentCombat, int totalCombats)
		{
			_currentCombat = currentCombat;
			_totalCombats = totalCombats;
		}

		public int CurrentCombat { get { return _currentCombat; } }
		public int TotalCombats { get { return _totalCombats; } }
	}

	[TextId] [SerializeField] private string _nameTextId;
	[SerializeField] private Tier[] _tiers;
	[SerializeField] private Reward _tournamentReward;
	[SerializeField] private bool _elite;
	private int _timesCompleted;

	public string NameTextId { get { return _nameTextId; } }
	public Tier[] Tiers { get { return _tiers; } }
	public Reward TournamentReward { get { return _tournamentReward; } }
	public bool Elite { get { return _elite; } }
	public int TimesCompleted { get { return _timesCompleted; } set { _timesCompleted = value; } }

	/// <summary>
	/// Every tier won invictus, by the same test as the victory window's.
	/// </summary>
	public bool Invictus
	{
		get
		{
			foreach (Tier tier in _tiers)
			{
				CombatData.CombatStatus status = tier.Combats[0].Status;
				if (status != CombatData.CombatStatus.INVICTUS && status != CombatData.CombatStatus.FIRST_FINISHED)
				{
					return false;
				}
			}
			return true;
		}
	}
}
