/*
 * Runs the first combat tutorial as a chain of boolean wait flags, where each step clears its own
 * flag and sets the next one. OnEnterState locks player and enemy actions, subscribes handlers to
 * controller events and shows the first screen from TutorialData.Combat1. Update advances the
 * steps that wait on a timer or a tap, and the event handlers advance the steps that wait on
 * combat moments. Each step pauses combat, unlocks one action, shows a screen and resumes when the
 * player responds, ending with block, gesture and attack unlocked. OnExitState clears every flag,
 * unsubscribes and destroys any remaining screen.
 */
using UnityEngine;

public class TutorialStateCombat01 : TutorialManager.TutorialState
{
	/// <summary>
	/// Durations are in seconds of unscaled time, because the Process methods count down using
	/// deltaTime divided by timeScale.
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
	private bool	_waitBlockEnemyFirstAttack;
	private bool	_waitEnemySecondAttack;
	private bool	_waitBlockEnemySecondAttack;
	private bool	_waitEnemyVulnerableBlock;
	private bool	_waitTimeBeforePlayerFirstAttack;
	private bool	_waitPlayerFirstAttack;
	private bool	_waitEnemyBlockOrIdle;
	private bool	_waitTapAfterEnemyBlockOrIdle;
	private float	_tapToContinueTimer;
	private float	_beforePlayerAttackWaitTimer;
	/// <summary>
	/// Holds the screen instantiated for the current step. Each step destroys it before the next
	/// one creates another, so it is null between screens.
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
	/// Handles only the steps that wait on time or a tap. The else-if chain runs at most one of
	/// them per frame.
	/// </summary>
	public override void		Update()
	{
		if (_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if (_waitTapAfterEnemyBlockOrIdle)
		{
			ProcessWaitTapAfterEnemyBlockOrIdle();
		}
		else if (_waitTimeBeforePlayerFirstAttack)
		{
			ProcessWaitTimeBeforePlayerFirstAttack();
		}
	}

	/// <summary>
	/// Attack starts drive the two block steps: the first one seen after the intro tap opens step
	/// one, and the next one after a successful block opens step two. Attacks at any other point
	/// are ignored.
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
	/// Both presses and releases arrive here. The step methods advance only on a press (pressed
	/// true).
	/// </summary>
	public void				PlayerHandleBlock(bool pressed)
	{
		if (_waitBlockEnemyFirstAttack)
		{
			ProcessWaitBlockEnemyFirstAttack(pressed);
		}
		else if (_waitBlockEnemySecondAttack)
		{
			ProcessWaitBlockEnemySecondAttack(pressed);
		}
	}

	/// <summary>
	/// Forwarded only after the second block. The normalizedTime threshold is checked in
	/// ProcessWaitEnemyVulnerableBlock.
	/// </summary>
	public void				EnemyVulnerableBlock(float normalizedTime)
	{
		if (_waitEnemyVulnerableBlock)
		{
			ProcessWaitEnemyVulnerableBlock(normalizedTime);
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
	/// Subscribed to EventReduceHitPoints and writes through the ref parameter. During the attack
	/// window a hit of 25 becomes 1.0; outside the window the amount passes through unchanged.
	/// </summary>
	public void				EnemyReceiveDamage(ref float amount)
	{
		if (_waitEnemyBlockOrIdle)
		{
			amount = _enemyFixedDamageAmount;
		}
	}

	/// <summary>
	/// Locks every player action, the enemy's attack and pausing before hooking any events, so
	/// nothing moves until the intro screen is tapped away.
	/// </summary>
	private void				InitTutorial()
	{
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;
		_owner.PlayerControllerWrapper.SetBlockButtonState(false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, false, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);
		_owner.InputControllerWrapper.CanPause = false;

		// Each subscription here has a matching removal in FinishTutorial. A handler added without
		// a removal would keep firing after the state exits, and would fire twice after re-entry.
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleBlock += PlayerHandleBlock;
		_owner.EnemyControllerWrapper.EventVulnerableBlock += EnemyVulnerableBlock;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;

		// Starts the one-second ignore window, so input during that first second cannot dismiss
		// the intro screen.
		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat1[0]);
		// Cleared here and set back to true only by the final step.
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
		_waitBlockEnemyFirstAttack = false;
		_waitEnemySecondAttack = false;
		_waitBlockEnemySecondAttack = false;
		_waitEnemyVulnerableBlock = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;

		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleBlock -= PlayerHandleBlock;
		_owner.EnemyControllerWrapper.EventVulnerableBlock -= EnemyVulnerableBlock;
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
		// Dividing by timeScale recovers unscaled frame time. At timeScale 0.25, a 0.016 s frame
		// gives deltaTime 0.004, and 0.004/0.25 removes 0.016 from the timer. At timeScale 0 the
		// subtraction is skipped, so the timer holds its value.
		if (Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		// Both conditions are required: a tap is ignored until the timer runs out, and the timer
		// running out does not advance on its own.
		if (_tapToContinueTimer <= 0.0f && Input.anyKey)
		{
			// Lets the enemy leave idle to attack, which produces the attack-start event that the
			// next step waits for.
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	private void				ProcessWaitEnemyFirstAttack()
	{
		// Stops at the start of the enemy's attack and unlocks only block, so the block the screen
		// asks for is the only action accepted.
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleBlock = true;

		_waitEnemyFirstAttack = false;
		_waitBlockEnemyFirstAttack = true;

		_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat1[1]);

		FlurryManager.Instance.StartTutorialCombat1Step1();
	}

	private void				ProcessWaitBlockEnemyFirstAttack(bool pressed)
	{
		if (pressed)
		{
			// Resumes combat and locks block again, so the player cannot block freely until the
			// second attack's pause unlocks it.
			_owner.ResumeCombat();

			_owner.PlayerControllerWrapper.CanHandleBlock = false;

			_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitBlockEnemyFirstAttack = false;
			_waitEnemySecondAttack = true;

			FlurryManager.Instance.EndTutorialCombat1Step1();
		}
	}

	private void				ProcessWaitEnemySecondAttack()
	{
		// Follows the same pattern as the first attack, using screen 2. Block stays locked between
		// the two pauses.
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleBlock = true;

		_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat1[2]);

		_waitEnemySecondAttack = false;
		_waitBlockEnemySecondAttack = true;

		FlurryManager.Instance.StartTutorialCombat1Step2();
	}

	private void				ProcessWaitBlockEnemySecondAttack(bool pressed)
	{
		if (pressed)
		{
			_owner.ResumeCombat();

			_owner.PlayerControllerWrapper.CanHandleBlock = false;

			_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitBlockEnemySecondAttack = false;
			// After the second block, the next step waits for EventVulnerableBlock instead of
			// another attack start.
			_waitEnemyVulnerableBlock = true;

			FlurryManager.Instance.EndTutorialCombat1Step2();
		}
	}

	private void				ProcessWaitEnemyVulnerableBlock(float normalizedTime)
	{
		// Calls at or below 0.1 are ignored. If the event arrives with 0.05 and then 0.12, the
		// pause happens on the second call.
		if (normalizedTime > 0.1f)
		{
			_owner.PauseCombat();

			// Arms the one-second delay before gestures unlock. Both attack-window start calls are
			// made here; the matching window end comes later, from ProcessWaitEnemyBlockOrIdle.
			_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;

			_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat1[3]);
			
			_waitEnemyVulnerableBlock = false;
			_waitTimeBeforePlayerFirstAttack = true;

			FlurryManager.Instance.StartTutorialCombat1Step3();
			FlurryManager.Instance.StartTutorialCombat1Step3AttackWindow();
		}
	}

	/// <summary>
	/// Counts down in unscaled time, like the tap timer, and then unlocks gestures. Only after this
	/// can PlayerHandleGesture reach the next step.
	/// </summary>
	private void				ProcessWaitTimeBeforePlayerFirstAttack()
	{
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
		// attack. It then sets the flag that enables both the block-idle and idle-loop handlers
		// and the fixed-damage override.
		_owner.ResumeCombat();

		_owner.PlayerControllerWrapper.CanQueueAttack = true;

		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;

		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = true;

		FlurryManager.Instance.EndTutorialCombat1Step3();
	}

	private void				ProcessWaitEnemyBlockOrIdle()
	{
		// Pauses combat and locks attack queuing, then shows the closing screen with a fresh
		// one-second tap delay.
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanQueueAttack = false;

		_tapToContinueTimer = _afterEnemyBlockTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat1[4]);

		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;

		FlurryManager.Instance.EndTutorialCombat1Step3AttackWindow();
	}

	private void				ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if (Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if (_tapToContinueTimer <= 0.0f && Input.anyKey)
		{
			// On the final tap, unlocks gesture, block, attack queuing and pausing, and marks the
			// tutorial over. Dodge, special attack and potion stay locked. With the last flag
			// cleared, every handler does nothing until OnExitState unsubscribes them.
			_owner.ResumeCombat();

			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;

			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;

			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);

			_owner.InputControllerWrapper.CanPause = true;

			TutorialManager.TutorialIsOver = true;

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitTapAfterEnemyBlockOrIdle = false;

			FlurryManager.Instance.EndTutorialCombat1Steps();
		}
	}
}
