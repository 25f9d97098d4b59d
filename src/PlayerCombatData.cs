using System;
using UnityEngine;

/// <summary>
/// The player's fight tuning: strike, defence and special-attack timings and factors, the crowd's
/// scoring, the stage-transition timing, and the victory and defeat sequences, one entry per enemy
/// stage. Times are in seconds.
/// </summary>
public class PlayerCombatData : ScriptableObject
{
	[Serializable]
	public class StageTransitionData
	{
		public float TransitionTime = 2f;
		public float CinematicsStripAnimTime = 0.5f;
	}

	/// <summary>
	/// A strike hits HitTime after the swipe, then blends for BlendTime; a swipe during the blend
	/// chains the next strike of the combo. The combo's last strike is strong.
	/// </summary>
	[Serializable]
	public class AttackData
	{
		public float HitTime = 0.2f;
		public float BlendTime = 0.4f;
		public int ComboLength = 3;
		public float LastAttackFactor = 2f;
		public float CriticalFactor = 1.5f;
	}

	/// <summary>
	/// A block takes BlockDamageFactor of the damage and the attack's stamina drain. Out of stamina
	/// the block is unusable until stamina has refilled to StaminaRecoveredRatio of its base.
	/// </summary>
	[Serializable]
	public class DefenceData
	{
		public float DodgeTime = 0.5f;
		public float BlockDamageFactor = 0.25f;
		public float StaminaRegenPerSecond = 10f;
		public float StaminaRecoveredRatio = 0.5f;
	}

	/// <summary>
	/// Special points come from hits, good defences and parries; each full level allows a special
	/// attack of that level, whose damage is the attack power times the level's factor.
	/// </summary>
	[Serializable]
	public class SpecialAttackData
	{
		public float PointsPerLevel = 100f;
		public int Levels = 3;
		public float PointsPerHit = 10f;
		public float PointsPerLastAttack = 25f;
		public float PointsPerDefence = 10f;
		public float PointsPerParry = 20f;
		public float DamageTime = 0.5f;
		public float Duration = 1f;
		public float[] DamageFactors = { 2f, 3f, 4f };
	}

	/// <summary>
	/// The crowd scores the player's moves; CrowdPointsForMax points earn the full crowd factor.
	/// </summary>
	[Serializable]
	public class StatisticsData
	{
		public float CrowdPointsForMax = 30f;
		public float VictoryCrowdFactorMax = 0.5f;
		public float DefeatCrowdFactorMax = 0.2f;
		public float VictoryBaseFactor = 1f;
		public float DefeatBaseFactor = 0.25f;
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
	public AttackData Attack;
	public DefenceData Defence;
	public SpecialAttackData SpecialAttack;
	public StatisticsData Statistics;
	public VictoryData Victory;
	public LostData Lost;
}
