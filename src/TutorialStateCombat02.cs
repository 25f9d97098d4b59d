/*
 * Walks the player through dodging using a chain of boolean wait flags, where each step clears its
 * own flag and sets the next. OnEnterState locks actions, subscribes handlers to controller events
 * and shows the first screen from TutorialData.Combat2. Update advances the timer and tap waits,
 * and the event handlers advance the combat moments. The player dodges left at the first paused
 * attack and right at the second, then attacks after the enemy's attack overshoot begins.
 * OnExitState clears every flag, unsubscribes and destroys any remaining screen.
 */
using UnityEngine;

public class TutorialStateCombat02 : TutorialManager.TutorialState
{
	/// <summary>
	/// Durations are in seconds of unscaled time, because the countdowns divide deltaTime by
	/// timeScale.
	/// </summary>
	private float	_afterGameIntroductionTapIgnoreTime = 1.0f;
	private float	_afterEnemyBlockTapIgnoreTime = 1.0f;
	private float	_beforePlayerAttackWaitTime = 1.0f;
	/// <summary>
	/// Written over every damage amount the enemy receives during the player's attack window (see
	/// EnemyReceiveDamage).
	/// </summary>
	private float	_enemyFixedDamageAmount = 1.0f;
	
	/// <summary>
	/// Step flags, listed in the order the tutorial sets them. The shown transitions keep at most
	/// one of them true, and the public handlers ignore any event whose flag is clear.
	/// </summary>
	private bool	_waitTapAfterCombatIntroduction;
	private bool	_waitEnemyFirstAttack;
	private bool	_waitDodgeEnemyFirstAttack;
	private bool	_waitEnemySecondAttack;
	private bool	_waitDodgeEnemySecondAttack;
	private bool	_waitEnemyVulnerableDodge;
	private bool	_waitTimeBeforePlayerFirstAttack;
	private bool	_waitPlayerFirstAttack;
	private bool	_waitEnemyBlockOrIdle;
	private bool	_waitTapAfterEnemyBlockOrIdle;
	private float	_tapToContinueTimer;
	private float	_beforePlayerAttackWaitTimer;
	/// <summary>
	/// Holds the current step's screen. It is destroyed before the next one is created, and it is
	/// null between screens.
	/// </summary>
	private Object	_currentTutorialScreen;
	
	public override void		OnEnterState()
	{
		InitTutorial();
	}
	
	public override void		OnExitState()
	{
		FinishTutorial();
	}
	
	/// <summary>
	/// The checks are not in step order, but only one flag is ever set, so the order does not
	/// change which step runs. At most one step runs per frame.
	/// </summary>
	public override void		Update()
	{
		if (_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if (_waitTimeBeforePlayerFirstAttack)
		{
			ProcessWaitTimeBeforePlayerFirstAttack();
		}
		else if (_waitTapAfterEnemyBlockOrIdle)
		{
			ProcessWaitTapAfterEnemyBlockOrIdle();
		}
	}
	
	/// <summary>
	/// The first attack start after the intro tap opens the left-dodge step, and the next one after
	/// that dodge opens the right-dodge step. Attack starts at any other point are ignored.
	/// </summary>
	public void				EnemyStartAttackExecution()
	{
		if (_waitEnemyFirstAttack)
		{
			ProcessWaitEnemyFirstAttack();
		}
		else if (_waitEnemySecondAttack)
		{
			ProcessWaitEnemySecondAttack();
		}
	}
	
	/// <summary>
	/// Presses and releases arrive here with their direction. The step methods decide which
	/// combinations advance.
	/// </summary>
	public void				PlayerHandleDodge(CombatEnums.DodgeDirection direction, bool pressed)
	{
		if (_waitDodgeEnemyFirstAttack)
		{
			ProcessWaitDodgeEnemyFirstAttack(direction, pressed);
		}
		else if (_waitDodgeEnemySecondAttack)
		{
			ProcessWaitDodgeEnemySecondAttack(direction, pressed);
		}
	}
	
	/// <summary>
	/// Subscribed to EventStartAttackOvershoot. The first such event after the second dodge
	/// advances at once, with no timing check.
	/// </summary>
	public void				EnemyAttackOvershoot()
	{
		if (_waitEnemyVulnerableDodge)
		{
			ProcessWaitEnemyVulnerableDodge();
		}
	}
	
	/// <summary>
	/// Any gesture direction counts, because the direction parameter is never inspected.
	/// </summary>
	public void				PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if (_waitPlayerFirstAttack)
		{
			ProcessWaitPlayerFirstAttack();
		}
	}
	
	/// <summary>
	/// Entering block idle and looping idle both end the attack window. Whichever fires first runs
	/// the step, and that step clears the flag, so the other event does nothing.
	/// </summary>
	public void				EnemyEnterBlockIdle()
	{
		if (_waitEnemyBlockOrIdle)
		{
			ProcessWaitEnemyBlockOrIdle();
		}
	}
	
	public void				EnemyIdleLoop()
	{
		if (_waitEnemyBlockOrIdle)
		{
			ProcessWaitEnemyBlockOrIdle();
		}
	}
	
	/// <summary>
	/// Writes through the ref parameter. During the attack window a hit of 25 becomes 1.0; outside
	/// the window the amount passes through unchanged.
	/// </summary>
	public void				EnemyReceiveDamage(ref float amount)
	{
		if (_waitEnemyBlockOrIdle)
		{
			amount = _enemyFixedDamageAmount;
		}
	}
	
	private void				InitTutorial()
	{
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;
		// The block button gets true as its first argument here, while CanHandleBlock stays false
		// until the final step.
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, false, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);
		_owner.InputControllerWrapper.CanPause = false;
		
		// Each subscription has a matching removal in FinishTutorial. An unmatched handler would
		// keep firing after exit, and would fire twice after re-entry.
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleDodge += PlayerHandleDodge;
		_owner.EnemyControllerWrapper.EventStartAttackOvershoot += EnemyAttackOvershoot;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;
		
		// Input during this first second cannot dismiss the intro screen, because the tap check
		// waits for the timer.
		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat2[0]);
		TutorialManager.TutorialIsOver = false;
		
		_waitTapAfterCombatIntroduction = true;
	}
	
	/// <summary>
	/// Works from any step: clearing every flag stops both Update and the handlers, and the null
	/// check covers an exit that happens between screens.
	/// </summary>
	private void				FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitDodgeEnemyFirstAttack = false;
		_waitEnemySecondAttack = false;
		_waitDodgeEnemySecondAttack = false;
		_waitEnemyVulnerableDodge = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;
		
		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleDodge -= PlayerHandleDodge;
		_owner.EnemyControllerWrapper.EventStartAttackOvershoot -= EnemyAttackOvershoot;
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;
		
		_tapToContinueTimer = 0.0f;
		_beforePlayerAttackWaitTimer = 0.0f;
		if (_currentTutorialScreen != null)
		{
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	private void				ProcessWaitTapAfterCombatIntroduction()
	{
		// Dividing by timeScale gives unscaled time. At timeScale 0.5, deltaTime 0.008 removes
		// 0.016. At timeScale 0 the timer holds.
		if (Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if (_tapToContinueTimer <= 0.0f && Input.anyKey)
		{
			// Allows the enemy attack whose start event opens the first dodge step.
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	private void				ProcessWaitEnemyFirstAttack()
	{
		// Pauses at the attack start, unlocks dodge with DodgeDirectionFilter set to Left, and
		// sets only the left dodge button with both flags true.
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleDodge = true;
		_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.Left;

		_waitEnemyFirstAttack = false;
		_waitDodgeEnemyFirstAttack = true;

		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat2[1]);

		FlurryManager.Instance.StartTutorialCombat2Step1();
	}
	
	private void				ProcessWaitDodgeEnemyFirstAttack(CombatEnums.DodgeDirection direction, bool pressed)
	{
		// Needs both a press and Left: a right press or any release leaves the step waiting. On
		// success, dodge is locked again and the filter returns to None until the second attack's
		// pause.
		if (pressed && direction == CombatEnums.DodgeDirection.Left)
		{
			_owner.ResumeCombat();

			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.None;

			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitDodgeEnemyFirstAttack = false;
			_waitEnemySecondAttack = true;

			FlurryManager.Instance.EndTutorialCombat2Step1();
		}
	}
	
	private void				ProcessWaitEnemySecondAttack()
	{
		// Mirrors the first attack for the right side, using filter Right, the right button and
		// screen 2.
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleDodge = true;
		_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.Right;

		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat2[2]);

		_waitEnemySecondAttack = false;
		_waitDodgeEnemySecondAttack = true;

		FlurryManager.Instance.StartTutorialCombat2Step2();
	}

	private void				ProcessWaitDodgeEnemySecondAttack(CombatEnums.DodgeDirection direction, bool pressed)
	{
		if (pressed)
		{
			_owner.ResumeCombat();

			// Locks dodge and resets the filter to None, then waits for the overshoot event
			// instead of another attack.
			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.None;

			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitDodgeEnemySecondAttack = false;
			_waitEnemyVulnerableDodge = true;
	
			FlurryManager.Instance.EndTutorialCombat2Step2();
		}
	}
	
	private void				ProcessWaitEnemyVulnerableDodge()
	{
		_owner.PauseCombat();

		// Arms the one-second delay before gestures unlock. Both Step3 start calls are made here;
		// the attack-window end comes later, from ProcessWaitEnemyBlockOrIdle.
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat2[3]);
		
		_waitEnemyVulnerableDodge = false;
		_waitTimeBeforePlayerFirstAttack = true;

		FlurryManager.Instance.StartTutorialCombat2Step3();
		FlurryManager.Instance.StartTutorialCombat2Step3AttackWindow();
	}

	private void				ProcessWaitTimeBeforePlayerFirstAttack()
	{
		// Counts down in unscaled time and then unlocks gestures. Only after this can
		// PlayerHandleGesture reach the next step.
		if (Time.timeScale > 0.0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}
		if (_beforePlayerAttackWaitTimer <= 0.0f)
		{
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_waitTimeBeforePlayerFirstAttack = false;
			_waitPlayerFirstAttack = true;
		}
	}
	
	private void				ProcessWaitPlayerFirstAttack()
	{
		// Resumes combat and allows queued attacks, but stops the enemy from leaving idle to
		// attack. It then enables the block-idle and idle-loop handlers and the fixed-damage
		// override.
		_owner.ResumeCombat();

		_owner.PlayerControllerWrapper.CanQueueAttack = true;

		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;

		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = true;

		FlurryManager.Instance.EndTutorialCombat2Step3();
	}
	
	private void				ProcessWaitEnemyBlockOrIdle()
	{
		// Pauses combat, locks attack queuing, and shows the closing screen with a fresh
		// one-second tap delay.
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanQueueAttack = false;

		_tapToContinueTimer = _afterEnemyBlockTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat2[4]);
		
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;

		FlurryManager.Instance.EndTutorialCombat2Step3AttackWindow();
	}

	private void				ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if (Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if (_tapToContinueTimer <= 0.0f && Input.anyKey)
		{
			// On the final tap, unlocks gesture, block, dodge in both directions, attack queuing
			// and pausing, and marks the tutorial over. Special attack and potion stay locked, and
			// DodgeDirectionFilter remains None from the second dodge.
			_owner.ResumeCombat();
			
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);

			_owner.InputControllerWrapper.CanPause = true;

			TutorialManager.TutorialIsOver = true;

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitTapAfterEnemyBlockOrIdle = false;

			FlurryManager.Instance.EndTutorialCombat2Steps();
		}
	}
}
