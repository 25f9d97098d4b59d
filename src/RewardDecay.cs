/*
 * Serialized XP and Sc reward factors, kept separately for regular and elite tournaments; each
 * defaults to 1.0, which is neutral under multiplication.
 */
using UnityEngine;

[System.Serializable]
public class RewardDecay
{
	public float _regularTournamentXpFactor = 1.0f;
	public float _regularTournamentScFactor = 1.0f;
	public float _eliteTournamentXpFactor = 1.0f;
	public float _eliteTournamentScFactor = 1.0f;

	public RewardDecay()
	{
	}

	public float RegularTournamentXpFactor { get { return _regularTournamentXpFactor; } }
	public float RegularTournamentScFactor { get { return _regularTournamentScFactor; } }
	public float EliteTournamentXpFactor { get { return _eliteTournamentXpFactor; } }
	public float EliteTournamentScFactor { get { return _eliteTournamentScFactor; } }
}
