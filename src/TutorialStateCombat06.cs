/*
 * Runs one guided combat tutorial as a chain of steps, each marked by one of twelve private wait
 * flags, with at most one set at a time. Entry locks the player's inputs, hooks enemy and player
 * events and shows the first screen. Update advances the steps that wait on time or a tap, and the
 * event handlers advance the steps that wait on an attack start, a gesture, a vulnerable-parry
 * frame or the enemy going idle. The final tap restores every input and sets
 * TutorialManager.TutorialIsOver, and exit clears all flags and unhooks the handlers.
 */
using UnityEngine;


using Flurry;

public class TutorialStateCombat06 : TutorialManager.TutorialState {
	public TutorialStateCombat06() {
	}
	
	public override void OnEnterState() {
		InitTutorial();
	}
	
	public override void OnExitState() {
		FinishTutorial();
	}
	
	/// <summary>
	/// Only the steps that wait on a timer or a tap are polled here; every other step is advanced
	/// by an event handler.
	/// </summary>
	public override void Update() {
		if(_waitTapAfterCombatIntroduction) {
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if(_waitTimeBeforePlayerFirstParry) {
			ProcessWaitTimeBeforePlayerFirstParry();
		}
		else if(_waitTimeBeforePlayerSecondParry) {
			ProcessWaitTimeBeforePlayerSecondParry();
		}
		else if(_waitTimeBeforePlayerFirstAttack) {
			ProcessWaitTimeBeforePlayerFirstAttack();
		}
		else if(_waitTapAfterEnemyBlockOrIdle) {
			ProcessWaitTapAfterEnemyBlockOrIdle();
		}
	}
	
	/// <summary>
	/// The first enemy attack opens the first parry step and the second opens the second; any
	/// attack outside those two steps is ignored.
	/// </summary>
	public void EnemyStartAttackExecution() {
		if(_waitEnemyFirstAttack) {
			ProcessWaitEnemyFirstAttack();
		}
		else if(_waitEnemySecondAttack) {
			ProcessWaitEnemySecondAttack();
		}
	}
	
	/// <summary>
	/// None of the gesture step handlers examines the direction, so any gesture reported while one
	/// of these steps is waiting advances it.
	/// </summary>
	public void PlayerHandleGesture(CombatEnums.Direction direction) {
		if(_waitPlayerFirstParry) {
			ProcessWaitPlayerFirstParry(direction);
		}
		else if(_waitPlayerSecondParry) {
			ProcessWaitPlayerSecondParry(direction);
		}
		else if(_waitPlayerFirstAttack) {
			ProcessWaitPlayerFirstAttack(direction);
		}
	}
		
	public void EnemyVulnerableParry(float normalizedTime) {
		if(_waitEnemyVulnerableParry) {
			ProcessEnemyVulnerableParry(normalizedTime);
		}
	}
	
	/// <summary>
	/// Either this handler or EnemyIdleLoop ends the attack step; whichever fires first clears
	/// _waitEnemyBlockOrIdle, so the other then does nothing.
	/// </summary>
	public void EnemyEnterBlockIdle() {
		if(_waitEnemyBlockOrIdle) {
			ProcessWaitEnemyBlockOrIdle();
		}
	}
	
	public void EnemyIdleLoop() {
		if(_waitEnemyBlockOrIdle) {
			ProcessWaitEnemyBlockOrIdle();
		}
	}
	
	/// <summary>
	/// While the step waits for the enemy to block or idle, every hit on the enemy is overwritten
	/// through the ref parameter with _enemyFixedDamageAmount (1.0), whatever the attack dealt.
	/// </summary>
	public void EnemyReceiveDamage(ref float amount) {
		if(_waitEnemyBlockOrIdle) {
			amount = _enemyFixedDamageAmount;
		}
	}
	
	/// <summary>
	/// Locks every player input, every button and pausing, and keeps the enemy from leaving idle to
	/// attack, so nothing happens until the intro screen is tapped away.
	/// </summary>
	public void InitTutorial() {
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
		
		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, false);
			
		_owner.InputControllerWrapper.CanPause = false;
		
		// Every handler added here is removed in FinishTutorial; the pairs must stay matched, or a
		// handler keeps firing after the state exits.
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
			
		_owner.EnemyControllerWrapper.EventVulnerableParry += EnemyVulnerableParry;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;
	
		// With this set to 1.0, the intro screen cannot be dismissed until one unscaled second has
		// passed.
		_tapToContinueTimer = _combatIntroductionTapIgnoreTime;
		
		_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat6[0]);
		
		TutorialManager.TutorialIsOver = false;
		
		_waitTapAfterCombatIntroduction = true;
	}
	
	public void FinishTutorial() {
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitTimeBeforePlayerFirstParry = false;
		_waitPlayerFirstParry = false;
		_waitEnemySecondAttack = false;
		_waitTimeBeforePlayerSecondParry = false;
		_waitPlayerSecondParry = false;
		_waitEnemyVulnerableParry = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;
		
		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		
		_owner.EnemyControllerWrapper.EventVulnerableParry -= EnemyVulnerableParry;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;
		
		_tapToContinueTimer = 0.0f;
		_beforePlayerAttackWaitTimer = 0.0f;
		
		if(_currentTutorialScreen != null) {
			GameObject.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	public void ProcessWaitTapAfterCombatIntroduction() {
		// Time.deltaTime is scaled, so dividing by timeScale gives unscaled seconds: with
		// timeScale 0.5 and deltaTime 0.008, the timer drops by 0.016. At timeScale 0 the timer
		// holds, which also avoids dividing by zero.
		if(Time.timeScale > 0.0f) {
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		
		// Input.anyKey is true while any key or mouse button is held, so the step ends on the
		// first frame where the ignore window has run out and a press is down.
		if(_tapToContinueTimer <= 0.0f && Input.anyKey) {
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			
			GameObject.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
		}
	}
	
	public void ProcessWaitEnemyFirstAttack() {
		// Freezes combat as the attack begins and shows screen [1]. The parry gesture is enabled
		// only after _beforePlayerAttackWaitTime (1.0) more unscaled seconds.
		_owner.PauseCombat();
		
		_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat6[1]);
		
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
		
		_waitEnemyFirstAttack = false;
		_waitTimeBeforePlayerFirstParry = true;
		
		FlurryManager.Instance.StartTutorialCombat5Step1();
	}
	
	public void ProcessWaitTimeBeforePlayerFirstParry() {
		if(Time.timeScale > 0.0f) {
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}
		
		if(_beforePlayerAttackWaitTimer <= 0.0f) {
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			// Gestures come back with the filter set to Left for the first parry; the second parry
			// uses UpRight.
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Left;
			
			_waitTimeBeforePlayerFirstParry = false;
			_waitPlayerFirstParry = true;
		}
	}
	
	public void ProcessWaitPlayerFirstParry(CombatEnums.Direction direction) {		
		// Any gesture resumes combat. Gestures are then locked again and the filter is cleared
		// until the next step opens them.
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
		
		GameObject.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitPlayerFirstParry = false;
		_waitEnemySecondAttack = true;
		
		FlurryManager.Instance.EndTutorialCombat5Step1();
	}
	
	public void ProcessWaitEnemySecondAttack() {
		_owner.PauseCombat();
		
		_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat6[2]);
		
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
		
		_waitEnemySecondAttack = false;
		_waitTimeBeforePlayerSecondParry = true;
		
		FlurryManager.Instance.StartTutorialCombat5Step2();
	}
	
	public void ProcessWaitTimeBeforePlayerSecondParry() {
		if(Time.timeScale > 0.0f) {
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}
		
		if(_beforePlayerAttackWaitTimer <= 0.0f) {
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.UpRight;
			
			_waitTimeBeforePlayerSecondParry = false;
			_waitPlayerSecondParry = true;
		}
	}
	
	public void ProcessWaitPlayerSecondParry(CombatEnums.Direction direction) {		
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
		
		GameObject.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitPlayerSecondParry = false;
		_waitEnemyVulnerableParry = true;
		
		FlurryManager.Instance.EndTutorialCombat5Step2();
	}
	
	public void ProcessEnemyVulnerableParry(float normalizedTime) {
		// Calls with normalizedTime at or below 0.4 leave the flag set, so the step keeps waiting.
		// The first call above 0.4, such as 0.45, pauses combat and shows screen [3].
		if(normalizedTime > 0.4f) {
			_owner.PauseCombat();
			
			_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat6[3]);
			
			_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
			
			_waitEnemyVulnerableParry = false;
			_waitTimeBeforePlayerFirstAttack = true;
		}		
	}
	
	public void ProcessWaitTimeBeforePlayerFirstAttack() {
		if(Time.timeScale > 0.0f) {
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}
		
		if(_beforePlayerAttackWaitTimer <= 0.0f) {
			// No direction filter is set here; it was reset to None after the second parry, so the
			// attack gesture accepts any direction.
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			
			_waitTimeBeforePlayerFirstAttack = false;
			_waitPlayerFirstAttack = true;
		}
	}
	
	/// <summary>
	/// Attack queuing is turned on, and the enemy is kept from leaving idle to attack, so the next
	/// enemy event this state acts on is a block-idle or an idle loop.
	/// </summary>
	public void ProcessWaitPlayerFirstAttack(CombatEnums.Direction direction) {
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
		
		GameObject.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = true;
	}
	
	public void ProcessWaitEnemyBlockOrIdle() {
		// Pauses combat, locks gestures and attacks again, and opens a second 1-second ignore
		// window before the closing screen [4] can be dismissed.
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		
		_tapToContinueTimer = _combatEndTapIgnoreTime;
		
		_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat6[4]);
		
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;
	}
	
	public void ProcessWaitTapAfterEnemyBlockOrIdle() {
		if(Time.timeScale > 0.0f) {
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		
		if(_tapToContinueTimer <= 0.0f && Input.anyKey) {
			// Resumes combat and turns back on every input and button locked in InitTutorial, with
			// the direction filter cleared, before marking the tutorial over.
			_owner.ResumeCombat();
			
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
			_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			_owner.PlayerControllerWrapper.CanHandlePotion = true;
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);
			_owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
			
			_owner.InputControllerWrapper.CanPause = true;
			
			GameObject.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitTapAfterEnemyBlockOrIdle = false;
			
			TutorialManager.TutorialIsOver = true;
			
			FlurryManager.Instance.EndTutorialCombat5Steps();
		}
	}
	
	/// <summary>
	/// Step flags, in sequence order. Each Process method clears its own flag and sets the next
	/// one.
	/// </summary>
	private bool _waitTapAfterCombatIntroduction;
	private bool _waitEnemyFirstAttack;
	private bool _waitTimeBeforePlayerFirstParry;
	private bool _waitPlayerFirstParry;
	private bool _waitEnemySecondAttack;
	private bool _waitTimeBeforePlayerSecondParry;
	private bool _waitPlayerSecondParry;
	private bool _waitEnemyVulnerableParry;
	private bool _waitTimeBeforePlayerFirstAttack;
	private bool _waitPlayerFirstAttack;
	private bool _waitEnemyBlockOrIdle;
	private bool _waitTapAfterEnemyBlockOrIdle;
	private float _tapToContinueTimer;
	private float _beforePlayerAttackWaitTimer;
	private float _combatIntroductionTapIgnoreTime = 1.0f;
	private float _combatEndTapIgnoreTime = 1.0f;
	private float _beforePlayerAttackWaitTime = 1.0f;
	private float _enemyFixedDamageAmount = 1.0f;
	/// <summary>
	/// The one tutorial screen instance currently shown, or null between screens.
	/// </summary>
	private Object _currentTutorialScreen;
}
