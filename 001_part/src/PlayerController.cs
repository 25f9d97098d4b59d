using System;
using UnityEngine;

/// <summary>
/// The player's side of a fight, the mirror of EnemyController: input, hit points, stamina,
/// special points and potions, and the events the HUD, text feedback, crowd and analytics listen
/// to. Hit points and stamina live in PlayerConfig.Stats. Init must run before the enemy's Start,
/// which opens the first stage transition.
/// </summary>
public class PlayerController : MonoBehaviour, IPlayerController, IPlayerInput
{
	public delegate void ReduceHitPointsHandler(ref float amount);

	public PlayerCombatData _playerCombatData;
	/// <summary>
	/// A full level of special points allows a special attack of that level.
	/// </summary>
	public float _specialAttackPointsPerLevel = 100f;
	public int _specialAttackLevels = 3;

	private IEnemyController _enemy;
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
	private bool _blocking;
	private CombatEnums.DodgeDirection _dodgeDirection = CombatEnums.DodgeDirection.None;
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
		get { return (int)(_specialAttackPoints / _specialAttackPointsPerLevel); }
	}

	/// <summary>
	/// Kept between 0 and a full last level; every change is shown on the special meter.
	/// </summary>
	public float SpecialAttackPoints
	{
		get { return _specialAttackPoints; }
		set
		{
			float maxPoints = _specialAttackPointsPerLevel * _specialAttackLevels;
			_specialAttackPoints = Mathf.Clamp(value, 0f, maxPoints);
			if (EventSpecialAttackPointsChangedHandler != null)
			{
				EventSpecialAttackPointsChangedHandler(_specialAttackPoints, maxPoints, SpecialAttackLevel);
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
		get { return _canUpdate; }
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
		get { return _canHandleGesture; }
		set { _canHandleGesture = value; }
	}

	public bool CanHandleSpecialAttack
	{
		get { return _canHandleSpecialAttack; }
		set { _canHandleSpecialAttack = value; }
	}

	public bool CanQueueAttack
	{
		get { return _canQueueAttack; }
		set { _canQueueAttack = value; }
	}

	public bool CanHandlePotion
	{
		get { return _canHandlePotion; }
		set { _canHandlePotion = value; }
	}

	public bool CanHandleHealthPotion
	{
		get { return _canHandleHealthPotion; }
		set { _canHandleHealthPotion = value; }
	}

	public bool CanHandleAttackPowerPotion
	{
		get { return _canHandleAttackPowerPotion; }
		set { _canHandleAttackPowerPotion = value; }
	}

	public bool CanHandleStaminaPotion
	{
		get { return _canHandleStaminaPotion; }
		set { _canHandleStaminaPotion = value; }
	}

	/// <summary>
	/// None lets every direction through; otherwise only dodges that way are accepted.
	/// </summary>
	public CombatEnums.DodgeDirection DodgeDirectionFilter
	{
		get { return _dodgeDirectionFilter; }
		set { _dodgeDirectionFilter = value; }
	}

	/// <summary>
	/// None lets every direction through; otherwise only swipes that way are accepted.
	/// </summary>
	public CombatEnums.Direction AttackDirectionFilter
	{
		get { return _attackDirectionFilter; }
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
		_specialAttackPoints = 0f;
		_currentStage = 0;
		_stageTransition = false;
		_combatEnded = false;
		_paused = false;
		_blocking = false;
		_dodgeDirection = CombatEnums.DodgeDirection.None;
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
		if (EventHitPointsChanged != null)
		{
			EventHitPointsChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, CombatEnums.AttackType.Weak);
		}
		if (EventDisableBuffIcons != null)
		{
			EventDisableBuffIcons();
		}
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
		_blocking = false;
		_dodgeDirection = CombatEnums.DodgeDirection.None;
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
	}

	private bool AcceptsInput
	{
		get { return !_paused && !_combatEnded && !_stageTransition; }
	}

	private static void Raise(Action<bool> handler, bool value)
	{
		if (handler != null)
		{
			handler(value);
		}
	}

	private static void Raise(Action handler)
	{
		if (handler != null)
		{
			handler();
		}
	}

	private void RaiseStaminaChanged()
	{
		if (EventStaminaChangedHandler != null)
		{
			EventStaminaChangedHandler(_playerConfig.Stats.Stamina, _playerConfig.Stats.BaseStamina);
		}
	}

	#region button states
	public void SetBlockButtonState(bool visible, bool active)
	{
		Raise(EventSetBlockVisible, visible);
		Raise(EventEnableBlock, active);
	}

	public void SetDodgeButtonState(CombatEnums.DodgeDirection direction, bool visible, bool active)
	{
		if (EventSetDodgeVisible != null)
		{
			EventSetDodgeVisible(direction, visible);
		}
		if (EventEnableDodge != null)
		{
			EventEnableDodge(direction, active);
		}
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
		if (EventSetPotionVisible != null)
		{
			EventSetPotionVisible(visible, type);
		}
		if (EventEnablePotion != null)
		{
			EventEnablePotion(active, type);
		}
	}
	#endregion

	#region IPlayerController
	public CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack)
	{
		throw new NotImplementedException();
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
		_blocking = false;
		_dodgeDirection = CombatEnums.DodgeDirection.None;
		PlayerVictoryStageData[] stages = _playerCombatData.Victory.VictoryStageData;
		if (EventVictory != null)
		{
			EventVictory(stages[Mathf.Min(_currentStage, stages.Length - 1)]);
		}
	}

	public void StartParry()
	{
		throw new NotImplementedException();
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
		_blocking = false;
		_dodgeDirection = CombatEnums.DodgeDirection.None;
	}

	private void FinishStageTransition()
	{
		_stageTransition = false;
		_enemy.PlayerFinishedStageTransition();
		if (_hudRefreshPending)
		{
			RefreshHud();
		}
		if (EventPrepareStageEnd != null)
		{
			EventPrepareStageEnd(_playerCombatData.StageTransition.CinematicsStripAnimTime);
		}
	}

	public float GetHitPointsFactor()
	{
		return _playerConfig.Stats.Hp / _playerConfig.Stats.BaseHp;
	}
	#endregion

	#region IPlayerInput
	public void HandleSpecialAttack()
	{
		if (!_canHandleSpecialAttack || !AcceptsInput || SpecialAttackLevel < 1)
		{
			return;
		}
		throw new NotImplementedException();
	}

	/// <summary>
	/// A release always gets through, so a block held while the button was locked still ends.
	/// </summary>
	public void HandleBlock(bool pressed)
	{
		if (pressed && (!_canHandleBlock || !AcceptsInput))
		{
			return;
		}
		_blocking = pressed;
		Raise(EventHandleBlock, pressed);
		Raise(EventBlockPressed, pressed);
	}

	public void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
	{
		if (pressed)
		{
			bool filtered = _dodgeDirectionFilter != CombatEnums.DodgeDirection.None && dodgeDirection != _dodgeDirectionFilter;
			if (!_canHandleDodge || !AcceptsInput || filtered)
			{
				return;
			}
			_dodgeDirection = dodgeDirection;
		}
		else if (_dodgeDirection == dodgeDirection)
		{
			_dodgeDirection = CombatEnums.DodgeDirection.None;
		}
		if (EventHandleDodge != null)
		{
			EventHandleDodge(dodgeDirection, pressed);
		}
		if (EventDodgePressed != null)
		{
			EventDodgePressed(dodgeDirection, pressed);
		}
	}

	/// <summary>
	/// A tap is no strike. A swipe the filter lets through is reported, then struck.
	/// </summary>
	public void HandleGesture(Gesture.GestureData data)
	{
		bool filtered = _attackDirectionFilter != CombatEnums.Direction.None && data.Direction != _attackDirectionFilter;
		if (!_canHandleGesture || !AcceptsInput || data.Direction == CombatEnums.Direction.None || filtered)
		{
			return;
		}
		if (EventHandleGesture != null)
		{
			EventHandleGesture(data.Direction);
		}
		throw new NotImplementedException();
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
		if (EventHitPointsChanged != null)
		{
			EventHitPointsChanged(_playerConfig.Stats.Hp, baseHp, CombatEnums.AttackType.Weak);
		}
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
			if (_attackPowerBuffActive || !CanDrink(PlayerPotionSystem.PotionTypes.AttackPowerBuff, _canHandleAttackPowerPotion))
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
			if (_staminaBuffActive || !CanDrink(PlayerPotionSystem.PotionTypes.StaminaBuff, _canHandleStaminaPotion))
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

	private bool PotionAvailable(PlayerPotionSystem.PotionTypes type)
	{
		return _potionSystem.IsReady(type) && (_potionSystem.TutorialOn || PotionInventory(type).Amount > 0);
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
