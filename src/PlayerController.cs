using System;
using UnityEngine;

/// <summary>
/// The player's side of a fight, the mirror of EnemyController: input, strikes and combos, block,
/// dodge, parry, the special attack, potions, hit points, stamina and special points, and the
/// events the HUD, text feedback, crowd and analytics listen to. Hit points and stamina live in
/// PlayerConfig.Stats. Init must run before the enemy's Start, which opens the first stage
/// transition. Timers run on the combat clock and stop while CanUpdate is off.
/// </summary>
public class PlayerController : MonoBehaviour, IPlayerController, IPlayerInput
{
	public delegate void ReduceHitPointsHandler(ref float amount);

	/// <summary>
	/// What the player's sword is doing: nothing, a strike before its hit, the blend after it (open
	/// to the next strike of the combo), or the special attack.
	/// </summary>
	private enum Swing
	{
		Idle,
		Strike,
		Blend,
		Special
	}

	public PlayerCombatData _playerCombatData;

	private IEnemyController _enemy;
	private IGeneralEffectsController _effects;
	private ICombatCamera _combatCamera;
	private PlayerProfile _playerProfile;
	private PlayerConfig _playerConfig;
	private CombatTime _combatTime;
	private PlayerPotionSystem _potionSystem = new PlayerPotionSystem();
	private PlayerStatistics _statistics = new PlayerStatistics();
	private CombatEnums.PlayerScreenPosition _playerScreenPosition;

	private float _specialAttackPoints;
	private int _currentStage;
	private bool _stageTransition;
	private float _stageTransitionTimer;
	private bool _hudRefreshPending;
	private bool _paused;
	private bool _combatEnded;

	private Swing _swing;
	private float _swingTimer;
	private PlayerAttack _attack;
	private int _comboIndex;
	private CombatEnums.Direction _queuedDirection = CombatEnums.Direction.None;
	private float _queuedAngle;
	private int _specialLevel;
	private bool _specialDamageDone;
	private bool _parryWindow;

	private bool _blocking;
	private bool _outOfStamina;
	private CombatEnums.DodgeDirection _dodgeDirection = CombatEnums.DodgeDirection.None;
	private float _dodgeTimer;
	private bool _attackPowerBuffActive;
	private float _attackPowerBuff;
	private bool _staminaBuffActive;
	private float _staminaBuffFactor;
	private bool[] _potionTimerRunning = new bool[3];

	private bool _canAnimate = true;
	private bool _canUpdate = true;
	private bool _canHandleBlock = true;
	private bool _canHandleDodge = true;
	private bool _canHandleGesture = true;
	private bool _canHandleSpecialAttack = true;
	private bool _canQueueAttack = true;
	private bool _canHandlePotion = true;
	private bool _canHandleHealthPotion = true;
	private bool _canHandleAttackPowerPotion = true;
	private bool _canHandleStaminaPotion = true;
	private CombatEnums.DodgeDirection _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;
	private CombatEnums.Direction _attackDirectionFilter = CombatEnums.Direction.None;

	#region events
	public Action<float, float, CombatEnums.AttackType> EventHitPointsChanged;
	public Action<PlayerVictoryStageData> EventVictory;
	public Action<PlayerLostStageData> EventLost;
	public Action<float, float> EventStaminaChangedHandler;
	public Action<float, float, int> EventSpecialAttackPointsChangedHandler;
	public Action<float> EventPrepareStageEnd;
	/// <summary>
	/// Plain delegate field, so listeners can rewrite the damage by ref before it is applied.
	/// </summary>
	public ReduceHitPointsHandler EventReduceHitPoints;

	public Action<bool> EventEnableButtons;
	public Action<CombatEnums.DodgeDirection, bool> EventEnableDodge;
	public Action<bool> EventEnableBlock;
	public Action<bool> EventEnableSpecialAttack;
	public Action<bool> EventEnableMenuPotion;
	public Action<bool, PlayerPotionSystem.PotionTypes> EventEnablePotion;
	public Action<CombatEnums.DodgeDirection, bool> EventSetDodgeVisible;
	public Action<bool> EventSetBlockVisible;
	public Action<bool> EventSetSpecialAttackVisible;
	public Action<bool> EventSetPotionMenuVisible;
	public Action<bool, PlayerPotionSystem.PotionTypes> EventSetPotionVisible;

	/// <summary>
	/// The Handle events report input the player accepted; the Pressed ones drive the buttons' look.
	/// </summary>
	public Action<bool> EventHandleBlock;
	public Action<CombatEnums.DodgeDirection, bool> EventHandleDodge;
	public Action<CombatEnums.Direction> EventHandleGesture;
	public Action<CombatEnums.DodgeDirection, bool> EventDodgePressed;
	public Action<bool> EventBlockPressed;
	public Action EventBlockDamage;
	public Action<bool> EventOutOfStamina;

	public Action EventHandlePotionMenu;
	public Action<bool> SetMenuPotionHandled;
	/// <summary>
	/// Current timer, maximum timer, stock and whether the potion can be drunk now.
	/// </summary>
	public Action<float, float, int, bool> EventHandleHealthPotion;
	public Action<float, float, int, bool> EventHandleAttackPowerPotion;
	public Action<float, float, int, bool> EventHandleStaminaPotion;
	public Action EventDisableBuffIcons;
	public Action EventCancelPotionMenuDown;
	public Action<bool> EventActiveHealthPotion;
	public Action<bool> EventActiveAttackPowerPotion;
	public Action<bool> EventActiveStaminaPotion;
	public Action<bool> EventBuffStaminaBar;
	public Action EventHealthPotion;
	public Action EventAttackPowerPotion;
	public Action EventStaminaPotion;
	public Action EventFullHealthWarning;

	public Action EventRegularBlockSuccessful;
	public Action EventRegularBlockFailed;
	public Action EventLastAttackBlockSuccessful;
	public Action EventLastAttackBlockFailed;
	public Action EventRegularDodgeSuccessful;
	public Action EventRegularDodgeFailed;
	public Action EventLastAttackDodgeSuccessful;
	public Action EventLastAttackDodgeFailed;
	public Action EventRegularParrySuccessful;
	public Action EventRegularParryFailed;
	public Action EventLastAttackParrySuccessful;
	public Action EventLastAttackParryFailed;

	public Action EventScratch;
	public Action<float, bool> EventRegularAttack;
	public Action<int, int> EventLastAttack;
	public Action EventAttackMissed;
	public Action EventAttackBlocked;
	public Action EventStartAttackBlend;
	public Action<int> EventSpecialAttack;
	public Action<int, bool> EventSpecialAttackResult;
	#endregion
	#region properties
	public PlayerConfig PlayerConfig
	{
		get { return _playerConfig; }
	}

	public PlayerCombatData PlayerCombatData
	{
		get { return _playerCombatData; }
	}

	public PlayerPotionSystem PotionSystemWrapper
	{
		get { return _potionSystem; }
	}

	public PlayerStatistics Statistics
	{
		get { return _statistics; }
	}

	public CombatEnums.PlayerScreenPosition PlayerScreenPosition
	{
		get { return _playerScreenPosition; }
		set { _playerScreenPosition = value; }
	}

	public int SpecialAttackLevel
	{
		get { return (int)(_specialAttackPoints / _playerCombatData.SpecialAttack.PointsPerLevel); }
	}

	/// <summary>
	/// Kept between 0 and a full last level; every change is shown on the special meter, and the
	/// special button is enabled from the first full level.
	/// </summary>
	public float SpecialAttackPoints
	{
		get { return _specialAttackPoints; }
		set
		{
			PlayerCombatData.SpecialAttackData special = _playerCombatData.SpecialAttack;
			float maxPoints = special.PointsPerLevel * special.Levels;
			int oldLevel = SpecialAttackLevel;
			_specialAttackPoints = Mathf.Clamp(value, 0f, maxPoints);
			if (EventSpecialAttackPointsChangedHandler != null)
			{
				EventSpecialAttackPointsChangedHandler(_specialAttackPoints, maxPoints, SpecialAttackLevel);
			}
			if ((oldLevel == 0) != (SpecialAttackLevel == 0))
			{
				Raise(EventEnableSpecialAttack, _canHandleSpecialAttack && SpecialAttackLevel > 0);
			}
		}
	}

	public bool CanAnimate
	{
		get { return _canAnimate; }
		set { _canAnimate = value; }
	}

	public bool CanUpdate
	{
		set { _canUpdate = value; }
	}

	public bool CanHandleBlock
	{
		get { return _canHandleBlock; }
		set { _canHandleBlock = value; }
	}

	public bool CanHandleDodge
	{
		get { return _canHandleDodge; }
		set { _canHandleDodge = value; }
	}

	public bool CanHandleGesture
	{
		set { _canHandleGesture = value; }
	}

	/// <summary>
	/// The special button follows: enabled while allowed and charged to a level.
	/// </summary>
	public bool CanHandleSpecialAttack
	{
		get { return _canHandleSpecialAttack; }
		set
		{
			_canHandleSpecialAttack = value;
			Raise(EventEnableSpecialAttack, value && SpecialAttackLevel > 0);
		}
	}

	/// <summary>
	/// Lets a swipe made during a strike start the next strike once this one has hit.
	/// </summary>
	public bool CanQueueAttack
	{
		set { _canQueueAttack = value; }
	}

	public bool CanHandlePotion
	{
		set { _canHandlePotion = value; }
	}

	public bool CanHandleHealthPotion
	{
		set { _canHandleHealthPotion = value; }
	}

	public bool CanHandleAttackPowerPotion
	{
		set { _canHandleAttackPowerPotion = value; }
	}

	public bool CanHandleStaminaPotion
	{
		set { _canHandleStaminaPotion = value; }
	}

	/// <summary>
	/// None lets every direction through; otherwise only dodges that way are accepted.
	/// </summary>
	public CombatEnums.DodgeDirection DodgeDirectionFilter
	{
		set { _dodgeDirectionFilter = value; }
	}

	/// <summary>
	/// None lets every direction through; otherwise only swipes that way are accepted.
	/// </summary>
	public CombatEnums.Direction AttackDirectionFilter
	{
		set { _attackDirectionFilter = value; }
	}
	#endregion

	public void Init(IEnemyController enemy, ICombatCamera combatCamera, PlayerProfile playerProfile, CombatTime combatTime)
	{
		_enemy = enemy;
		_combatCamera = combatCamera;
		_playerProfile = playerProfile;
		_playerConfig = playerProfile.PlayerConfig;
		_combatTime = combatTime;
		_effects = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();
		ItemWeapon weapon = playerProfile.PlayerEquipment.Weapon;
		enemy.SetVorpalWeapon(weapon.Vorpal, weapon.WeaponType);
		StartFight();
	}

	/// <summary>
	/// Stamina starts full, the potions start ready, and a potion drunk before the fight starts as
	/// an active buff.
	/// </summary>
	private void StartFight()
	{
		_playerConfig.Stats.Stamina = _playerConfig.Stats.BaseStamina;
		_potionSystem.Init(PotionCooldown(PlayerPotionSystem.PotionTypes.Health), PotionCooldown(PlayerPotionSystem.PotionTypes.AttackPowerBuff),
			PotionCooldown(PlayerPotionSystem.PotionTypes.StaminaBuff));
		_statistics.Init(_playerCombatData.Statistics);
		_specialAttackPoints = 0f;
		_currentStage = 0;
		_stageTransition = false;
		_combatEnded = false;
		_paused = false;
		StopActions();
		_outOfStamina = false;
		_attackPowerBuffActive = false;
		_staminaBuffActive = false;
		_hudRefreshPending = true;
		if (_playerProfile.AttackPotionUsed)
		{
			UseAttackPowerPotion(true);
		}
		if (_playerProfile.StaminaPotionUsed)
		{
			UseStaminaPotion(true);
		}
	}

	/// <summary>
	/// Ends any strike, special attack, block, dodge and parry at once.
	/// </summary>
	private void StopActions()
	{
		_swing = Swing.Idle;
		_comboIndex = 0;
		_queuedDirection = CombatEnums.Direction.None;
		_parryWindow = false;
		_blocking = false;
		_dodgeDirection = CombatEnums.DodgeDirection.None;
		_dodgeTimer = 0f;
	}

	public void Restart()
	{
		_playerConfig.Stats.Hp = _playerConfig.Stats.StartingHp;
		_canAnimate = _canUpdate = true;
		_canHandleBlock = _canHandleDodge = _canHandleGesture = _canHandleSpecialAttack = _canQueueAttack = true;
		_canHandlePotion = _canHandleHealthPotion = _canHandleAttackPowerPotion = _canHandleStaminaPotion = true;
		_dodgeDirectionFilter = CombatEnums.DodgeDirection.None;
		_attackDirectionFilter = CombatEnums.Direction.None;
		_potionSystem.TutorialOn = false;
		StartFight();
		RaiseHitPointsChanged(CombatEnums.AttackType.Weak);
		Raise(EventDisableBuffIcons);
		RefreshHud();
	}

	/// <summary>
	/// Shows the fight's starting state. Events raised inside Init reach no HUD yet, so this runs
	/// again once the first stage transition ends.
	/// </summary>
	private void RefreshHud()
	{
		_hudRefreshPending = false;
		RaiseStaminaChanged();
		SpecialAttackPoints = _specialAttackPoints;
		Raise(EventEnableSpecialAttack, _canHandleSpecialAttack && SpecialAttackLevel > 0);
		for (int i = 0; i < 3; i++)
		{
			RaisePotionState((PlayerPotionSystem.PotionTypes)i);
		}
		Raise(EventActiveAttackPowerPotion, _attackPowerBuffActive);
		Raise(EventActiveStaminaPotion, _staminaBuffActive);
		Raise(EventBuffStaminaBar, _staminaBuffActive);
		Raise(EventOutOfStamina, false);
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	/// <summary>
	/// Ends a running stage transition at once, without the strip; CombatController's skip has
	/// already restored the HUD. Held buttons are let go.
	/// </summary>
	public void ForceIdle()
	{
		_stageTransition = false;
		StopActions();
		if (_hudRefreshPending)
		{
			RefreshHud();
		}
	}

	private void Update()
	{
		if (!_canUpdate || _combatTime == null)
		{
			return;
		}
		float deltaTime = _combatTime.DeltaTime;
		UpdatePotions(deltaTime);
		if (_stageTransition)
		{
			_stageTransitionTimer -= deltaTime;
			if (_stageTransitionTimer <= 0f)
			{
				FinishStageTransition();
			}
		}
		if (_combatEnded)
		{
			return;
		}
		UpdateStamina(deltaTime);
		if (_dodgeTimer > 0f)
		{
			_dodgeTimer -= deltaTime;
			if (_dodgeTimer <= 0f)
			{
				_combatCamera.ExecuteDodgeBack();
			}
		}
		if (_swing != Swing.Idle)
		{
			_swingTimer += deltaTime;
			UpdateSwing();
		}
	}

	private void UpdateSwing()
	{
		PlayerCombatData.AttackData attackData = _playerCombatData.Attack;
		switch (_swing)
		{
			case Swing.Strike:
				if (_swingTimer >= attackData.HitTime)
				{
					StrikeHits();
				}
				break;
			case Swing.Blend:
				if (_swingTimer >= attackData.BlendTime)
				{
					_swing = Swing.Idle;
					_comboIndex = 0;
				}
				break;
			case Swing.Special:
				UpdateSpecialAttack();
				break;
		}
	}

	/// <summary>
	/// Input counts only in the fight itself: not paused, not in a stage transition, not after the
	/// end.
	/// </summary>
	private bool AcceptsInput
	{
		get { return !_paused && !_combatEnded && !_stageTransition; }
	}

	private static void Raise<T>(Action<T> handler, T value)
	{
		if (handler != null)
		{
			handler(value);
		}
	}

	private static void Raise<T1, T2>(Action<T1, T2> handler, T1 first, T2 second)
	{
		if (handler != null)
		{
			handler(first, second);
		}
	}

	private static void Raise(Action handler)
	{
		if (handler != null)
		{
			handler();
		}
	}

	private void RaiseHitPointsChanged(CombatEnums.AttackType attackType)
	{
		if (EventHitPointsChanged != null)
		{
			EventHitPointsChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, attackType);
		}
	}

	private void RaiseStaminaChanged()
	{
		Raise(EventStaminaChangedHandler, _playerConfig.Stats.Stamina, _playerConfig.Stats.BaseStamina);
	}

	#region button states
	public void SetBlockButtonState(bool visible, bool active)
	{
		Raise(EventSetBlockVisible, visible);
		Raise(EventEnableBlock, active);
	}

	public void SetDodgeButtonState(CombatEnums.DodgeDirection direction, bool visible, bool active)
	{
		Raise(EventSetDodgeVisible, direction, visible);
		Raise(EventEnableDodge, direction, active);
	}

	public void SetSpecialAttackButtonState(bool visible, bool active)
	{
		Raise(EventSetSpecialAttackVisible, visible);
		Raise(EventEnableSpecialAttack, active);
	}

	public void SetPotionMenuButtonState(bool visible, bool active)
	{
		Raise(EventSetPotionMenuVisible, visible);
		Raise(EventEnableMenuPotion, active);
	}

	public void SetPotionButtonState(bool visible, bool active, PlayerPotionSystem.PotionTypes type)
	{
		Raise(EventSetPotionVisible, visible, type);
		Raise(EventEnablePotion, active, type);
	}
	#endregion

	#region IPlayerController
	/// <summary>
	/// An enemy strike lands. A dodge in progress avoids it, a held block takes a share of it for
	/// the attack's stamina, and anything else takes it whole. A dodge or block the attack does not
	/// allow, or a block without the stamina for it, fails.
	/// </summary>
	public CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack)
	{
		if (_combatEnded)
		{
			return CombatEnums.AttackedResult.None;
		}
		_parryWindow = false;
		bool last = enemyAttack.EnemyLastAttack;
		float damage = enemyAttack.AttackPower;
		if (_dodgeTimer > 0f)
		{
			if (enemyAttack.PlayerCanDodge)
			{
				// The dodged blow has passed, so the dodge ends and a strike back is allowed at once.
				_dodgeTimer = 0f;
				_combatCamera.ExecuteDodgeBack();
				Raise(last ? EventLastAttackDodgeSuccessful : EventRegularDodgeSuccessful);
				GoodDefence(last);
				return CombatEnums.AttackedResult.Dodged;
			}
			Raise(last ? EventLastAttackDodgeFailed : EventRegularDodgeFailed);
		}
		else if (_blocking)
		{
			bool blocked = enemyAttack.PlayerCanBlock && DrainStamina(enemyAttack.StaminaDrain);
			if (blocked)
			{
				Raise(EventBlockDamage);
				_effects.SparkOnPlayer(90f - 45f * (int)enemyAttack.AttackDir, enemyAttack.AttackDir);
				Raise(last ? EventLastAttackBlockSuccessful : EventRegularBlockSuccessful);
				_combatCamera.ExecuteShake(ShakeCameraBehaviour.ShakeConfig.WEAK);
				GoodDefence(last);
			}
			else
			{
				Raise(last ? EventLastAttackBlockFailed : EventRegularBlockFailed);
			}
			if (_outOfStamina)
			{
				_blocking = false;
				Raise(EventBlockPressed, false);
				Raise(EventOutOfStamina, true);
			}
			if (blocked)
			{
				ReduceHitPoints(damage * _playerCombatData.Defence.BlockDamageFactor, enemyAttack.AttackType);
				return CombatEnums.AttackedResult.Blocked;
			}
		}
		_swing = Swing.Idle;
		_comboIndex = 0;
		_queuedDirection = CombatEnums.Direction.None;
		_combatCamera.ExecuteDamage(enemyAttack.AttackType == CombatEnums.AttackType.Strong ? DamageCameraBehaiour.DamageConfig.STRONG : DamageCameraBehaiour.DamageConfig.WEAK);
		_statistics.AddCrowdPoints(-1f);
		_effects.Damage(enemyAttack.AttackDir);
		ReduceHitPoints(damage, enemyAttack.AttackType);
		return CombatEnums.AttackedResult.Hit;
	}

	private void GoodDefence(bool lastAttack)
	{
		_statistics.AddCrowdPoints(lastAttack ? 3f : 1f);
		SpecialAttackPoints += _playerCombatData.SpecialAttack.PointsPerDefence;
	}

	/// <summary>
	/// False, with the stamina emptied, when the drain is more than what is left. Empty stamina
	/// locks the block until it has regenerated.
	/// </summary>
	private bool DrainStamina(float drain)
	{
		if (_staminaBuffActive && _staminaBuffFactor > 0f)
		{
			drain /= _staminaBuffFactor;
		}
		PlayerConfig.PlayerStats stats = _playerConfig.Stats;
		bool enough = stats.Stamina >= drain;
		stats.Stamina = enough ? stats.Stamina - drain : 0f;
		_outOfStamina = stats.Stamina <= 0f;
		RaiseStaminaChanged();
		return enough;
	}

	/// <summary>
	/// Stamina comes back while the player is not blocking; out of stamina the block returns once
	/// the recovered ratio is reached.
	/// </summary>
	private void UpdateStamina(float deltaTime)
	{
		PlayerConfig.PlayerStats stats = _playerConfig.Stats;
		if (_blocking || stats.Stamina >= stats.BaseStamina)
		{
			return;
		}
		stats.Stamina = Mathf.Min(stats.Stamina + _playerCombatData.Defence.StaminaRegenPerSecond * deltaTime, stats.BaseStamina);
		RaiseStaminaChanged();
		if (_outOfStamina && stats.Stamina >= stats.BaseStamina * _playerCombatData.Defence.StaminaRecoveredRatio)
		{
			_outOfStamina = false;
			Raise(EventOutOfStamina, false);
		}
	}

	/// <summary>
	/// Listeners of EventReduceHitPoints may change the amount first. At no hit points left the
	/// player loses.
	/// </summary>
	private void ReduceHitPoints(float amount, CombatEnums.AttackType attackType)
	{
		if (EventReduceHitPoints != null)
		{
			EventReduceHitPoints(ref amount);
		}
		PlayerConfig.PlayerStats stats = _playerConfig.Stats;
		stats.Hp = Mathf.Max(0f, stats.Hp - amount);
		RaiseHitPointsChanged(attackType);
		if (stats.Hp < 1f)
		{
			stats.Hp = 0f;
			_combatEnded = true;
			StopActions();
			_effects.BloodPoolOnPlayer(transform);
			_enemy.PlayerDied();
			PlayerLostStageData[] stages = _playerCombatData.Lost.LostStageData;
			Raise(EventLost, stages[Mathf.Min(_currentStage, stages.Length - 1)]);
		}
	}

	/// <summary>
	/// Victory uses the victory data of the stage the enemy died in. Later calls do nothing.
	/// </summary>
	public void EnemyDied()
	{
		if (_combatEnded)
		{
			return;
		}
		_combatEnded = true;
		StopActions();
		PlayerVictoryStageData[] stages = _playerCombatData.Victory.VictoryStageData;
		Raise(EventVictory, stages[Mathf.Min(_currentStage, stages.Length - 1)]);
	}

	/// <summary>
	/// The enemy's parry window opens; it closes when that attack lands.
	/// </summary>
	public void StartParry()
	{
		_parryWindow = true;
	}

	/// <summary>
	/// The player holds still for the transition time of its combat data, then lets the enemy go
	/// on and asks for the strip to close.
	/// </summary>
	public void StartedStageTransition(int nextStageIndex)
	{
		_currentStage = nextStageIndex;
		_stageTransition = true;
		_stageTransitionTimer = _playerCombatData.StageTransition.TransitionTime;
		StopActions();
	}

	private void FinishStageTransition()
	{
		_stageTransition = false;
		_enemy.PlayerFinishedStageTransition();
		if (_hudRefreshPending)
		{
			RefreshHud();
		}
		Raise(EventPrepareStageEnd, _playerCombatData.StageTransition.CinematicsStripAnimTime);
	}

	public float GetHitPointsFactor()
	{
		return _playerConfig.Stats.Hp / _playerConfig.Stats.BaseHp;
	}
	#endregion

	#region strikes
	/// <summary>
	/// The enemy hears of a strike at once, so it can block it, or take it as a parry inside its
	/// parry window; a strike made there that is no parry is a failed parry.
	/// </summary>
	private void StartStrike(CombatEnums.Direction direction, float angle)
	{
		PlayerCombatData.AttackData attackData = _playerCombatData.Attack;
		_comboIndex = _swing == Swing.Blend ? (_comboIndex + 1) % attackData.ComboLength : 0;
		PlayerAttack attack = new PlayerAttack();
		attack.AttackDir = direction;
		attack.ComboIndex = _comboIndex;
		attack.Angle = angle;
		attack.LastAttack = _comboIndex == attackData.ComboLength - 1;
		attack.AttackType = attack.LastAttack ? CombatEnums.AttackType.Strong : CombatEnums.AttackType.Weak;
		attack.CriticalAttack = UnityEngine.Random.value < _playerConfig.Stats.CriticalAttackChanceFactor;
		attack.AttackPower = AttackPower * (attack.CriticalAttack ? attackData.CriticalFactor : 1f) * (attack.LastAttack ? attackData.LastAttackFactor : 1f);
		_attack = attack;
		_swing = Swing.Strike;
		_swingTimer = 0f;
		_combatCamera.ExecuteAttack(angle, direction, attack.LastAttack ? AttackCameraBehaviour.AttackConfig.STRONG : AttackCameraBehaviour.AttackConfig.WEAK);
		bool parryWindow = _parryWindow;
		_parryWindow = false;
		if (_enemy.PlayerStartedAttack(attack) == CombatEnums.AttackedResult.Parried)
		{
			Parried();
		}
		else if (parryWindow)
		{
			Raise(_enemy.IsEnemyLastAttack() ? EventLastAttackParryFailed : EventRegularParryFailed);
		}
	}

	private float AttackPower
	{
		get { return _playerConfig.Stats.AttackPower + (_attackPowerBuffActive ? _attackPowerBuff : 0f); }
	}

	private void Parried()
	{
		_parryWindow = false;
		_queuedDirection = CombatEnums.Direction.None;
		bool last = _enemy.IsEnemyLastAttack();
		Raise(last ? EventLastAttackParrySuccessful : EventRegularParrySuccessful);
		_statistics.AddCrowdPoints(last ? 4f : 2f);
		SpecialAttackPoints += _playerCombatData.SpecialAttack.PointsPerParry;
		StartBlend();
		_comboIndex = _playerCombatData.Attack.ComboLength - 1;
	}

	/// <summary>
	/// The strike reaches the enemy, which answers how it took it. The combo goes on only after a
	/// hit; a queued swipe starts the next strike at once.
	/// </summary>
	private void StrikeHits()
	{
		PlayerAttack attack = _attack;
		CombatEnums.AttackedResult result = _enemy.Attacked(attack);
		if (_combatEnded && result != CombatEnums.AttackedResult.Hit)
		{
			return;
		}
		switch (result)
		{
			case CombatEnums.AttackedResult.Hit:
				if (attack.LastAttack)
				{
					Raise(EventLastAttack, attack.ComboIndex + 1, (int)attack.AttackPower);
					_statistics.AddCrowdPoints(3f);
					SpecialAttackPoints += _playerCombatData.SpecialAttack.PointsPerLastAttack;
				}
				else
				{
					Raise(EventRegularAttack, attack.AttackPower, attack.CriticalAttack);
					_statistics.AddCrowdPoints(attack.CriticalAttack ? 2f : 1f);
					SpecialAttackPoints += _playerCombatData.SpecialAttack.PointsPerHit;
				}
				break;
			case CombatEnums.AttackedResult.Parried:
				Parried();
				return;
			case CombatEnums.AttackedResult.Blocked:
				Raise(EventAttackBlocked);
				break;
			case CombatEnums.AttackedResult.Missed:
				Raise(EventScratch);
				break;
			default:
				Raise(EventAttackMissed);
				break;
		}
		if (_combatEnded)
		{
			return;
		}
		StartBlend();
		if (result != CombatEnums.AttackedResult.Hit || attack.LastAttack)
		{
			_comboIndex = _playerCombatData.Attack.ComboLength - 1;
		}
		if (_queuedDirection != CombatEnums.Direction.None)
		{
			CombatEnums.Direction direction = _queuedDirection;
			_queuedDirection = CombatEnums.Direction.None;
			StartStrike(direction, _queuedAngle);
		}
	}

	private void StartBlend()
	{
		_swing = Swing.Blend;
		_swingTimer = 0f;
		Raise(EventStartAttackBlend);
	}
	#endregion

	#region special attack
	/// <summary>
	/// Spends every full level of special points on one special attack of that level; the buttons
	/// are off while it runs.
	/// </summary>
	public void HandleSpecialAttack()
	{
		int level = SpecialAttackLevel;
		if (!_canHandleSpecialAttack || !AcceptsInput || level < 1 || _swing == Swing.Strike || _swing == Swing.Special || _blocking || _dodgeTimer > 0f)
		{
			return;
		}
		_specialLevel = level;
		_specialDamageDone = false;
		_swing = Swing.Special;
		_swingTimer = 0f;
		_comboIndex = 0;
		_queuedDirection = CombatEnums.Direction.None;
		_parryWindow = false;
		SpecialAttackPoints -= level * _playerCombatData.SpecialAttack.PointsPerLevel;
		Raise(EventSpecialAttack, level);
		_statistics.AddCrowdPoints(level * 3f);
		Raise(EventEnableButtons, false);
		_combatCamera.ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig.NORMAL);
		_enemy.PlayerStartedSpecialAttack((CombatEnums.SpecialAttackType)(level - 1));
	}

	private void UpdateSpecialAttack()
	{
		PlayerCombatData.SpecialAttackData special = _playerCombatData.SpecialAttack;
		if (!_specialDamageDone && _swingTimer >= special.DamageTime)
		{
			_specialDamageDone = true;
			PlayerAttack attack = new PlayerAttack();
			attack.AttackType = CombatEnums.AttackType.Strong;
			attack.AttackPower = AttackPower * special.DamageFactors[_specialLevel - 1];
			_enemy.PlayerSpecialAttackApplyDamage(attack);
			Raise(EventSpecialAttackResult, _specialLevel, !_enemy.IsEnemyAlive());
		}
		if (!_combatEnded && _swingTimer >= special.Duration)
		{
			_swing = Swing.Idle;
			Raise(EventEnableButtons, true);
			_combatCamera.ExecuteSpecialStop();
			_enemy.PlayerFinishedSpecialAttack();
		}
	}
	#endregion

	#region IPlayerInput
	/// <summary>
	/// A release of a held block always gets through, so a block held while the button was locked
	/// still ends. No block while striking or out of stamina.
	/// </summary>
	public void HandleBlock(bool pressed)
	{
		if (pressed ? !_canHandleBlock || !AcceptsInput || _outOfStamina || _swing == Swing.Strike || _swing == Swing.Special : !_blocking)
		{
			return;
		}
		if (pressed)
		{
			_swing = Swing.Idle;
			_queuedDirection = CombatEnums.Direction.None;
		}
		_blocking = pressed;
		Raise(EventHandleBlock, pressed);
		Raise(EventBlockPressed, pressed);
	}

	/// <summary>
	/// A press starts a dodge that lasts the dodge time, whatever the release.
	/// </summary>
	public void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
	{
		if (pressed)
		{
			bool filtered = _dodgeDirectionFilter != CombatEnums.DodgeDirection.None && dodgeDirection != _dodgeDirectionFilter;
			if (!_canHandleDodge || !AcceptsInput || filtered || _dodgeTimer > 0f || _swing == Swing.Strike || _swing == Swing.Special)
			{
				return;
			}
			_swing = Swing.Idle;
			_queuedDirection = CombatEnums.Direction.None;
			_blocking = false;
			_dodgeDirection = dodgeDirection;
			_dodgeTimer = _playerCombatData.Defence.DodgeTime;
			_combatCamera.ExecuteDodge(dodgeDirection == CombatEnums.DodgeDirection.Left ? -90f : 90f, DodgeCameraBehaviour.DodgeConfig.NORMAL);
		}
		else
		{
			if (_dodgeDirection != dodgeDirection)
			{
				return;
			}
			_dodgeDirection = CombatEnums.DodgeDirection.None;
		}
		Raise(EventHandleDodge, dodgeDirection, pressed);
		Raise(EventDodgePressed, dodgeDirection, pressed);
	}

	/// <summary>
	/// A tap is no strike. A swipe the filter lets through strikes, during the blend as the next
	/// strike of the combo; during a strike it waits for that strike's hit when queuing is allowed.
	/// </summary>
	public void HandleGesture(Gesture.GestureData data)
	{
		bool filtered = _attackDirectionFilter != CombatEnums.Direction.None && data.Direction != _attackDirectionFilter;
		if (!_canHandleGesture || !AcceptsInput || data.Direction == CombatEnums.Direction.None || filtered || _blocking || _dodgeTimer > 0f || _swing == Swing.Special)
		{
			return;
		}
		if (_swing == Swing.Strike)
		{
			if (!_canQueueAttack || _queuedDirection != CombatEnums.Direction.None)
			{
				return;
			}
			_queuedDirection = data.Direction;
			_queuedAngle = data.Angle;
		}
		Raise(EventHandleGesture, data.Direction);
		if (_swing != Swing.Strike)
		{
			StartStrike(data.Direction, data.Angle);
		}
	}

	public void HandlePotionMenu()
	{
		if (_canHandlePotion && AcceptsInput)
		{
			Raise(EventHandlePotionMenu);
		}
	}

	public void MenuPotionHandled(bool isHandled)
	{
		if (!isHandled || _canHandlePotion)
		{
			Raise(SetMenuPotionHandled, isHandled);
		}
	}

	/// <summary>
	/// Restores the potion's share of the base hit points, up to full. At full health nothing is
	/// drunk and a warning shows.
	/// </summary>
	public void UseHealthPotion()
	{
		if (!CanDrink(PlayerPotionSystem.PotionTypes.Health, _canHandleHealthPotion))
		{
			return;
		}
		float baseHp = _playerConfig.Stats.BaseHp;
		if (_playerConfig.Stats.Hp >= baseHp)
		{
			Raise(EventFullHealthWarning);
			return;
		}
		ItemPotion potion = DrinkPotion(PlayerPotionSystem.PotionTypes.Health);
		_playerConfig.Stats.Hp = Mathf.Min(_playerConfig.Stats.Hp + baseHp * potion.HitPointsFactor, baseHp);
		Raise(EventHealthPotion);
		Raise(EventActiveHealthPotion, true);
		Raise(EventCancelPotionMenuDown);
		RaiseHitPointsChanged(CombatEnums.AttackType.Weak);
	}

	/// <summary>
	/// The buff lasts the rest of the fight, so a second one cannot be drunk while it is active.
	/// </summary>
	public void UseAttackPowerPotion(bool startUsed)
	{
		ItemPotion potion;
		if (startUsed)
		{
			potion = (ItemPotion)_playerConfig.ItemAttackPotion.ItemData;
		}
		else
		{
			if (!CanDrink(PlayerPotionSystem.PotionTypes.AttackPowerBuff, _canHandleAttackPowerPotion))
			{
				return;
			}
			potion = DrinkPotion(PlayerPotionSystem.PotionTypes.AttackPowerBuff);
			Raise(EventAttackPowerPotion);
			Raise(EventCancelPotionMenuDown);
		}
		_attackPowerBuffActive = true;
		_attackPowerBuff = potion.Attack;
		Raise(EventActiveAttackPowerPotion, true);
	}

	public void UseStaminaPotion(bool startUsed)
	{
		ItemPotion potion;
		if (startUsed)
		{
			potion = (ItemPotion)_playerConfig.ItemStaminaPotion.ItemData;
		}
		else
		{
			if (!CanDrink(PlayerPotionSystem.PotionTypes.StaminaBuff, _canHandleStaminaPotion))
			{
				return;
			}
			potion = DrinkPotion(PlayerPotionSystem.PotionTypes.StaminaBuff);
			Raise(EventStaminaPotion);
			Raise(EventCancelPotionMenuDown);
		}
		_staminaBuffActive = true;
		_staminaBuffFactor = potion.StaminaFactor;
		Raise(EventActiveStaminaPotion, true);
		Raise(EventBuffStaminaBar, true);
	}
	#endregion

	#region potions
	/// <summary>
	/// A potion bought during the fight, from the pause menu's store, updates its button.
	/// </summary>
	public void UpdateInventory(ItemPotion potion)
	{
		RaisePotionState(potion.Type);
	}

	private ItemInventory PotionInventory(PlayerPotionSystem.PotionTypes type)
	{
		switch (type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				return _playerConfig.ItemHealthPotion;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				return _playerConfig.ItemAttackPotion;
			default:
				return _playerConfig.ItemStaminaPotion;
		}
	}

	private float PotionCooldown(PlayerPotionSystem.PotionTypes type)
	{
		ItemPotion potion = PotionInventory(type).ItemData as ItemPotion;
		return potion != null ? potion.Cooldown : 0f;
	}

	/// <summary>
	/// A buff potion is not offered while its buff lasts.
	/// </summary>
	private bool PotionAvailable(PlayerPotionSystem.PotionTypes type)
	{
		bool buffActive = type == PlayerPotionSystem.PotionTypes.AttackPowerBuff ? _attackPowerBuffActive : type == PlayerPotionSystem.PotionTypes.StaminaBuff && _staminaBuffActive;
		return !buffActive && _potionSystem.IsReady(type) && (_potionSystem.TutorialOn || PotionInventory(type).Amount > 0);
	}

	private bool CanDrink(PlayerPotionSystem.PotionTypes type, bool canHandleType)
	{
		return _canHandlePotion && canHandleType && AcceptsInput && PotionAvailable(type);
	}

	/// <summary>
	/// Takes one from the fight's stock and the saved inventory, except in the tutorial, and starts
	/// the potion's cooldown.
	/// </summary>
	private ItemPotion DrinkPotion(PlayerPotionSystem.PotionTypes type)
	{
		ItemInventory inventory = PotionInventory(type);
		if (!_potionSystem.TutorialOn)
		{
			inventory.Amount--;
			switch (type)
			{
				case PlayerPotionSystem.PotionTypes.Health:
					_playerProfile.PlayerInventory.ConsumeItemHealthPotion();
					break;
				case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
					_playerProfile.PlayerInventory.ConsumeItemAttackPotion();
					break;
				default:
					_playerProfile.PlayerInventory.ConsumeItemStaminaPotion();
					break;
			}
		}
		_potionSystem.StartTimer(type);
		RaisePotionState(type);
		_effects.SpawnPotionEffect(type);
		return (ItemPotion)inventory.ItemData;
	}

	private void RaisePotionState(PlayerPotionSystem.PotionTypes type)
	{
		Action<float, float, int, bool> handler;
		bool canHandleType;
		switch (type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				handler = EventHandleHealthPotion;
				canHandleType = _canHandleHealthPotion;
				break;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				handler = EventHandleAttackPowerPotion;
				canHandleType = _canHandleAttackPowerPotion;
				break;
			default:
				handler = EventHandleStaminaPotion;
				canHandleType = _canHandleStaminaPotion;
				break;
		}
		if (handler != null)
		{
			handler(_potionSystem.CurrentTimer(type), _potionSystem.MaxTimer(type), PotionInventory(type).Amount,
				_canHandlePotion && canHandleType && PotionAvailable(type));
		}
	}

	/// <summary>
	/// Only running timers are shown. The health potion counts as active while it cools down.
	/// </summary>
	private void UpdatePotions(float deltaTime)
	{
		bool[] running = _potionTimerRunning;
		for (int i = 0; i < running.Length; i++)
		{
			running[i] = !_potionSystem.IsReady((PlayerPotionSystem.PotionTypes)i);
		}
		_potionSystem.Update(deltaTime);
		for (int i = 0; i < running.Length; i++)
		{
			PlayerPotionSystem.PotionTypes type = (PlayerPotionSystem.PotionTypes)i;
			if (running[i])
			{
				RaisePotionState(type);
				if (type == PlayerPotionSystem.PotionTypes.Health && _potionSystem.IsReady(type))
				{
					Raise(EventActiveHealthPotion, false);
				}
			}
		}
	}
	#endregion
}
