using UnityEngine;

/// <summary>
/// Potion cooldowns in a fight. A timer counts up from 0 after a drink and the potion is ready
/// again once it reaches its maximum, the potion's cooldown. With TutorialOn a drink needs no
/// stock and uses none.
/// </summary>
public class PlayerPotionSystem
{
	public enum PotionTypes
	{
		Health,
		AttackPowerBuff,
		StaminaBuff
	}

	private float[] _currentTimers = new float[3];
	private float[] _maxTimers = new float[3];
	private bool _tutorialOn;

	public bool TutorialOn
	{
		get { return _tutorialOn; }
		set { _tutorialOn = value; }
	}

	public float HealthPotionCurrentTimmer { get { return _currentTimers[(int)PotionTypes.Health]; } }
	public float HealthMaxTimmer { get { return _maxTimers[(int)PotionTypes.Health]; } }
	public float AttackPowerPotionCurrentTimmer { get { return _currentTimers[(int)PotionTypes.AttackPowerBuff]; } }
	public float AttackPowerMaxTimmer { get { return _maxTimers[(int)PotionTypes.AttackPowerBuff]; } }
	public float StaminaPotionCurrentTimmer { get { return _currentTimers[(int)PotionTypes.StaminaBuff]; } }
	public float StaminaMaxTimmer { get { return _maxTimers[(int)PotionTypes.StaminaBuff]; } }

	public float CurrentTimer(PotionTypes type)
	{
		return _currentTimers[(int)type];
	}

	public float MaxTimer(PotionTypes type)
	{
		return _maxTimers[(int)type];
	}

	public bool IsReady(PotionTypes type)
	{
		return _currentTimers[(int)type] >= _maxTimers[(int)type];
	}

	/// <summary>
	/// Every potion starts ready.
	/// </summary>
	public void Init(float healthCooldown, float attackPowerCooldown, float staminaCooldown)
	{
		_maxTimers[(int)PotionTypes.Health] = healthCooldown;
		_maxTimers[(int)PotionTypes.AttackPowerBuff] = attackPowerCooldown;
		_maxTimers[(int)PotionTypes.StaminaBuff] = staminaCooldown;
		for (int i = 0; i < _currentTimers.Length; i++)
		{
			_currentTimers[i] = _maxTimers[i];
		}
	}

	public void StartTimer(PotionTypes type)
	{
		_currentTimers[(int)type] = 0f;
	}

	public void Update(float deltaTime)
	{
		for (int i = 0; i < _currentTimers.Length; i++)
		{
			_currentTimers[i] = Mathf.Min(_currentTimers[i] + deltaTime, _maxTimers[i]);
		}
	}
}
