/*
 * Runs a guided combat lesson as a chain of phases, each marked by one bool flag: Update advances
 * the timed phases (tap waits, meter filling, pre-strike delays), and listeners subscribed in
 * InitTutorial advance the phases that wait for player or enemy events. The path is intro screen,
 * tap, automatic special-attack charge, player special attack, enemy stun loop (combat paused),
 * then three guided strikes, each resuming combat and pausing again when its attack blend starts,
 * until the enemy reaches block idle or idle and a final tap hands control back. Screens
 * Combat4[0] to Combat4[5] are shown in that order through the single _currentTutorialScreen
 * field. OnExitState must reach FinishTutorial so the seven event subscriptions are removed.
 */
using System;
using UnityEngine;
/// <summary>
/// Tutorial step for the charged special attack, followed by three strikes in fixed directions
/// (Left, Right, Left). Combat is paused between strikes while guidance is shown. As in the
/// previous step, one _wait flag is active at a time.
/// </summary>
public class TutorialStateCombat04 : TutorialManager.TutorialState
{
    /// <summary>
    /// Points added to SpecialAttackPoints per real second during the charge phase; the per-frame
    /// step is scaled back from game time by dividing by timeScale.
    /// </summary>
    private float _specialAttackChargeSpeed = 40.0f;
    /// <summary>
    /// Target meter value; reaching or passing it ends the charge phase and the meter is set to
    /// exactly this value.
    /// </summary>
    private float _specialAttackChargedValue = 100.0f;
    /// <summary>
    /// Real seconds that must pass after the intro screen appears before a held key or touch is
    /// accepted as the tap.
    /// </summary>
    private float _combatIntroductionTapIgnoreTime = 1.0f;
    /// <summary>
    /// Same guard for the closing screen; ProcessEnemyBlockOrIdle loads it into
    /// _tapToContinueTimer.
    /// </summary>
    private float _combatEndTapIgnoreTime = 1.0f;
    /// <summary>
    /// One delay reused before each of the three strikes; ProcessEnemyVulnerableSpecial and both
    /// Overshoot methods reload the shared timer with it.
    /// </summary>
    private float _beforePlayerAttackWaitTime = 1.0f;
    /// <summary>
    /// Every hit on the enemy during the guided phases is replaced by this amount.
    /// </summary>
    private float _enemyFixedDamageAmount = 1.0f;
    /// <summary>
    /// Declared in the order the phases run; the tap, charge and pre-strike delay flags are checked
    /// by Update, the rest only by event listeners.
    /// </summary>
    private bool _waitTapAfterCombatIntroduction = false;
    private bool _waitSpecialAttackCharge = false;
    private bool _waitPlayerSpecialAttack = false;
    private bool _waitEnemyVulnerableSpecial = false;
    private bool _waitTimeBeforePlayerFirstAttack = false;
    private bool _waitPlayerFirstAttack = false;
    private bool _waitPlayerFirstAttackBlend = false;
    private bool _waitTimeBeforePlayerSecondAttack = false;
    private bool _waitPlayerSecondAttack = false;
    private bool _waitPlayerSecondAttackBlend = false;
    private bool _waitTimeBeforePlayerThirdAttack = false;
    private bool _waitPlayerThirdAttack = false;
    private bool _waitEnemyBlockOrIdle = false;
    private bool _waitTapAfterEnemyBlockOrIdle = false;
    /// <summary>
    /// Shared by the intro and closing tap waits, which never overlap, so one timer is enough.
    /// </summary>
    private float _tapToContinueTimer = 0.0f;
    /// <summary>
    /// Shared by all three pre-strike delays; each phase that starts a delay reloads it before
    /// setting the delay flag.
    /// </summary>
    private float _beforePlayerAttackWaitTimer = 0.0f;
    /// <summary>
    /// Each Process method that shows a new screen runs after the previous screen was destroyed and
    /// nulled, so this field always refers to the only live tutorial screen or to null.
    /// </summary>
    private UnityEngine.Object _currentTutorialScreen = null;
    public TutorialStateCombat04() : base()
    {
    }
    public override void OnEnterState()
    {
        InitTutorial();
    }
    public override void OnExitState()
    {
        FinishTutorial();
    }
    /// <summary>
    /// The else-if chain runs at most one timed phase per frame; phases that wait for events do
    /// nothing here.
    /// </summary>
    public override void Update()
    {
        if (_waitTapAfterCombatIntroduction)
        {
            ProcessWaitTapAfterCombatIntroduction();
        }
        else if (_waitSpecialAttackCharge)
        {
            ProcessWaitSpecialAttackCharge();
        }
        else if (_waitTimeBeforePlayerFirstAttack)
        {
            ProcessWaitTimeBeforePlayerFirstAttack();
        }
        else if (_waitTimeBeforePlayerSecondAttack)
        {
            ProcessWaitTimeBeforePlayerSecondAttack();
        }
        else if (_waitTimeBeforePlayerThirdAttack)
        {
            ProcessWaitTimeBeforePlayerThirdAttack();
        }
        else if (_waitTapAfterEnemyBlockOrIdle)
        {
            ProcessWaitTapAfterEnemyBlockOrIdle();
        }
    }
    // internal listeners
    public void PlayerSpecialAttack(int specialLevel)
    {
        if (_waitPlayerSpecialAttack)
        {
            ProcessWaitPlayerSpecialAttack(specialLevel);
        }
    }
    public void EnemyVulnerableSpecialStunLoop()
    {
        if (_waitEnemyVulnerableSpecial)
        {
            ProcessEnemyVulnerableSpecial();
        }
    }
    /// <summary>
    /// CanHandleGesture is true only after a pre-strike delay, so this event drives the first,
    /// second and third strike flags one after another, each handler clearing its own flag and
    /// setting the next.
    /// </summary>
    public void PlayerHandleGesture(CombatEnums.Direction direction)
    {
        if (_waitPlayerFirstAttack)
        {
            ProcessWaitPlayerFirstAttack(direction);
        }
        else if (_waitPlayerSecondAttack)
        {
            ProcessWaitPlayerSecondAttack(direction);
        }
        else if (_waitPlayerThirdAttack)
        {
            ProcessWaitPlayerThirdAttack(direction);
        }
    }
    /// <summary>
    /// Only the first two strikes wait for a blend; after the third, the phase waits for the
    /// enemy's block idle or idle instead.
    /// </summary>
    public void PlayerStartAttackBlend()
    {
        if (_waitPlayerFirstAttackBlend)
        {
            ProcessWaitPlayerFirstAttackOvershoot();
        }
        else if (_waitPlayerSecondAttackBlend)
        {
            ProcessWaitPlayerSecondAttackOvershoot();
        }
    }
    public void EnemyEnterBlockIdle()
    {
        if (_waitEnemyBlockOrIdle)
        {
            ProcessEnemyBlockOrIdle();
        }
    }
    /// <summary>
    /// Either block idle or plain idle ends the strike phase, whichever comes first.
    /// </summary>
    public void EnemyIdleLoop()
    {
        if (_waitEnemyBlockOrIdle)
        {
            ProcessEnemyBlockOrIdle();
        }
    }
    /// <summary>
    /// Covers every phase from the special attack to the end of the strikes, so the enemy always
    /// takes the same fixed damage per hit. Example: three strikes remove 3 HP whatever the
    /// player's power.
    /// </summary>
    public void EnemyReceiveDamage(ref float amount)
    {
        // The timed pre-strike delays are missing from this list, so a hit reported during them
        // keeps its original amount.
        if (_waitPlayerSpecialAttack || _waitEnemyVulnerableSpecial || _waitPlayerFirstAttack || _waitPlayerFirstAttackBlend
                || _waitPlayerSecondAttack || _waitPlayerSecondAttackBlend || _waitPlayerThirdAttack || _waitEnemyBlockOrIdle)
        {
            amount = _enemyFixedDamageAmount;
        }
    }
    // internal logic
    public void InitTutorial()
    {
        // Locks both fighters: the enemy stays in idle for the whole step, and every player action
        // is off until a phase turns it back on.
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
        _owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
        // The potion menu button is shown but disabled, and CanHandlePotion above is false, so
        // potions cannot be used during this step.
        _owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, false);	
        _owner.InputControllerWrapper.CanPause = false;
        // Seven listeners are added here, and the same seven are removed in FinishTutorial; adding
        // one here without removing it there leaves it firing after exit.
        _owner.PlayerControllerWrapper.EventSpecialAttack += PlayerSpecialAttack;
        _owner.EnemyControllerWrapper.EventVulnerableSpecialStunLoop += EnemyVulnerableSpecialStunLoop;
        _owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
        _owner.PlayerControllerWrapper.EventStartAttackBlend += PlayerStartAttackBlend;
        _owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
        _owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
        _owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;
        _tapToContinueTimer = _combatIntroductionTapIgnoreTime;
        // The intro screen stays until the tap phase destroys it.
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat4[0]);
        _waitTapAfterCombatIntroduction = true;
        TutorialManager.TutorialIsOver = false;
        // Tracking step 1 covers the intro screen and ends in
        // ProcessWaitTapAfterCombatIntroduction.
        FlurryManager.Instance.StartTutorialCombat4Step1();
    }
    /// <summary>
    /// Only resets this object's own state and subscriptions; it neither calls ResumeCombat nor
    /// unlocks controls, which happens only in ProcessWaitTapAfterEnemyBlockOrIdle.
    /// </summary>
    public void FinishTutorial()
    {
        _waitTapAfterCombatIntroduction = false;
        _waitSpecialAttackCharge = false;
        _waitPlayerSpecialAttack = false;
        _waitEnemyVulnerableSpecial = false;
        _waitTimeBeforePlayerFirstAttack = false;
        _waitPlayerFirstAttack = false;
        _waitPlayerFirstAttackBlend = false;
        _waitTimeBeforePlayerSecondAttack = false;
        _waitPlayerSecondAttack = false;
        _waitPlayerSecondAttackBlend = false;
        _waitTimeBeforePlayerThirdAttack = false;
        _waitPlayerThirdAttack = false;
        _waitEnemyBlockOrIdle = false;
        _waitTapAfterEnemyBlockOrIdle = false;
        _owner.PlayerControllerWrapper.EventSpecialAttack -= PlayerSpecialAttack;
        _owner.EnemyControllerWrapper.EventVulnerableSpecialStunLoop -= EnemyVulnerableSpecialStunLoop;
        _owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
        _owner.PlayerControllerWrapper.EventStartAttackBlend -= PlayerStartAttackBlend;
        _owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;
        _owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
        _owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;
        // Zeroing both timers leaves no leftover countdown if the state is entered again;
        // InitTutorial sets the tap timer anew anyway.
        _tapToContinueTimer = 0.0f;
        _beforePlayerAttackWaitTimer = 0.0f;
        if (_currentTutorialScreen != null)
        {
            GameObject.Destroy(_currentTutorialScreen);
            _currentTutorialScreen = null;
        }
    }
    /// <summary>
    /// The timer only counts down while timeScale is above 0, so a zero timeScale keeps the intro
    /// screen up indefinitely.
    /// </summary>
    public void ProcessWaitTapAfterCombatIntroduction()
    {
        if (Time.timeScale > 0)
        {
            _tapToContinueTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_tapToContinueTimer <= 0)
        {
            if (UnityEngine.Input.anyKey)
            {
                // The special button becomes visible and enabled here, but CanHandleSpecialAttack
                // stays false until the meter is full, so pressing it early does nothing through
                // this path.
                _owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);
                _waitTapAfterCombatIntroduction = false;
                _waitSpecialAttackCharge = true;
                GameObject.Destroy(_currentTutorialScreen);
                _currentTutorialScreen = null;
                FlurryManager.Instance.EndTutorialCombat4Step1();
            }
        }
    }
    /// <summary>
    /// Nothing advances while timeScale is 0; the phase ends only once the meter reaches
    /// _specialAttackChargedValue.
    /// </summary>
    public void ProcessWaitSpecialAttackCharge()
    {
        if (Time.timeScale > 0)
        {
            // Fills 100 points at 40 per real second, which takes about 2.5 s. While timeScale is
            // 0 nothing is added.
            _owner.PlayerControllerWrapper.SpecialAttackPoints += _specialAttackChargeSpeed * Time.deltaTime / Time.timeScale;
            if (_owner.PlayerControllerWrapper.SpecialAttackPoints >= _specialAttackChargedValue)
            {
                // Clamps any overshoot from the last frame to exactly the charged value.
                _owner.PlayerControllerWrapper.SpecialAttackPoints = _specialAttackChargedValue;
                // Enabled only after the clamp, so the special attack is always performed from a
                // full meter.
                _owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
                _waitSpecialAttackCharge = false;
                _waitPlayerSpecialAttack = true;
                _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat4[1]);
                FlurryManager.Instance.StartTutorialCombat4Step2();
            }
        }
    }
    /// <summary>
    /// Entered once per step: the flag is cleared here, so further special attack events are
    /// ignored.
    /// </summary>
    public void ProcessWaitPlayerSpecialAttack(float specialLevel)
    {
        // Disabling both the handler and the button blocks a second special attack while the enemy
        // is stunned.
        _owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
        // Keeps the enemy in its stun until the stun loop event arrives;
        // ProcessEnemyVulnerableSpecial releases it again after pausing combat.
        _owner.EnemyControllerWrapper.CanExitSpecialAttackStunIdle = false;
        _owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, false);
        _waitPlayerSpecialAttack = false;
        _waitEnemyVulnerableSpecial = true;
        GameObject.Destroy(_currentTutorialScreen);
        _currentTutorialScreen = null;
        FlurryManager.Instance.EndTutorialCombat4Step2();
    }
    /// <summary>
    /// Runs on the enemy's stun loop; combat pauses here and stays paused through the first delay
    /// until the first strike gesture calls ResumeCombat.
    /// </summary>
    public void ProcessEnemyVulnerableSpecial()
    {
        _owner.PauseCombat();
        // Setting this back to true undoes the hold set in ProcessWaitPlayerSpecialAttack, so the
        // stun can end once combat resumes.
        _owner.EnemyControllerWrapper.CanExitSpecialAttackStunIdle = true;
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat4[2]);
        _beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
        _waitEnemyVulnerableSpecial = false;
        _waitTimeBeforePlayerFirstAttack = true;
        FlurryManager.Instance.StartTutorialCombat4Step3();
    }
    /// <summary>
    /// The delay keeps a swipe that is still in progress from counting as the next guided strike.
    /// </summary>
    public void ProcessWaitTimeBeforePlayerFirstAttack()
    {
        if (Time.timeScale > 0)
        {
            _beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_beforePlayerAttackWaitTimer <= 0)
        {
            _owner.PlayerControllerWrapper.CanHandleGesture = true;
            // Only gestures in this direction are accepted, according to the filter name; the
            // listener advances on any reported gesture.
            _owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Left;
            _waitTimeBeforePlayerFirstAttack = false;
            _waitPlayerFirstAttack = true;
        }
    }
    /// <summary>
    /// Turning gestures off right after resuming makes sure only one gesture counts as this strike;
    /// the next strike is enabled only after its own delay.
    /// </summary>
    public void ProcessWaitPlayerFirstAttack(CombatEnums.Direction direction)
    {
        _owner.ResumeCombat();
        _owner.PlayerControllerWrapper.CanHandleGesture = false;
        GameObject.Destroy(_currentTutorialScreen);
        _currentTutorialScreen = null;
        _waitPlayerFirstAttack = false;
        _waitPlayerFirstAttackBlend = true;
    }
    /// <summary>
    /// Fires when the attack blend starts, so combat is frozen mid-combo while the next direction
    /// is shown.
    /// </summary>
    public void ProcessWaitPlayerFirstAttackOvershoot()
    {
        _owner.PauseCombat();
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat4[3]);
        _beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
        _waitPlayerFirstAttackBlend = false;
        _waitTimeBeforePlayerSecondAttack = true;
    }
    /// <summary>
    /// Same pattern as the first delay, but the filter asks for a Right strike and the third screen
    /// stays shown until the gesture.
    /// </summary>
    public void ProcessWaitTimeBeforePlayerSecondAttack()
    {
        if (Time.timeScale > 0)
        {
            _beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_beforePlayerAttackWaitTimer <= 0)
        {
            _owner.PlayerControllerWrapper.CanHandleGesture = true;
            _owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Right;
            _waitTimeBeforePlayerSecondAttack = false;
            _waitPlayerSecondAttack = true;
        }
    }
    public void ProcessWaitPlayerSecondAttack(CombatEnums.Direction direction)
    {
        _owner.ResumeCombat();
        _owner.PlayerControllerWrapper.CanHandleGesture = false;
        GameObject.Destroy(_currentTutorialScreen);
        _currentTutorialScreen = null;
        _waitPlayerSecondAttack = false;
        _waitPlayerSecondAttackBlend = true;
    }
    /// <summary>
    /// Pauses again at the start of the second blend and shows the third-strike screen, Combat4[4].
    /// </summary>
    public void ProcessWaitPlayerSecondAttackOvershoot()
    {
        _owner.PauseCombat();
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat4[4]);
        _beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
        _waitPlayerSecondAttackBlend = false;
        _waitTimeBeforePlayerThirdAttack = true;
    }
    /// <summary>
    /// Last delay; the filter returns to Left, giving the Left, Right, Left order.
    /// </summary>
    public void ProcessWaitTimeBeforePlayerThirdAttack()
    {
        if (Time.timeScale > 0)
        {
            _beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_beforePlayerAttackWaitTimer <= 0)
        {
            _owner.PlayerControllerWrapper.CanHandleGesture = true;
            _owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Left;
            _waitTimeBeforePlayerThirdAttack = false;
            _waitPlayerThirdAttack = true;
        }
    }
    /// <summary>
    /// Unlike the first two strikes, gestures are not turned off here; ProcessEnemyBlockOrIdle
    /// disables them when the enemy reaches block idle or idle.
    /// </summary>
    public void ProcessWaitPlayerThirdAttack(CombatEnums.Direction direction)
    {
        _owner.ResumeCombat();
        // Queueing is enabled for the third strike, and the direction filter is cleared, so the
        // combo can finish freely before the enemy blocks or idles.
        _owner.PlayerControllerWrapper.CanQueueAttack = true;
        _owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
        GameObject.Destroy(_currentTutorialScreen);
        _currentTutorialScreen = null;
        _waitPlayerThirdAttack = false;
        _waitEnemyBlockOrIdle = true;
        // Tracking step 3 ends with the third strike, before the enemy settles.
        FlurryManager.Instance.EndTutorialCombat4Step3();
    }
    /// <summary>
    /// Reached from either enemy event; clearing _waitEnemyBlockOrIdle first means the other event,
    /// if it fires later, is ignored.
    /// </summary>
    public void ProcessEnemyBlockOrIdle()
    {
        _owner.PauseCombat();
        _owner.PlayerControllerWrapper.CanHandleGesture = false;
        _owner.PlayerControllerWrapper.CanQueueAttack = false;
        // Reloads the shared tap timer for the closing screen.
        _tapToContinueTimer = _combatEndTapIgnoreTime;
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat4[5]);
        _waitEnemyBlockOrIdle = false;
        _waitTapAfterEnemyBlockOrIdle = true;
    }
    public void ProcessWaitTapAfterEnemyBlockOrIdle()
    {
        // Same real-time countdown as the intro tap wait, frozen while timeScale is 0.
        if (Time.timeScale > 0)
        {
            _tapToContinueTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_tapToContinueTimer <= 0)
        {
            if (UnityEngine.Input.anyKey)
            {
                // Unpauses combat and unlocks all controls, including the special attack, which
                // the previous step left locked.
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
                // Set back to true only here; InitTutorial set it to false, and FinishTutorial
                // does not change it.
                TutorialManager.TutorialIsOver = true;
                GameObject.Destroy(_currentTutorialScreen);
                _currentTutorialScreen = null;
                _waitTapAfterEnemyBlockOrIdle = false;
                FlurryManager.Instance.EndTutorialCombat4Steps();
            }
        }
    }
}
