using System;
using UnityEngine;

/// <summary>
/// The league menu: picks a league, tournament set and tournament, with the elite tournament window.
/// </summary>
public class LeagueMenuController : MonoBehaviour
{
	/// <summary>
	/// (tournamentIndex, leagueIndex, setIndex), in that order.
	/// </summary>
	public Action<int, int, int> OnTournamentSelectionDelegate;

	private League[] _leagues;
	private int _currentLeagueIndex;
	private PlayerProfile _playerProfile;
	private bool _eliteWindowShowed;

	/// <summary>
	/// True while the elite tournament window is open.
	/// </summary>
	public bool EliteWindowShowed
	{
		get { return _eliteWindowShowed; }
		set { _eliteWindowShowed = value; }
	}

	/// <summary>
	/// Called before Start.
	/// </summary>
	public void Init(League[] leagues, int currentLeagueIndex, PlayerProfile playerProfile)
	{
		_leagues = leagues;
		_currentLeagueIndex = currentLeagueIndex;
		_playerProfile = playerProfile;
	}

	// Builds the menu from the leagues: issue 7.
	private void Start()
	{
		throw new NotImplementedException();
	}
}
