/*
 * Runs a scripted combat tutorial as a chain of wait flags, with at most one set at a time: each
 * step clears its own flag and sets the next. Entering the state locks most player and enemy
 * actions, hooks enemy, player and GUI events, and shows the first tutorial screen. Timed steps
 * advance from Update, and the other steps advance from the event listeners. Incoming damage is
 * rewritten so a fixed number of enemy hits bring the player to a fraction of base HP before the
 * potion menu is unlocked. The final tap restores controls and marks the tutorial over, and exit
 * unhooks events and destroys any screen still shown.
 */
using UnityEngine;
using System;
public class TutorialStateCombat03 : TutorialManager.TutorialState
{
    /// <summary>
    /// Seconds during which input is ignored after the intro screen appears, so a key or touch
    /// already held cannot dismiss it at once.
    /// </summary>
    private float _combatIntroductionTapIgnoreTime = 1.0f;
    private float _combatEndTapIgnoreTime = 1.0f;
    /// <summary>
    /// Seconds between the potion menu closing and the final screen appearing, counted in real time
    /// like the tap timers.
    /// </summary>
    private float _potionFxTime = 2.5f;
    /// <summary>
    /// Number of enemy hits over which PlayerReceiveDamage spreads the scripted damage.
    /// </summary>
    private int _enemyNumberOfHits = 1;
    /// <summary>
    /// Fraction of base HP that the scripted hits leave the player at; it is also the threshold
    /// below which the enemy-hit step is skipped.
    /// </summary>
    private float _playerHpPercentage = 0.3f;
    /// <summary>
    /// Step flags, listed in the order the tutorial normally passes through them.
    /// </summary>
    private bool _waitTapAfterCombatIntroduction = false;
    private bool _waitEnemyApplyDamage = false;
    private bool _waitEnemyIdleAfterApplyDamage = false;
    private bool _waitPlayerOpenPotionMenu = false;
    private bool _waitPlayerUseHealthPotion = false;
    private bool _waitPotionMenuHide = false;
    private bool _waitPotionFx = false;
    private bool _waitTapAfterTutorialEnd = false;
    private float _tapToContinueTimer = 0.0f;
    private float _potionFxTimer = 0.0f;
    private int _enemyRemainingHits = 0;
    /// <summary>
    /// The tutorial screen now on display, kept so the next step or FinishTutorial can destroy it.
    /// </summary>
    private UnityEngine.Object _currentTutorialScreen = null;
    public TutorialStateCombat03() : base()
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
    /// Only the timed steps are polled here; the other steps advance from the event listeners
    /// below.
    /// </summary>
    public override void Update()
    {
        if (_waitTapAfterCombatIntroduction)
        {
            ProcessWaitTapAfterCombatIntroduction();
        }
        else if (_waitPotionFx)
        {
            ProcessWaitPotionFx();
        }
        else if (_waitTapAfterTutorialEnd)
        {
            ProcessWaitTapAfterTutorialEnd();
        }
    }
    // internal listeners
    public void EnemyStartAttackExecution()
    {
        if (_waitEnemyApplyDamage)
        {
            ProcessWaitEnemyApplyDamage();
        }
    }
    /// <summary>
    /// Fires while the enemy idles; it matters only after the scripted attack has started, and it
    /// moves the tutorial to the potion step.
    /// </summary>
    public void EnemyIdleLoop()
    {
        if (_waitEnemyIdleAfterApplyDamage)
        {
            ProcessWaitEnemyIdleAfterApplyDamage();
        }
    }
    public void GuiPotionMenuShow()
    {
        if (_waitPlayerOpenPotionMenu)
        {
            ProcessWaitPlayerOptionMenu();
        }
    }
    /// <summary>
    /// A hide event while the potion is still awaited means the menu was closed without drinking,
    /// so the flow returns to the open-menu hint; a hide after drinking starts the effect wait.
    /// </summary>
    public void GuiPotionMenuHide()
    {
        if (_waitPlayerUseHealthPotion)
        {
            ProcessMenuHideBeforePlayerUsePotion();
        }
        else if (_waitPotionMenuHide)
        {
            ProcessWaitPotionMenuHide();
        }
    }
    public void PlayerHealthPotion()
    {
        if (_waitPlayerUseHealthPotion)
        {
            ProcessWaitPlayerUseHealthPotion();
        }
    }
    /// <summary>
    /// Overrides each scripted hit so that the remaining hits together take HP from Stats.Hp down
    /// to _playerHpPercentage of BaseHp. For example, Hp 100, BaseHp 100 and one hit gives (100 -
    /// 30) / 1 = 70 damage, leaving 30. Both flags are checked because the attack-start listener
    /// has already switched to the idle wait by the time damage lands. Once the counter reaches
    /// zero, amounts pass through unchanged.
    /// </summary>
    public void PlayerReceiveDamage(ref float amount)
    {
        if (_waitEnemyApplyDamage || _waitEnemyIdleAfterApplyDamage)
        {
            if (_enemyRemainingHits > 0)
            {
                float playerTotalHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.Hp;
                float playerBaseHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.BaseHp;
                float playerDifferenceHp = playerTotalHp - (playerBaseHp * _playerHpPercentage);
                float damageAmount = playerDifferenceHp / _enemyRemainingHits;
                // If HP is already at or below the target, the difference is zero or negative, so
                // each hit deals at least 1.
                if (damageAmount < 1.0f)
                {
                    damageAmount = 1.0f;
                }
                amount = damageAmount;
                --_enemyRemainingHits;
            }
        }
    }
    // internal logic
    public void InitTutorial() 
    {
        // Locks the enemy in idle and disables player actions and pause, so nothing happens until
        // the intro is dismissed.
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
        _owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);
        _owner.PlayerControllerWrapper.PotionSystemWrapper.TutorialOn = true;
        _owner.InputControllerWrapper.CanPause = false;
        // These subscriptions are paired with the removals in FinishTutorial; if exit never runs,
        // the handlers stay attached.
        _owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
        _owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
        _owner.PlayerControllerWrapper.EventReduceHitPoints += PlayerReceiveDamage;
        _owner.GuiControllerWrapper.EventPotionMenuShow += GuiPotionMenuShow;
        _owner.GuiControllerWrapper.EventPotionMenuHide += GuiPotionMenuHide;
        _owner.PlayerControllerWrapper.EventHealthPotion += PlayerHealthPotion;
        // Arms the ignore timer and hit counter before the intro flag is set, so the first Update
        // sees valid values.
        _tapToContinueTimer = _combatIntroductionTapIgnoreTime;
        _enemyRemainingHits = _enemyNumberOfHits;
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat3[0]);
        TutorialManager.TutorialIsOver = false;
        _waitTapAfterCombatIntroduction = true;
    }
    public void FinishTutorial() 
    {
        // All flags are cleared so Update does nothing if it runs after exit.
        _waitTapAfterCombatIntroduction = false;
        _waitEnemyApplyDamage = false;
        _waitEnemyIdleAfterApplyDamage = false;
        _waitPlayerOpenPotionMenu = false;
        _waitPlayerUseHealthPotion = false;
        _waitPotionMenuHide = false;
        _waitPotionFx = false;
        _waitTapAfterTutorialEnd = false;
        _owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
        _owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
        _owner.PlayerControllerWrapper.EventReduceHitPoints -= PlayerReceiveDamage;
        _owner.GuiControllerWrapper.EventPotionMenuShow -= GuiPotionMenuShow;
        _owner.GuiControllerWrapper.EventPotionMenuHide -= GuiPotionMenuHide;
        _owner.PlayerControllerWrapper.EventHealthPotion -= PlayerHealthPotion;
        // The screen may already have been destroyed and nulled by a step, hence the check.
        if (_currentTutorialScreen != null)
        {
            GameObject.Destroy(_currentTutorialScreen);
            _currentTutorialScreen = null;
        }
    }
    public void ProcessWaitTapAfterCombatIntroduction() 
    {
        if (Time.timeScale > 0)
        {
            // Dividing by timeScale turns the scaled delta back into real time, so slow motion
            // does not stretch the delay: timeScale 0.5 and deltaTime 0.01 subtract 0.02. At
            // timeScale 0 the timer freezes instead of dividing by zero.
            _tapToContinueTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_tapToContinueTimer <= 0)
        {
            if (Input.anyKey)
            {
                GameObject.Destroy(_currentTutorialScreen);
                _currentTutorialScreen = null;
                float playerTotalHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.Hp;
                float playerBaseHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.BaseHp;
                // If HP is already below the target, the enemy-hit step is skipped and the potion
                // step begins at once, with the enemy kept in idle.
                if (playerTotalHp < playerBaseHp * _playerHpPercentage)
                {
                    _owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
                    _owner.PlayerControllerWrapper.CanHandlePotion = true;
                    _owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
                    _owner.PlayerControllerWrapper.SetPotionButtonState(true, true, PlayerPotionSystem.PotionTypes.Health);
                    _owner.PlayerControllerWrapper.SetPotionButtonState(true, false, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
                    _owner.PlayerControllerWrapper.SetPotionButtonState(true, false, PlayerPotionSystem.PotionTypes.StaminaBuff);
                    _owner.PlayerControllerWrapper.CanHandleHealthPotion = true;
                    _owner.PlayerControllerWrapper.CanHandleAttackPowerPotion = false;
                    _owner.PlayerControllerWrapper.CanHandleStaminaPotion = false;
                    _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat3[1]);
                    _waitPlayerOpenPotionMenu = true;
                    FlurryManager.Instance.StartTutorialCombat3Step2();
                }
                else
                {
                    // Lets the enemy leave idle for a single attack; EnemyStartAttackExecution
                    // locks it again.
                    _owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
                    _waitEnemyApplyDamage = true;
                    FlurryManager.Instance.StartTutorialCombat3Step1();
                }
                _waitTapAfterCombatIntroduction = false;
            }
        }
    }
    public void ProcessWaitEnemyApplyDamage()
    {
        // Re-locks the enemy as its attack begins, so it returns to idle after this one attack.
        _owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
        _waitEnemyApplyDamage = false;
        _waitEnemyIdleAfterApplyDamage = true;
    }
    public void ProcessWaitEnemyIdleAfterApplyDamage()
    {
        // Same potion setup as the low-HP branch of ProcessWaitTapAfterCombatIntroduction: only
        // the health potion is usable.
        _owner.PlayerControllerWrapper.CanHandlePotion = true;
        _owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
        _owner.PlayerControllerWrapper.SetPotionButtonState(true, true, PlayerPotionSystem.PotionTypes.Health);
        _owner.PlayerControllerWrapper.SetPotionButtonState(true, false, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
        _owner.PlayerControllerWrapper.SetPotionButtonState(true, false, PlayerPotionSystem.PotionTypes.StaminaBuff);
        _owner.PlayerControllerWrapper.CanHandleHealthPotion = true;
        _owner.PlayerControllerWrapper.CanHandleAttackPowerPotion = false;
        _owner.PlayerControllerWrapper.CanHandleStaminaPotion = false;
        // No destroy is needed first, because the intro screen was destroyed when it was
        // dismissed.
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat3[1]);
        _waitEnemyIdleAfterApplyDamage = false;
        _waitPlayerOpenPotionMenu = true;
        FlurryManager.Instance.EndTutorialCombat3Step1();
        FlurryManager.Instance.StartTutorialCombat3Step2();
    }
    public void ProcessWaitPlayerOptionMenu()
    {
        // The menu is open, so the open-menu hint (screen 1) is replaced by the use-potion hint
        // (screen 2).
        GameObject.Destroy(_currentTutorialScreen);
        _currentTutorialScreen = null;
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat3[2]);
        _waitPlayerOpenPotionMenu = false;
        _waitPlayerUseHealthPotion = true;
    }
    public void ProcessMenuHideBeforePlayerUsePotion()
    {
        // Reverts to screen 1 and the open-menu wait, so the player can reopen the menu and try
        // again.
        GameObject.Destroy(_currentTutorialScreen);
        _currentTutorialScreen = null;
        _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat3[1]);
        _waitPlayerUseHealthPotion = false;
        _waitPlayerOpenPotionMenu = true;
    }
    public void ProcessWaitPlayerUseHealthPotion()
    {
        // After one use, the health potion button goes from (true, true) to (true, false), as the
        // other potions were set.
        _owner.PlayerControllerWrapper.SetPotionButtonState(true, false, PlayerPotionSystem.PotionTypes.Health);
        GameObject.Destroy(_currentTutorialScreen);
        _currentTutorialScreen = null;
        _waitPlayerUseHealthPotion = false;
        _waitPotionMenuHide = true;
        FlurryManager.Instance.EndTutorialCombat3Step2();
    }
    public void ProcessWaitPotionMenuHide()
    {
        // Potion input stays locked through the effect wait and the final screen, until the
        // closing tap.
        _owner.PlayerControllerWrapper.CanHandlePotion = false;
        _owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, false);
        _potionFxTimer = _potionFxTime;
        _waitPotionMenuHide = false;
        _waitPotionFx = true;
    }
    public void ProcessWaitPotionFx()
    {
        if (Time.timeScale > 0)
        {
            _potionFxTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_potionFxTimer <= 0)
        {
            // No destroy is needed first, because ProcessWaitPlayerUseHealthPotion already removed
            // the previous screen.
            _currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Combat3[3]);
            // Re-arms the shared tap timer with the end delay before the final-tap wait begins.
            _tapToContinueTimer = _combatEndTapIgnoreTime;
            _waitPotionFx = false;
            _waitTapAfterTutorialEnd = true;
            FlurryManager.Instance.StartTutorialCombat3Step3();
        }
    }
    public void ProcessWaitTapAfterTutorialEnd() 
    {
        if (Time.timeScale > 0)
        {
            // Same real-time countdown as ProcessWaitTapAfterCombatIntroduction.
            _tapToContinueTimer -= Time.deltaTime / Time.timeScale;
        }
        if (_tapToContinueTimer <= 0)
        {
            if (Input.anyKey)
            {
                // Restores enemy attacks, player actions, buttons, every potion and pausing. The
                // special attack flag and button locked in InitTutorial are not touched here.
                _owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
                _owner.PlayerControllerWrapper.CanHandleBlock = true;
                _owner.PlayerControllerWrapper.CanHandleDodge = true;
                _owner.PlayerControllerWrapper.CanHandleGesture = true;
                _owner.PlayerControllerWrapper.CanQueueAttack = true;
                _owner.PlayerControllerWrapper.CanHandlePotion = true;
                _owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
                _owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
                _owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
                _owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
                _owner.PlayerControllerWrapper.SetPotionButtonState(true, true, PlayerPotionSystem.PotionTypes.Health);
                _owner.PlayerControllerWrapper.SetPotionButtonState(true, true, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
                _owner.PlayerControllerWrapper.SetPotionButtonState(true, true, PlayerPotionSystem.PotionTypes.StaminaBuff);
                _owner.PlayerControllerWrapper.CanHandleHealthPotion = true;
                _owner.PlayerControllerWrapper.CanHandleAttackPowerPotion = true;
                _owner.PlayerControllerWrapper.CanHandleStaminaPotion = true;
                _owner.InputControllerWrapper.CanPause = true;
                // Static flag set false in InitTutorial; it becomes true only here.
                TutorialManager.TutorialIsOver = true;
                GameObject.Destroy(_currentTutorialScreen);
                _currentTutorialScreen = null;
                _waitTapAfterTutorialEnd = false;
                FlurryManager.Instance.EndTutorialCombat3Step3();
                FlurryManager.Instance.EndTutorialCombat3Steps();
            }
        }
    }
}
