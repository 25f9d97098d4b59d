/*
 * Drives one enemy in a duel. Init wires the enemy's data, spawned model, weapon trails, effects
 * and sound banks; Start then places the enemy and builds a finite state machine. That machine's
 * current state handles the player attacks, blocks and special attacks that this class forwards to
 * it. Update ticks the machine each frame unless _canUpdate is cleared, and reapplies damage
 * textures when the violence setting flips. Damage flows through ReduceHitPoints, which lets
 * subscribers adjust the amount and then either queues the dead state or checks whether enough
 * health is lost to enter a new stage. Init must run before Start, since Start reads _enemyData
 * and the state machine reports to the player controller.
 */
using System;
using UnityEngine;

public class EnemyController : MonoBehaviour, IEnemyController
{

    public IPlayerController _playerController;
    public EnemyData     _enemyData;
    private CombatTime _combatTime;
    private ICombatCamera _combatCamera;
    
    private IGeneralEffectsController _effectsController;

    public        Transform _enemyRightParrySpawner;
    public        Transform _enemyLeftParrySpawner;
    public          ModelSpawner _modelSpawner;
    public          AnimationUtil _animationUtil;
    /// <summary>
    /// Starts at the data's HitPoints and is clamped to 0 as soon as a hit leaves it below 1, so
    /// values between 0 and 1 are never kept.
    /// </summary>
    private         float _currentHitPoints;
    /// <summary>
    /// Index into _enemyData.EnemyStageVariation; recomputed from the health lost in
    /// VerifyStageChange and reset to 0 by Init and Restart.
    /// </summary>
    private         int _currentStage;
    
    private EnemyWeaponTrail _rightWeaponTrail;
    private EnemyWeaponTrail _leftWeaponTrail;

    public EnemySoundController _soundController;
    
    /// <summary>
    /// Set together with _weaponTypeOnPlayer by SetVorpalWeapon; it gates both LoseHead and the
    /// head blood in BloodSpill.
    /// </summary>
    private bool _shouldLoseHead;
    private ItemWeapon.WeaponTypes _weaponTypeOnPlayer;
    
    /// <summary>
    /// Set by PlayerDied only when the machine is not yet in the victory state, and cleared by
    /// Restart.
    /// </summary>
    private bool _isVictorious;
    /// <summary>
    /// Last violence setting seen by UpdateViolenceCfg. It starts false, so a game that begins with
    /// violence enabled reevaluates damage textures on the first Update.
    /// </summary>
    private bool _oldViolenceCfg;
    /// <summary>
    /// Set by Pause and cleared by Resume and Restart; together with _canAnimate it decides whether
    /// animation may play.
    /// </summary>
    private bool _paused;
    
    /// <summary>
    /// Gore anchors from the spawned model: LoseHead reparents the head to one of the first two,
    /// and neck and head blood both spawn at the third.
    /// </summary>
    private GameObject _goreHeadLostNode;
    private GameObject _goreHeadBreakNode;
    private GameObject _neckBloodSpawner;
    
    /// <summary>
    /// Hand-held model instances and the hand nodes ChangeNode attaches them back to; the
    /// transforms stay null when the model has no such instance.
    /// </summary>
    private Transform _leftHandObject;
    private Transform _rightHandObject;
    private GameObject _leftHandNode;
    private GameObject _rightHandNode;

    #region states
    // the FSM.
    private Fsm<EnemyController> _fsm;
    // the state objects.

    public EnemyStateIdle _stateIdle;
    public EnemyStateAttack _stateAttack;
    public EnemyStateBlock _stateBlock;
    public EnemyStateVulnerable _stateVulnerable;
    public EnemyStateStageTransition _stateStageTransition;
    public EnemyStateVictory _stateVictory;
    public EnemyStateDead _stateDead;
    public EnemyStateSpecialAttack _stateSpecialAttack;
    #endregion
    
    //Done to add additional damage to the enemy after a duel. Because so the next combat has a little more introduced damage
    public float _additionalDamage;
    
    //Used to pause an state's update
    public bool _canUpdate = true;
    /// <summary>
    /// Writing this field directly skips the animation pause and resume that the CanAnimate setter
    /// performs.
    /// </summary>
    public bool _canAnimate = true;

    /// <summary>
    /// Exposed through the properties below; Restart sets both flags back to true.
    /// </summary>
    private bool _canExitIdleToAttack = true;
    public bool CanExitIdleToAttack
    {
        get
        {
            return _canExitIdleToAttack;
        }
        set
        {
            _canExitIdleToAttack = value;
        }
    }
    
    private bool _canExitSpecialAttackStunIdle = true;
    public bool CanExitSpecialAttackStunIdle
    {
        get
        {
            return _canExitSpecialAttackStunIdle;
        }
        set
        {
            _canExitSpecialAttackStunIdle = value;
        }
    }

    #region events
    /// <summary>
    /// Carries current and maximum health plus the attack type of the hit; Restart also raises it
    /// to report full health.
    /// </summary>
    public event HitPointsChangedHandler EventHitPointsChanged;
    public delegate void HitPointsChangedHandler(float currentHitPoints, float maxHitPoints, CombatEnums.AttackType attackType);

    public event StageChangeHandler EventStageChanged;
    public delegate void StageChangeHandler(int currentStage, EnemyData.EnemyStageVariationData currentStageData);

    public event EnemyDiedHandler EventEnemyDied;
    public delegate void EnemyDiedHandler();

    /// <summary>
    /// These are plain public delegate fields rather than events, so other classes can assign or
    /// invoke them directly as well as subscribe.
    /// </summary>
    public System.Action EventSelectNextCombo;
    public System.Action EventStartAttackPreparation;
    public System.Action EventStartAttackExecution;
    public System.Action EventStartAttackOvershoot;
    public System.Action EventStartAttackBlend;
    public System.Action<float> EventVulnerableBlock;
    public System.Action EventEnterBlockIdle;
    public System.Action EventIdleLoop;
    public System.Action EventVulnerableSpecialStunLoop;
    public System.Action<float> EventVulnerableParry;
    /// <summary>
    /// Takes the damage by ref, so a handler can change it before ReduceHitPoints applies it; with
    /// several subscribers each one sees the amount left by the previous one.
    /// </summary>
    public ReduceHitPointsHandler EventReduceHitPoints;
    public delegate void ReduceHitPointsHandler(ref float amount);

    /// <summary>
    /// Each Raise method invokes its delegate only when a handler is attached, so raising with no
    /// subscribers does nothing.
    /// </summary>
    public void RaiseEventSelectNextCombo()
    {
        if (EventSelectNextCombo != null)
        {
            EventSelectNextCombo();
        }
    }  
    
    public void RaiseEventStartAttackPreparation()
    {
        if (EventStartAttackPreparation != null)
        {
            EventStartAttackPreparation();
        }
    }

    public void RaiseEventStartAttackExecution()
    {
        if (EventStartAttackExecution != null)
        {
            EventStartAttackExecution();
        }
    }

    public void RaiseEventStartAttackOvershoot()
    {
        if (EventStartAttackOvershoot != null)
        {
            EventStartAttackOvershoot();
        }
    }

    public void RaiseEventStartAttackBlend()
    {
        if (EventStartAttackBlend != null)
        {
            EventStartAttackBlend();
        }
    }

    public void RaiseEventVulnerableBlock(float normalizedTime)
    {
        if (EventVulnerableBlock != null)
        {
            EventVulnerableBlock(normalizedTime);
        }
    }
    
    public void RaiseEventEnterBlockIdle()
    {
        if (EventEnterBlockIdle != null)
        {
            EventEnterBlockIdle();
        }
    }
    
    public void RaiseEventIdleLoop()
    {
        if (EventIdleLoop != null)
        {
            EventIdleLoop();
        }
    }

    public void RaiseEventVulnerableParry(float normalizedTime)
    {
        if (EventVulnerableParry != null)
        {
            EventVulnerableParry(normalizedTime);
        }
    }

    public void RaiseEventReduceHitPoints(ref float amount)
    {
        if (EventReduceHitPoints != null)
        {
            EventReduceHitPoints(ref amount);
        }
    }

    public void RaiseEventVulnerableSpecialStunLoop()
    {
        if (EventVulnerableSpecialStunLoop != null)
        {
            EventVulnerableSpecialStunLoop();
        }
    }
    #endregion
    
    #region public properties methods
    public IGeneralEffectsController EffectsController
    {
        get { return _effectsController; }
    }

    public Transform EnemyRightParrySpawner
    {
        get { return _enemyRightParrySpawner; }
    }

    public Transform EnemyLeftParrySpawner
    {
        get { return _enemyLeftParrySpawner; }
    }
    
    public bool ShouldLoseHead 
    { 
        // The getter is private, so other classes can set this flag but not read it.
        private get { return _shouldLoseHead; }
        set { _shouldLoseHead = value; }
    }
    
    public ItemWeapon.WeaponTypes WeaponOnPlayer 
    { 
        private get { return _weaponTypeOnPlayer; }
        set { _weaponTypeOnPlayer = value; }
    }
    
    public IPlayerController PlayerController
    {
        get
        {
            return _playerController;
        }
    }
    
    public EnemyData EnemyDataWrapper
    {
        get
        {
            return _enemyData;
        }
    }

    public CombatTime CombatTimeWrapper
    {
        get
        {
            return _combatTime;
        }
    }

    public ICombatCamera CombatCamera
    {
        get
        {
            return _combatCamera;
        }
    }

    public AnimationUtil AnimationWrapper
    {
        get
        {
            return _animationUtil;
        }
    }
    
    public float CurrentHitPoints 
    { 
        get { return _currentHitPoints; } 
    }
    
    public float InitialHitPoints
    { 
        get
        { 
            // Returns 0 when no enemy data has been assigned yet instead of reading stats from it.
            if (_enemyData)
            {
                return _enemyData.EnemyStats.HitPoints; 
            }
            return 0;
        }
    }
    
    public int CurrentStage
    {
        get { return _currentStage; }
    }

    public EnemyStateAttack StateAttack
    {
        get { return _stateAttack; }
    }

    public EnemyStateBlock StateBlock
    {
        get { return _stateBlock; }
    }

    public EnemyStateDead StateDead
    {
        get { return _stateDead; }
    }

    public EnemyStateIdle StateIdle
    {
        get { return _stateIdle; }
    }

    public EnemyStateStageTransition StateStageTransition
    {
        get { return _stateStageTransition; }
    }

    public EnemyStateVictory StateVictory
    {
        get { return _stateVictory; }
    }

    public EnemyStateVulnerable StateVulnerable
    {
        get { return _stateVulnerable; }
    }

    public EnemyStateSpecialAttack StateSpecialAttack
    {
        get { return _stateSpecialAttack; }
    }

    public EnemyWeaponTrail RightWeaponTrail
    {
        get
        {
            return _rightWeaponTrail;
        }
    }

    public EnemyWeaponTrail LeftWeaponTrail
    {
        get
        {
            return _leftWeaponTrail;
        }
    }

    public EnemySoundController SoundController
    {
        get
        {
            return _soundController;
        }
    }

    public ModelSpawner EnemyModelSpawner
    {
        get
        {
            return _modelSpawner;
        }
    }

    public bool IsVictorious
    {
        get { return _isVictorious; }
    }
    
    public float AdditionalDamage
    {
        get { return _additionalDamage; }
        set { _additionalDamage = value; }
    }
    
    public bool CanUpdate
    {
        get
        {
            return _canUpdate;
        }
        set
        {
            _canUpdate = value;
        }
    }
    
    public bool CanAnimate
    {
        get
        {
            return _canAnimate;
        }
        set
        {
            // Animation plays only when this flag is true and the controller is not paused.
            // Setting true resumes only outside Pause, and Resume in turn checks this flag, so
            // either side alone keeps animation stopped.
            if (value )
            {
                if (!_paused)
                {
                     _animationUtil.Resume();
                }
            }
            else
            {
                _animationUtil.Pause();
            }
            _canAnimate = value;
        }
    }
    #endregion

    private void Awake()
    {
        
    }
    
    /// <summary>
    /// Must be called before Start. The model spawner is created first because the animation util,
    /// gore nodes, hand nodes and trail anchors are all read from the model it spawns.
    /// </summary>
    public void Init(IPlayerController playerController, ICombatCamera combatCamera, EnemyData enemyData, CombatTime combatTime)
    {
        _playerController = playerController;
        _enemyData = enemyData;
        _combatTime = combatTime;
        _combatCamera = combatCamera;
        
        _modelSpawner = gameObject.AddComponent<ModelSpawner>();
        _modelSpawner.InitEnemy(_enemyData.EnemyVisual);
        _animationUtil = _modelSpawner.GetAnimationUtil();
		
        _currentHitPoints = enemyData.EnemyStats.HitPoints;
        _currentStage = 0;

        _goreHeadLostNode   = _modelSpawner.GetGoreHeadLostNode();
        _goreHeadBreakNode  = _modelSpawner.GetGoreHeadBreakNode();
        _neckBloodSpawner   = _modelSpawner.GetNeckBloodNode();
        
        if (_modelSpawner.ModelRightHandInstance != null)
        {
            _rightHandObject = _modelSpawner.ModelRightHandInstance.transform;
        }
        if (_modelSpawner.ModelLeftHandInstance != null)
        {
            _leftHandObject = _modelSpawner.ModelLeftHandInstance.transform;
        }
        _rightHandNode = _modelSpawner.GetRightHandNode();
        _leftHandNode = _modelSpawner.GetLeftHandNode();
        
		// Trail edge and base come from the spawned hands, but the trail components are looked up
		// in the scene by object name, so objects with those names must exist there.
		GameObject rightTrailEdge = _modelSpawner.GetRightHandNode("WeaponTrailEdge");
        GameObject rightTrailBase = _modelSpawner.GetRightHandNode("WeaponTrailBase");
        _rightWeaponTrail = GameObject.Find("EnemyRightWeaponTrail").GetComponent<EnemyWeaponTrail>();
        _rightWeaponTrail.Init(rightTrailEdge, rightTrailBase, _animationUtil);
		
        GameObject leftTrailEdge = _modelSpawner.GetLeftHandNode("WeaponTrailEdge");
        GameObject leftTrailBase = _modelSpawner.GetLeftHandNode("WeaponTrailBase");
        _leftWeaponTrail = GameObject.Find("EnemyLeftWeaponTrail").GetComponent<EnemyWeaponTrail>();
        _leftWeaponTrail.Init(leftTrailEdge, leftTrailBase, _animationUtil);
		
        _effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();
        // Sparks prefer the left hand node and fall back to the right hand. The parry spawner
        // below prefers the right hand instead. In both cases, a missing node on both hands only
        // logs a warning.
        if (_modelSpawner.GetLeftHandNode("SparkSpawner") != null)
        {
            _effectsController.EnemySparkSpawner = _modelSpawner.GetLeftHandNode("SparkSpawner").transform;
        }
        else if (_modelSpawner.GetRightHandNode("SparkSpawner") != null)
        {
            _effectsController.EnemySparkSpawner = _modelSpawner.GetRightHandNode("SparkSpawner").transform;
        }
        else
        {
            Debug.LogWarning("Missing Enemy SparkSpawner node.");
        }

        if (_modelSpawner.GetRightHandNode("ParrySpawner") != null)
        {
            _enemyRightParrySpawner = _modelSpawner.GetRightHandNode("ParrySpawner").transform;
        }
        
        if (_modelSpawner.GetLeftHandNode("ParrySpawner") != null)
        {
            _enemyLeftParrySpawner  = _modelSpawner.GetLeftHandNode("ParrySpawner").transform;
        }
        
        if (_enemyRightParrySpawner != null)
        {
            _effectsController.EnemyParrySpawner = _enemyRightParrySpawner;
        }
        else if (_enemyLeftParrySpawner != null)
        {
            _effectsController.EnemyParrySpawner = _enemyLeftParrySpawner;
        }
        else
        {
            Debug.LogWarning("Missing Enemy ParrySpawner node.");
        }
		
        // Requires an EnemySoundController on the same GameObject; every bank comes from the fight
        // style's sound data.
        _soundController = GetComponent<EnemySoundController>();
        _soundController.SetWeakAttackBank(_enemyData.EnemyFightStyle.EnemySounds.WeakSoundBank);
        _soundController.SetStrongAttackBank(_enemyData.EnemyFightStyle.EnemySounds.StrongSoundBank);
        _soundController.SetBlockBank(_enemyData.EnemyFightStyle.EnemySounds.BlockSoundBank);
        _soundController.SetDamageWeakBank(_enemyData.EnemyFightStyle.EnemySounds.DamageWeakSoundBank);
        _soundController.SetDamageStrongBank(_enemyData.EnemyFightStyle.EnemySounds.DamageStrongSoundBank);
        _soundController.SetRaiseShieldBank(_enemyData.EnemyFightStyle.EnemySounds.RaiseShieldSoundBank);
        _soundController.SetSlowDownBank(_enemyData.EnemyFightStyle.EnemySounds.SlowDownSoundBank);
        _soundController.SetVoiceOverBank(_enemyData.EnemyFightStyle.EnemySounds.VoiceOverSoundBank);
        _soundController.SetScreamsBank(_enemyData.EnemyFightStyle.EnemySounds.ScreamsSoundBank);
        _soundController.SetEffectsBank(_enemyData.EnemyFightStyle.EnemySounds.EffectsSoundBank);
        _soundController.SetCombatBank(_enemyData.EnemyFightStyle.EnemySounds.CombatSoundBank);
    }
	
    public void ForceIdle()
    {
        // Queues idle through SetNextState, so the state machine built in Start must already
        // exist.
        _fsm.SetNextState(StateIdle);
    }

    #region unity methods
    public void Pause()
    {
        // Freezes animation and the state machine; _paused stays set so that a later CanAnimate =
        // true does not restart the animation.
        _paused = true;
        AnimationWrapper.Pause();
        _fsm.Pause();
    }
    
    public void Resume()
    {
        _paused = false;
        // Animation resumes only if it was not also disabled through CanAnimate.
        if (_canAnimate)
        {
            AnimationWrapper.Resume();
        }
        _fsm.Resume();
    }
	
    /// <summary>
    /// Runs after Init: the local transform is taken from the enemy data before the state machine
    /// is built.
    /// </summary>
    private void Start()
    {
        // set the transform to is proper place in local space.
        transform.localPosition = _enemyData.EnemyTransform.Position;
        transform.localEulerAngles = _enemyData.EnemyTransform.EulerAngles;

        InitStateMachine();
    }

    public void InitStateMachine()
    {
        // connect the states.
        _stateIdle = new EnemyStateIdle();
        _stateAttack = new EnemyStateAttack();
        _stateBlock = new EnemyStateBlock();
        _stateVulnerable = new EnemyStateVulnerable();
        _stateStageTransition = new EnemyStateStageTransition();
        _stateVictory = new EnemyStateVictory();
        _stateDead = new EnemyStateDead();
        _stateSpecialAttack = new EnemyStateSpecialAttack();

        // Fresh state instances are created on every call, so after Restart the StateX properties
        // return new objects.
        Fsm<EnemyController>.StateBase[] states =
        {
            StateIdle,
            StateAttack,
            StateBlock,
            StateStageTransition,
            StateVulnerable,
            StateVictory,
            StateDead,
            StateSpecialAttack
        };


        // start in idle. this is easy to modify later if we need to.
        _fsm = new Fsm<EnemyController>(this, states, StateIdle);
	    // The machine starts in idle but immediately queues the stage transition, so every fight
	    // opens with the stage 0 transition. The stage event and player notice that follow need
	    // EnemyStageVariation to have at least one entry.
	    _fsm.SetNextState(StateStageTransition);
        
        if (EventStageChanged != null)
        {
           EventStageChanged(_currentStage, _enemyData.EnemyStageVariation[_currentStage]);
        }
	
        _playerController.StartedStageTransition(_currentStage);
    }

    //called by the GameController.Restart()
    public void Restart()
    {
        _isVictorious = false;
        // Time.timeScale is global, so this resets slowed time for the whole game, not only for
        // the enemy.
        Time.timeScale = 1;

        _animationUtil.Stop();
        _animationUtil.TimeScale = 1;
        _rightWeaponTrail.DisableEffect();
        _leftWeaponTrail.DisableEffect();

        _currentHitPoints = _enemyData.EnemyStats.HitPoints;
        _currentStage = 0;

        // Health and stage are reset first because InitStateMachine reports stage 0 data to
        // listeners and to the player.
        InitStateMachine();

        // Listeners receive the full-health values, with Weak passed as the attack type.
        if (EventHitPointsChanged != null)
        {
            EventHitPointsChanged(_currentHitPoints, _enemyData.EnemyStats.HitPoints, CombatEnums.AttackType.Weak);
        }

        // These flags are assigned directly, bypassing the CanAnimate setter, so no animation
        // Resume is issued here.
        _paused = false;
        _canUpdate = true;
        _canAnimate = true;
        _canExitIdleToAttack = true;
        _canExitSpecialAttackStunIdle = true;
        
        _additionalDamage = 0;
    }

    private void Update()
    {
        // When _canUpdate is false, both the state update and the violence check are skipped.
        if (_canUpdate)
        {
            _fsm.Update();
            UpdateViolenceCfg();
        }
    }

    private void UpdateViolenceCfg()
    {
        // Acts only when the setting differs from the last one seen: turning violence off clears
        // damage textures on the attack and vulnerable states, and turning it on makes them
        // reevaluate.
        if (!SettingsManager.Instance.ViolenceEnabled)
        {
            if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
            {
                _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
                StateAttack.ClearDamageTexture();
                StateVulnerable.ClearDamageTexture();
            }
        }
        else
        {
            if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
            {
                _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
                StateAttack.ReEvalDamageTexture();
                StateVulnerable.ReEvalDamageTexture();
            }
        }
    }
    #endregion


    #region controller methods
    public void ReduceHitPoints(float amount)
    {
        // Damage without a stated type is reported as Weak.
        ReduceHitPoints(amount, CombatEnums.AttackType.Weak);
    }

    public void ReduceHitPoints(float amount, CombatEnums.AttackType attackType)
    {
        // Handlers may change the amount first; if the result is zero or negative, nothing
        // happens, not even the hit-points event.
        RaiseEventReduceHitPoints(ref amount);
	    
        // assume that amount is positive (it should be).
        if (amount > 0)
        {
            _currentHitPoints -= amount;
            // Anything below 1 counts as dead, matching IsEnemyAlive: with 100 HP and 0.6 left
            // after a hit, health is clamped to 0. The order is damage texture, player notice,
            // death event, then the queued dead state; the stage check is skipped.
            if (_currentHitPoints < 1.0f)
            {
                _currentHitPoints = 0f;
                StateVulnerable.SetDamageTexture();
                _playerController.EnemyDied();
                if (EventEnemyDied != null)
                {
                    EventEnemyDied();
                }
                _fsm.SetNextState(StateDead);
            }
            else
            {
                VerifyStageChange();
            }

            // Raised after either branch, so on death listeners see the clamped 0.
            if (EventHitPointsChanged != null)
            {
                EventHitPointsChanged(_currentHitPoints, _enemyData.EnemyStats.HitPoints, attackType);
            }
        }
    }
    
    public void SetVorpalWeapon(bool vorpal, ItemWeapon.WeaponTypes type)
    {
        // Same effect as setting ShouldLoseHead and WeaponOnPlayer separately.
        _shouldLoseHead = vorpal;
        _weaponTypeOnPlayer = type;
    }
    
    private void VerifyStageChange()
    {
        // Picks the highest index whose HitPointsLostPercentage is at most the fraction of health
        // lost, and defaults to 0. Thresholds are fractions: with 100 max HP and 60 left, 0.4 is
        // lost, and thresholds 0, 0.3 and 0.6 select stage 1.
        int newStageIdx = 0;
        float hpPercentLost = 0;
        for (int i = 0; i < _enemyData.EnemyStageVariation.Length; i++)
        {
            hpPercentLost = (_enemyData.EnemyStats.HitPoints - _currentHitPoints)/_enemyData.EnemyStats.HitPoints;
            if (hpPercentLost >= _enemyData.EnemyStageVariation[i].HitPointsLostPercentage)
            {
                newStageIdx = i;
            }
        }

        // Only a different index triggers a transition, so further hits within one stage change
        // nothing here. A change queues the stage transition, raises EventStageChanged and tells
        // the player.
        if (newStageIdx != _currentStage)
        {
            _currentStage = newStageIdx;
            _fsm.SetNextState(StateStageTransition);
            if (EventStageChanged != null)
            {
                EventStageChanged(_currentStage, _enemyData.EnemyStageVariation[_currentStage]);
            }

            _playerController.StartedStageTransition(_currentStage);
        }
    }
	
    /**
	 * Attacked by player.
	 * Returns the result depending on the state and current attack.
	 */
    public CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
    {
        // Player interactions below are forwarded to the current state, which must derive from
        // EnemyState or the cast throws.
        return ((EnemyState)_fsm.CurrentState).Attacked(playerAttack);
    }

    /**
	 * PlayerStartedAttack
	 * Call this whenever the player attacks so the enemy can block the next attack if needed
	 */
    public CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
    {
        return ((EnemyState)_fsm.CurrentState).PlayerStartedAttack(playerAttack);
    }

    public float GetTotalHitPoints()
    {
        return _enemyData.EnemyStats.HitPoints;
    }

    public bool IsEnemyLastAttack()
    {
        return ((EnemyState)_fsm.CurrentState).IsEnemyLastAttack();
    }

    public void PlayerDied()
    {
        // _isVictorious is set only if the machine is not already in victory; the victory state is
        // queued either way.
        if (_fsm.CurrentState != StateVictory)
        {
            _isVictorious = true;
        }
        _fsm.SetNextState(StateVictory);
    }

    public void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType)
    {
        // Uses SetState rather than the queued SetNextState used elsewhere; the next line forwards
        // the special attack type to whatever CurrentState is after that call.
        _fsm.SetState(StateSpecialAttack);
        ((EnemyState)_fsm.CurrentState).PlayerStartedSpecialAttack(specialAttackType);
    }

    public void PlayerFinishedSpecialAttack()
    {
        ((EnemyState)_fsm.CurrentState).PlayerFinishedSpecialAttack();
    }

    public void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
    {
        ((EnemyState)_fsm.CurrentState).PlayerSpecialAttackApplyDamage(playerAttack);
    }

    public void PlayerFinishedStageTransition()
    {
        ((EnemyState)_fsm.CurrentState).PlayerFinishedStageTransition();
    }

    public bool IsEnemyAlive()
    {
        // Uses the same below-1 threshold as ReduceHitPoints, so a clamped 0 always reads as dead.
        return _currentHitPoints >= 1.0f;
    }

    public int TotalStageVariations()
    {
        return _enemyData.EnemyStageVariation.Length;
    }
	
		public void LoseHead()
    {
        // Acts only with a head instance, violence enabled and a vorpal weapon. A mace moves the
        // head to the break node with no blood. Any other weapon, or a mace when the break node is
        // missing, moves it to the lost node and spills head blood. For example, a mace with no
        // break node but a lost node takes the second branch.
        if (_modelSpawner.ModelHeadInstance != null)
        {

            if (SettingsManager.Instance.ViolenceEnabled && _shouldLoseHead)
            {
                if (_weaponTypeOnPlayer == ItemWeapon.WeaponTypes.Mace && _goreHeadBreakNode != null)
                {
                    _modelSpawner.ModelHeadInstance.gameObject.transform.parent = _goreHeadBreakNode.transform;
                }
                else if (_goreHeadLostNode != null)
                {
                    _modelSpawner.ModelHeadInstance.gameObject.transform.parent = _goreHeadLostNode.transform;
                    BloodSpill("Head");
                }

                // The head is snapped to its new parent's origin. If neither gore node exists, it
                // stays on its old parent but is still moved to that parent's origin.
                _modelSpawner.ModelHeadInstance.gameObject.transform.localPosition = Vector3.zero;
                _modelSpawner.ModelHeadInstance.gameObject.transform.localRotation = Quaternion.identity;
            }
        }
    }
    
    public void BloodSpill(string bodyPart)
    {
        // Both cases emit from the neck blood spawner and differ only in the label passed on; Head
        // also needs the vorpal flag. Unknown names, or violence being disabled, do nothing.
        if (SettingsManager.Instance.ViolenceEnabled)
        {
            switch (bodyPart)
            {
                case "Neck":
                    _effectsController.FlowEnemyBlood(_neckBloodSpawner.transform, "Neck");
                    break;
                case "Head":
                    if (_shouldLoseHead)
                    {
                        _effectsController.FlowEnemyBlood(_neckBloodSpawner.transform, "Head");
                    }
                    break;
            }
        }
    }

    public void ChangeNode(string nodeToChange)
    {
        // Release moves the hand object to the scene root, where it keeps its world pose. Attach
        // reparents it to the hand node and zeroes its local offset and rotation. Unrecognised
        // strings are ignored.
        switch (nodeToChange)
        {
            case "ReleaseLeftHand":
                _leftHandObject.parent = null;
                break;

            case "ReleaseRightHand":
                _rightHandObject.parent = null;
                break;

            case "AttachRightHand":
                _rightHandObject.parent = _rightHandNode.transform;
                _rightHandObject.localPosition  = Vector3.zero;
                _rightHandObject.localRotation  = Quaternion.identity;
                break;

            case "AttachLeftHand":
                _leftHandObject.parent = _leftHandNode.transform;
                _leftHandObject.localPosition   = Vector3.zero;
                _leftHandObject.localRotation   = Quaternion.identity;
                break;
        }
    }
    
    #region state interface
    /// <summary>
    /// Base for every state the controller dispatches to. The defaults return None or false or do
    /// nothing, so a state overrides only the player events it reacts to.
    /// </summary>
    public class EnemyState : Fsm<EnemyController>.StateBase
    {
        public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
        {
            base.Init(owner, fsm);
        }

        public virtual CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
        {
            return CombatEnums.AttackedResult.None;
        }

        public virtual CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
        {
            return CombatEnums.AttackedResult.None;
        }

        public virtual void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType)
        {
        }

        public virtual void PlayerFinishedSpecialAttack()
        {
        }

        public virtual void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
        {
        }

        public virtual void PlayerFinishedStageTransition()
        {

        }

        public virtual bool IsEnemyLastAttack()
        {
            return false;
        }
    }
	
    //for debugging puposes only
    public void OverrideSelectedCombo(int comboIndex)
    {
        // Applies only while the attack state is current; otherwise the call is ignored.
        if (_fsm.CurrentState == StateAttack)
        {
            StateAttack.OverrideSelectedCombo(comboIndex);
        }
    }

    #endregion
    #endregion    
}
