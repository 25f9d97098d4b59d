using System;
using UnityEngine;

/// <summary>
/// The player's fight tuning: stage-transition timing and the victory and defeat sequences, one
/// entry per enemy stage.
/// </summary>
public class PlayerCombatData : ScriptableObject
{
	[Serializable]
	public class StageTransitionData
	{
		public float TransitionTime = 2f;
		public float CinematicsStripAnimTime = 0.5f;
	}

	[Serializable]
	public class VictoryData
	{
		public PlayerVictoryStageData[] VictoryStageData;
	}

	[Serializable]
	public class LostData
	{
		public PlayerLostStageData[] LostStageData;
	}

	public StageTransitionData StageTransition;
	public VictoryData Victory;
	public LostData Lost;
}
