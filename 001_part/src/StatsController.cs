using System;
using UnityEngine;

/// <summary>
/// The player stats screen, where stat points are spent.
/// </summary>
public class StatsController : MonoBehaviour
{
	public Action EventGoToLeagueMenu;
	public Action EventGoToEnemySelection;
	public Action EventOnGoToStore;
	public Action<string> EventGoToItemInStore;

	private PlayerProfile _playerProfile;
	private GameObject _background;
	private Texture _environmentMap;
	private bool _tournamentEnd;

	/// <summary>
	/// Called before Start.
	/// </summary>
	public void Init(PlayerProfile playerProfile, GameObject background, Texture environmentMap, bool tournamentEnd)
	{
		_playerProfile = playerProfile;
		_background = background;
		_environmentMap = environmentMap;
		_tournamentEnd = tournamentEnd;
	}

	// Builds the screen: issue 7.
	private void Start()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Back to the league menu after a finished tournament, else to enemy selection.
	/// </summary>
	public void Back()
	{
		if (_tournamentEnd)
		{
			if (EventGoToLeagueMenu != null)
			{
				EventGoToLeagueMenu();
			}
		}
		else if (EventGoToEnemySelection != null)
		{
			EventGoToEnemySelection();
		}
	}
}
