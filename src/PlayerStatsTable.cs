/*
 * A ScriptableObject asset that bundles the starting stats, stat multipliers and a stat-to-power
 * table; PlayerProfile's constructor reads the first two.
 */
using UnityEngine;

public class PlayerStatsTable : ScriptableObject
{
	public PlayerConfig.PlayerStats _initialStats;
	public StatToPowerTable _statToPower;
    public PlayerStatsProportion _statsProportion;

	public PlayerStatsTable()
	{
	}

    public PlayerConfig.PlayerStats InitialStats { get { return _initialStats; } }
    public PlayerStatsProportion StatsProportion { get { return _statsProportion; } }
    public StatToPowerTable StatToPower { get { return _statToPower; } }
}
