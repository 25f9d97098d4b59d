using UnityEngine;

/// <summary>
/// The player's performance in one fight, turned into the reward factors: the crowd scores each
/// good move, and the crowd factor grows with the score up to its maximum for a victory or a
/// defeat. The base factor is fixed per outcome.
/// </summary>
public class PlayerStatistics
{
	private PlayerCombatData.StatisticsData _data;
	private float _crowdPoints;

	public void Init(PlayerCombatData.StatisticsData data)
	{
		_data = data;
		_crowdPoints = 0f;
	}

	public void AddCrowdPoints(float points)
	{
		_crowdPoints = Mathf.Max(0f, _crowdPoints + points);
	}

	public void GetMinMaxCrowdFactor(bool victory, out float minFactor, out float maxFactor)
	{
		minFactor = 0f;
		maxFactor = victory ? _data.VictoryCrowdFactorMax : _data.DefeatCrowdFactorMax;
	}

	public float GetCrowdFactor(bool victory)
	{
		float minFactor;
		float maxFactor;
		GetMinMaxCrowdFactor(victory, out minFactor, out maxFactor);
		return Mathf.Lerp(minFactor, maxFactor, _crowdPoints / _data.CrowdPointsForMax);
	}

	public float GetBaseFactor(bool victory)
	{
		return victory ? _data.VictoryBaseFactor : _data.DefeatBaseFactor;
	}
}
