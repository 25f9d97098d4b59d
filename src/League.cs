/*
 * Holds a league's data as an asset: tournament sets, each holding tournaments, plus two menu
 * backgrounds and an environment map, all read through getters.
 */
using System;
using UnityEngine;

/// <summary>
/// A league: its tournament sets and the backgrounds of its menus.
/// </summary>
public class League : ScriptableObject
{
	[Serializable]
	public class TournamentSet
	{
		[SerializeField] private TournamentData[] _tournaments;

		public TournamentData[] Tournaments { get { return _tournaments; } }
	}

	/// <summary>
	/// The getters return these arrays themselves, so writing into them changes this asset's data.
	/// </summary>
	[SerializeField] private TournamentSet[] _tournamentSets;
	[SerializeField] private GameObject _leagueMenuBackground;
	[SerializeField] private GameObject _statsMenuBackground;
	[SerializeField] private Texture _leagueEnvironmentMap;

	public TournamentSet[] TournamentSets { get { return _tournamentSets; } }
	public GameObject LeagueMenuBackground { get { return _leagueMenuBackground; } }
	public GameObject StatsMenuBackground { get { return _statsMenuBackground; } }
	public Texture LeagueEnvironmentMap { get { return _leagueEnvironmentMap; } }
}
