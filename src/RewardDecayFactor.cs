/*
 * A mutable pair of XP and Sc factors, both starting at 1.0; unlike RewardDecay, these have
 * setters.
 */
using UnityEngine;

public class RewardDecayFactor
{
	public float _xpFactor = 1.0f;
	public float _scFactor = 1.0f;

	public RewardDecayFactor()
	{
	}

	public float XpFactor
	{
		get { return _xpFactor; }
		set { _xpFactor = value; }
	}

	public float ScFactor
	{
		get { return _scFactor; }
		set { _scFactor = value; }
	}
}
