/// <summary>
/// The player's performance in one fight, turned into the reward factors: the crowd factor with
/// its range, and the base factor, each for a victory or a defeat.
/// </summary>
public class PlayerStatistics
{
	public void GetMinMaxCrowdFactor(bool victory, out float minFactor, out float maxFactor)
	{
		throw new System.NotImplementedException();
	}

	public float GetCrowdFactor(bool victory)
	{
		throw new System.NotImplementedException();
	}

	public float GetBaseFactor(bool victory)
	{
		throw new System.NotImplementedException();
	}
}
