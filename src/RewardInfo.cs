/*
 * A breakdown of XP and Sc earned from crowd, base and bonus parts; the totals are recomputed from
 * the three parts on each read.
 */
using UnityEngine;

public class RewardInfo
{
	public float CrowdPerformanceFactor { get; set; }
	public int CrowdXp { get; set; }
	public int CrowdSc { get; set; }
	public int BaseXp { get; set; }
	public int BaseSc { get; set; }
	public int BonusXp { get; set; }
	public int BonusSc { get; set; }

	public int TotalXp { get { return CrowdXp + BaseXp + BonusXp; } }
	public int TotalSc { get { return CrowdSc + BaseSc + BonusSc; } }

	public RewardInfo()
	{
	}
}
