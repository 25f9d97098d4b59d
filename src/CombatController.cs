/*
 * Runs one combat scene from setup to result screen. Init places the player and enemy prefabs
 * under the combat position, and Start, which must run after Init, wires the player, enemy, input,
 * GUI, text feedback, crowd, pause overlay, result windows, achievement and FlurryManager handlers
 * together through delegates. From then on, events drive the flow: an enemy stage change plays a
 * camera cinematic that ends through PrepareStageEnd or a skip, and both paths call CombatStart. A
 * player victory or loss runs coroutines that award XP and soft currency and open the result
 * windows. Pause, resume and restart requests set flags that Update acts on in later frames.
 */
using System;
using System.Collections;
using UnityEngine;

public class CombatController : MonoBehaviour
{
    /// <summary>
    /// Deactivated in Awake and shown only while paused; Init reads the PauseOverlay component from
    /// it, replacing whatever was assigned to _pauseOverlay.
    /// </summary>
    public GameObject _pauseOverlayObject;

    public PauseOverlay _pauseOverlay;

    /// <summary>
    /// Init instantiates this prefab once per controller; Restart resets the same instance instead
    /// of spawning a new one.
    /// </summary>
    public GameObject _playerPrefab;
    private PlayerConfig _playerConfig;
    private PlayerProfile _playerProfile;
    /// <summary>
    /// Null until Init runs; Start reads its PlayerController, so Init must be called before Unity
    /// calls Start.
    /// </summary>
    private GameObject _player;
    private PlayerController _playerController;

    /// <summary>
    /// Instantiated in Init alongside the player prefab and parented to the same combat position.
    /// </summary>
    public GameObject _enemyPrefab;
    private EnemyData _enemyData;
    private GameObject _enemy;
    private EnemyController _enemyController;

    private TextFeedbackCombatController _textFbController;
    private GuiController _guiController;
    private GeneralEffectsController _effectsController;
    private CameraController _cameraController;
    private CombatCameraController _combatCameraController;
    private InputController _inputController;
    /// <summary>
    /// Public and also set through the CrowdController property; Start subscribes to it without a
    /// null check, so it has to be assigned before Start.
    /// </summary>
    public CrowdController _crowdController;


    public GameObject TriangleButtonIndicator;
    public GameObject SquareButtonIndicator;
    public GameObject CircleButtonIndicator;
    public GameObject BlockButtonIndicator;
    public GameObject DodgeLeftIndicator;
    public GameObject DodgeRightIndicator;
    public GameObject SpecialIndicator;
    public GameObject _cursorbutton;

    /// <summary>
    /// Init copies the combat data's position and rotation onto this transform, and both fighters
    /// and the camera offset hang from it.
    /// </summary>
    public Transform _combatPosition;
    /// <summary>
    /// Its local rotation is overwritten on each stage change, victory and loss from the matching
    /// stage data.
    /// </summary>
    public GameObject _directionalLight;
    /// <summary>
    /// Scales every XP and soft currency amount in GetRewards and the tournament reward; for
    /// example, an XpFactor of 0.5 halves each XP figure before it is truncated to int.
    /// </summary>
    private RewardDecayFactor _rewardDecayFactor;

    private Reward _combatReward;

    private CombatTime _combatTime;
    private HudFade _hudFade;

    /// <summary>
    /// Camera target of the current stage transition, set in EnemyStageChanged; SkipStage jumps
    /// straight to it instead of waiting for the move coroutine.
    /// </summary>
    private CameraTransform _finalCamera;
    private TournamentData _tournament;
    private ResultWindowsController _resultWindowsController;

    private TournamentData.CombatData _currentCombat;

    private Camera _mainCamera;

    /// <summary>
    /// Set by the pause overlay or result window restart callbacks after starting a HUD fade;
    /// Update calls Restart only once the fade reports Idle.
    /// </summary>
    private bool _restartFromPause = false;
    private bool _restartFromResult = false;

    /// <summary>
    /// True from the moment PauseGame pauses until PauseGame is called again, even though
    /// subsystems resume only 0.1 seconds later.
    /// </summary>
    private bool _pause = false;
    /// <summary>
    /// Set on victory or loss; blocks pausing, back-key pauses and stage skips until Restart clears
    /// it.
    /// </summary>
    private bool _combatEnded = false;
    /// <summary>
    /// Makes CombatStart run its crowd setup and start event once per combat; only Restart clears
    /// it.
    /// </summary>
    private bool _isCombatStarted = false;
    /// <summary>
    /// True while a stage cinematic plays; SkipStage does nothing unless it is set, and back-key
    /// pausing is refused while it is.
    /// </summary>
    public bool _stageTransition = false;
    /// <summary>
    /// Starts as the combat's InvictusCandidate flag, is cleared on loss and on Restart, and is
    /// never set again because Init does not rerun.
    /// </summary>
    private bool _invictus = false;

    /// <summary>
    /// One countdown shared by both flags below; PauseGame arms it at 0.1 seconds and clears the
    /// opposite flag, so only one delayed action is pending at a time.
    /// </summary>
    private float _pauseDelayTimer = 0f;
    private bool _pauseCombatFlag = false;
    private bool _resumeCombatFlag = false;
    /// <summary>
    /// Within this class it is raised with true and the invictus flag after a victory, and with all
    /// false after a loss or a restart from pause. Start passes its current invocation list on to
    /// the pause overlay and result windows, so handlers added after Start do not reach those
    /// copies.
    /// </summary>
    public Action<bool, bool, bool> EventOnCombatEnd;
    /// <summary>
    /// Handed to the pause overlay and result windows in Start as a delegate value, so the owner
    /// must assign it before Start runs.
    /// </summary>
    public Action EventOnGoToEnemySelection;
    public Action EventOnGoToLeagueMenu;
    public Action EventOnGoToStatsMenu;
    /// <summary>
    /// Bound to the crowd's StopFinalCrowdChant in Start and invoked by PlayVictorySFX just before
    /// the victory sound.
    /// </summary>
    private Action StopFinalCrowdChant;

    public Action EventStartCombat;

    /// <summary>
    /// Stays true until the first CombatStart; EnemyStageChanged uses it to avoid re-entering
    /// cinematics mode for stage 0, which Start has already switched on.
    /// </summary>
    private bool _firstRun = true;

    public AudioClip _sfxVictory;
    public AudioClip _sfxVictoryInvictus;
    public AudioClip _sfxLose;

    /// <summary>
    /// Forwarded to the GUI in Start; changing it afterwards has no effect on the current combat.
    /// </summary>
    public float _potionBlinkTime = 5.0F;

    /// <summary>
    /// Null until Start resolves the component from the instantiated enemy.
    /// </summary>
    public EnemyController EnemyControllerWrapper
    {
      get
      {
        return this._enemyController;
      }
    }

    public PlayerController PlayerControllerWrapper
    {
      get
      {
        return this._playerController;
      }
    }

    public TextFeedbackCombatController TextFeedbackCombatControllerWrapper
    {
      get
      {
        return this._textFbController;
      }
    }

    public GuiController GuiControllerWrapper
    {
      get
      {
        return this._guiController;
      }
    }

    public CombatCameraController CombatCameraControllerWrapper
    {
      get
      {
        return this._combatCameraController;
      }
    }

    public InputController InputControllerWrapper
    {
      get
      {
        return this._inputController;
      }
    }

    public  CrowdController CrowdController
    {
      get{ return _crowdController;}
      set{ _crowdController = value;}
 
    }

    public CombatTime CombatTimeWrapper
    {
      get
      {
        return this._combatTime;
      }
    }

    /// <summary>
    /// Hides the pause overlay before any frame renders and finds the text feedback controller
    /// through the UICamera tag, so it is ready before Init and Start.
    /// </summary>
    private void Awake()
    {
      this._pauseOverlayObject.SetActiveRecursively(false);
      this._textFbController = GameObject.FindGameObjectWithTag("UICamera").GetComponent<TextFeedbackCombatController>();
    }

    /// <summary>
    /// Call once right after creating this component and before Unity runs Start. It stores the
    /// profile, combat, tournament and decay data, then instantiates both prefabs under the combat
    /// position.
    /// </summary>
    public void Init(PlayerProfile playerProfile, TournamentData.CombatData combatData, TournamentData tournament, RewardDecayFactor rewardDecayFactor)
    {
      this._currentCombat = combatData;
      this._combatPosition.position = this._currentCombat.CombatPosition.position;
      this._combatPosition.rotation = this._currentCombat.CombatPosition.rotation;
      this._combatReward = this._currentCombat.CombatReward;
      this._rewardDecayFactor = rewardDecayFactor;
      this._playerProfile = playerProfile;
      this._pauseOverlay = this._pauseOverlayObject.GetComponent<PauseOverlay>();
      this._pauseOverlay.SetPlayerPorifle(_playerProfile);
      this._playerConfig = this._playerProfile.PlayerConfig;
      this._enemyData = combatData.EnemyData;
      this._player = UnityEngine.Object.Instantiate(this._playerPrefab) as GameObject;
      this._enemy = UnityEngine.Object.Instantiate(this._enemyPrefab) as GameObject;
      this._player.transform.parent = this._combatPosition;
      this._enemy.transform.parent = this._combatPosition;
      this._tournament = tournament;
      this._invictus = this._currentCombat.InvictusCandidate;
    }

    /// <summary>
    /// Resolves the components of the spawned fighters and the main camera, then subscribes every
    /// handler. Stage and hit point handlers are attached before the two Init calls, so events
    /// raised while the fighters initialise already reach them.
    /// </summary>
    private void Start()
    {
      this._combatTime = base.gameObject.AddComponent<CombatTime>();
      this._playerController = this._player.GetComponent<PlayerController>();
      this._enemyController = this._enemy.GetComponent<EnemyController>();
      this._mainCamera = Camera.mainCamera;
      this._cameraController = this._mainCamera.GetComponent<CameraController>();
      this._combatCameraController = this._mainCamera.GetComponent<CombatCameraController>();
      this._cameraController.GlobalOffset = this._combatPosition;
      this._combatCameraController.SetCameraConfig(this._enemyData.CameraConfig);
      this._playerController.EventHitPointsChanged += this.PlayerHitPointsChanged;
      this._enemyController.EventHitPointsChanged += this.EnemyHitPointsChanged;
      this._enemyController.EventStageChanged += this.EnemyStageChanged;
      this._playerController.EventVictory += this.PlayerVictory;
      this._playerController.EventLost += this.PlayerLost;
      // The enemy is initialised before the player, and each receives the other's controller, the
      // shared camera controller and the CombatTime added above.
      this._enemyController.Init(this._playerController, this._combatCameraController, this._enemyData, this._combatTime);
      this._playerController.Init(this._enemyController, this._combatCameraController, this._playerProfile, this._combatTime);
      this._playerController.PlayerScreenPosition = CombatEnums.PlayerScreenPosition.Left;
      this._inputController = base.GetComponent<InputController>();
      this._inputController.SetPlayerInterface(this._playerController);
      this._inputController.registerPauseEvent(this.PauseGame);
      this._inputController.registerSkipStageEvent(this.SkipStage);
      this._guiController = base.GetComponent<GuiController>();
      this._guiController.SetupStaminaBar(this._playerProfile.PlayerConfig.Stats.Stamina);
      this._playerController.EventStaminaChangedHandler += this._guiController.StaminaChangedHandler;
      this._playerController.EventSpecialAttackPointsChangedHandler += this._guiController.SpecialAttackChangedHandler;
      this._playerController.EventEnableButtons += this._guiController.Enable;
      this._playerController.EventEnableDodge += this._guiController.EnableDodge;
      this._playerController.EventEnableBlock += this._guiController.EnableBlock;
      this._playerController.EventEnableSpecialAttack += this._guiController.EnableSpecialAttack;
      this._playerController.EventEnableMenuPotion += this._guiController.EnableMenuPotion;
      this._playerController.EventEnablePotion += this._guiController.EnablePotion;
      this._playerController.EventSetDodgeVisible += this._guiController.SetDodgeButtonVisible;
      this._playerController.EventSetBlockVisible += this._guiController.SetBlockButtonVisible;
      this._playerController.EventSetSpecialAttackVisible += this._guiController.SetSpecialAttackButtonVisible;
      this._playerController.EventSetPotionMenuVisible += this._guiController.SetMenuPotionButtonVisible;
      this._playerController.EventSetPotionVisible += this._guiController.SetPotionButtonVisible;
      this._playerController.EventDodgePressed += this._guiController.DodgePressed;
      this._playerController.EventBlockPressed += this._guiController.BlockPressed;
      this._playerController.EventBlockDamage += this._guiController.BlockDamage;
      this._playerController.EventOutOfStamina += this._guiController.BlockStaminaOut;
      this._playerController.EventHandlePotionMenu += this._guiController.HandlePotionMenu;
	    this._playerController.SetMenuPotionHandled += this._guiController.SetMenuPotionHandled;
      this._playerController.EventHandleHealthPotion += this._guiController.HandleHealthPotion;
      this._playerController.EventHandleAttackPowerPotion += this._guiController.HandleAttackPowerPotion;
      this._playerController.EventHandleStaminaPotion += this._guiController.HandleStaminaPotion;
      this._playerController.EventDisableBuffIcons += this._guiController.DisableBuffIconRender;
      this._playerController.EventCancelPotionMenuDown += this._guiController.CancelPotionMenuDrop;
      this._playerController.EventActiveHealthPotion += this._guiController.HealthPotionActive;
      this._playerController.EventActiveAttackPowerPotion += this._guiController.AttackPowerPotionActive;
      this._playerController.EventActiveStaminaPotion += this._guiController.StaminaPotionActive;
      this._playerController.EventBuffStaminaBar += this._guiController.BuffStaminaBar;
      // These two are added before EventOnCombatEnd is copied into the pause overlay and result
      // windows further down, so those copies include the FlurryManager handler.
      EventStartCombat += FlurryManager.Instance.StartCombat;
      EventOnCombatEnd += FlurryManager.Instance.EndCombat;
      this._pauseOverlay.EventRestart += this.OnRestartFromPause;
      this._pauseOverlay.EventSurrender += EventOnGoToEnemySelection;
      this._pauseOverlay.EventGoToLeagueMenu += EventOnGoToLeagueMenu;
      this._pauseOverlay.EventCombatEnd += EventOnCombatEnd;
      this._pauseOverlay.EventUpdateInventory += this._playerController.UpdateInventory;
      this._pauseOverlay.EventUpdatePotionImages += this.UpdatePotionImages;
    
      this._guiController.SetPotionBlinkTime(_potionBlinkTime);
      // Seeds the stamina and both life bars from the stored stats, with no flash; the enemy bar
      // starts full with its configured hit points.
      this._guiController.StaminaChangedHandler(this._playerConfig.Stats.Stamina, this._playerConfig.Stats.BaseStamina);
      this._guiController.PlayerLifeBarChanged(this._playerConfig.Stats.Hp, this._playerConfig.Stats.BaseHp, false);
      this._guiController.EnemyLifeBarChanged(this._enemyData.EnemyStats.HitPoints, this._enemyData.EnemyStats.HitPoints, false);

      // Potions with no stock start disabled. UpdatePotionImages later re-enables one once it has
      // stock and its cooldown timer is full.
      if (_playerConfig.ItemHealthPotion.Amount <= 0)
        this._guiController.EnablePotion(false, PlayerPotionSystem.PotionTypes.Health);

      if (_playerConfig.ItemAttackPotion.Amount <= 0)
        this._guiController.EnablePotion(false, PlayerPotionSystem.PotionTypes.AttackPowerBuff);

      if (_playerConfig.ItemStaminaPotion.Amount <= 0)
        this._guiController.EnablePotion(false, PlayerPotionSystem.PotionTypes.StaminaBuff);

      // Looked up by object name; Init is called again in Restart so the result windows start
      // fresh for a retry.
      this._resultWindowsController = GameObject.Find("ResultWindows").GetComponent<ResultWindowsController>();
      this._resultWindowsController.SetEventRestartBattle(this.OnRestartFromResult);
      this._resultWindowsController.SetEventGoToEnemySelection(EventOnGoToEnemySelection);
      this._resultWindowsController.SetEventGoToLeagueMenu(EventOnGoToLeagueMenu);
      this._resultWindowsController.SetEventGoToStatsMenu(EventOnGoToStatsMenu);
      this._resultWindowsController.SetEventEndCombat(EventOnCombatEnd);

      this._resultWindowsController.Init(_tournament, _playerProfile.LevelsInfo, _playerProfile.CurrentLevel);

      this._hudFade = GameObject.FindGameObjectWithTag("UICamera").GetComponent<HudFade>();

      // The player's attack and defence outcome events fan out to several listeners: text feedback
      // here, the crowd, achievements and FlurryManager below.
      this._playerController.EventSpecialAttack += this._textFbController.Special;
      this._playerController.EventOutOfStamina += this._textFbController.OutOfStamina;

      this._playerController.EventRegularBlockSuccessful += this._textFbController.RegularBlockSuccessful;
      this._playerController.EventRegularBlockFailed += this._textFbController.RegularBlockFail;
      this._playerController.EventLastAttackBlockSuccessful += this._textFbController.LastBlockSuccessful;
      this._playerController.EventLastAttackBlockFailed += this._textFbController.LastBlockFail;
      this._playerController.EventRegularDodgeSuccessful += this._textFbController.DodgeSuccessful;
      this._playerController.EventRegularDodgeFailed += this._textFbController.DodgeFail;
      this._playerController.EventLastAttackDodgeSuccessful += this._textFbController.DodgeLastSuccessful;
      this._playerController.EventLastAttackDodgeFailed += this._textFbController.DodgeLastFail;
      this._playerController.EventRegularParrySuccessful += this._textFbController.ParrySuccessful;
      this._playerController.EventRegularParryFailed += this._textFbController.ParryFail;
      this._playerController.EventLastAttackParrySuccessful += this._textFbController.ParryLastSuccessful;
      this._playerController.EventLastAttackParryFailed += this._textFbController.ParryLastFail;
      this._playerController.EventScratch += this._textFbController.Scratch;
      this._playerController.EventRegularAttack += this._textFbController.Attack;
      this._playerController.EventLastAttack += this._textFbController.LastAttack;
      this._playerController.EventAttackMissed += this._textFbController.AttackMissed;
      this._playerController.EventAttackBlocked += this._textFbController.AttackBlocked;
      this._playerController.EventHealthPotion += this._textFbController.HealthPotion;
      this._playerController.EventAttackPowerPotion += this._textFbController.AttackPowerPotion;
      this._playerController.EventStaminaPotion += this._textFbController.StaminaPotion;
      this._playerController.EventFullHealthWarning += this._textFbController.FullHealthWarning;
      this._playerController.EventPrepareStageEnd += this.PrepareStageEnd;

      this._playerController.EventRegularAttack += _crowdController.PlayRegularAttackAnimation;
      this._playerController.EventLastAttack += _crowdController.PlayLastAttackAnimation;
      this._playerController.EventSpecialAttack += _crowdController.PlaySpecialAttackAnimation;
      this.StopFinalCrowdChant += _crowdController.StopFinalCrowdChant;

	  this._playerController.EventLastAttackBlockSuccessful += _crowdController.PlayCrowdAnimation;
      this._playerController.EventLastAttackDodgeSuccessful += _crowdController.PlayCrowdAnimation;
      this._playerController.EventLastAttackParrySuccessful += _crowdController.PlayCrowdAnimation;
      this._playerController.EventRegularParrySuccessful += _crowdController.PlayCrowdAnimation;
      this._enemyController.EventStageChanged += _crowdController.ChangeStageAnimation;
      this._playerController.EventVictory += _crowdController.PlayerVictoryAnimation;
      
      // Achievements
      this._playerController.EventLastAttack += AchievementsManager.Instance.LastAttack;
      this._playerController.EventSpecialAttackResult += AchievementsManager.Instance.SpecialAttack;
      
      this._playerController.EventVictory += FlurryManager.Instance.PlayerVictory;
      this._playerController.EventLost += FlurryManager.Instance.PlayerLost;
      this._playerController.EventRegularBlockSuccessful += FlurryManager.Instance.PlayerRegularBlockSuccessful;
      this._playerController.EventRegularBlockFailed += FlurryManager.Instance.PlayerRegularBlockFailed;
      this._playerController.EventLastAttackBlockSuccessful += FlurryManager.Instance.PlayerLastAttackBlockSuccessful;
      this._playerController.EventLastAttackBlockFailed += FlurryManager.Instance.PlayerLastAttackBlockFailed;
      this._playerController.EventRegularDodgeSuccessful += FlurryManager.Instance.PlayerRegularDodgeSuccessful;
      this._playerController.EventRegularDodgeFailed += FlurryManager.Instance.PlayerRegularDodgeFailed;
      this._playerController.EventLastAttackDodgeSuccessful += FlurryManager.Instance.PlayerLastAttackDodgeSuccessful;
      this._playerController.EventLastAttackDodgeFailed += FlurryManager.Instance.PlayerLastAttackDodgeFailed;
      this._playerController.EventRegularParrySuccessful += FlurryManager.Instance.PlayerRegularParrySuccessful;
      this._playerController.EventRegularParryFailed += FlurryManager.Instance.PlayerRegularParryFailed;
      this._playerController.EventLastAttackParrySuccessful += FlurryManager.Instance.PlayerLastAttackParrySuccessful;
      this._playerController.EventLastAttackParryFailed += FlurryManager.Instance.PlayerLastAttackParryFailed;
      this._playerController.EventScratch += FlurryManager.Instance.PlayerScratch;
      this._playerController.EventRegularAttack += FlurryManager.Instance.PlayerRegularAttack;
      this._playerController.EventLastAttack += FlurryManager.Instance.PlayerLastAttack;
      this._playerController.EventAttackMissed += FlurryManager.Instance.PlayerAttackMissed;
      this._playerController.EventAttackBlocked += FlurryManager.Instance.PlayerAttackBlocked;
      this._playerController.EventSpecialAttack += FlurryManager.Instance.PlayerSpecialAttack;
      this._playerController.EventReduceHitPoints += FlurryManager.Instance.PlayerReduceHitPoints;
      this._playerController.EventHealthPotion += FlurryManager.Instance.PlayerHealthPotion;
      this._playerController.EventAttackPowerPotion += FlurryManager.Instance.PlayerAttackPowerPotion;
      this._playerController.EventStaminaPotion += FlurryManager.Instance.PlayerStaminaPotion;

      this._effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();

      // The combat opens in cinematics mode with the skip option shown; CombatStart runs only when
      // the first stage transition ends or is skipped.
      this.SetCinematicsMode(true, true);
    }

    /// <summary>
    /// Each frame, it first handles a pending restart once the HUD fade is idle, then runs down the
    /// shared 0.1 second delay for a pending pause or resume.
    /// </summary>
    private void Update()
    {
      if (_hudFade.FadeState == HudFade.State.Idle)
      {
        // A restart from pause counts as an abandoned combat, so listeners hear a non-victory end
        // before the reset; a restart from the result window already reported its end.
        if (_restartFromPause)
        {
          if (EventOnCombatEnd != null)
            EventOnCombatEnd(false, false, false);
          this.Restart();
        }
        else if (_restartFromResult)
          this.Restart();
      }

      if (_pauseCombatFlag)
      {
        _pauseDelayTimer -= Time.deltaTime;
        if (_pauseDelayTimer <= 0.0)
        {
          _pauseCombatFlag = false;
          // Pausing disables the main camera only after the delay, so the frame with the pause
          // overlay is drawn first.
          _mainCamera.enabled = false;
        }
      }

      if (_resumeCombatFlag)
      {
        _pauseDelayTimer -= Time.deltaTime;
        if (_pauseDelayTimer <= 0.0)
        {
          _resumeCombatFlag = false;

          // Resuming reverses PauseGame, but only after the delay; the camera was already
          // re-enabled the moment resume was requested.
          _guiController.TogglePause(false);
          this._pauseOverlay.DisableAllButtons();
          this._pauseOverlayObject.SetActiveRecursively(false);
          this._combatTime.Resume();
          this._enemyController.Resume();
          this._playerController.Resume();
          this._combatCameraController.Resume();
          this._textFbController.Resume();
          this._guiController.Enable(true);
          if (_crowdController != null)
            this._crowdController.PauseCrowd(_pause);
        }
      }
    }

    /// <summary>
    /// Reached from StageFinished or SkipStage at the end of every stage transition. _firstRun is
    /// cleared on every call, but the crowd init and EventStartCombat fire only on the first call
    /// after a start or Restart.
    /// </summary>
    private void CombatStart()
    {
      this._firstRun = false;
      if (!this._isCombatStarted)
      {
        this._isCombatStarted = true;
        this._crowdController.Init(this._textFbController);
        if (EventStartCombat != null)
          EventStartCombat();
      }
    }

  	/// <summary>
  	/// Hides the cinematics strip, GUI, text feedback and effects without calling the GUI Enable
  	/// method.
  	/// </summary>
  	public void HideAll()
  	{
	    this._guiController.CinematicsStrip(false, false);
	    this._guiController.SetVisible(false);
	    this._textFbController.Enable(false);
	    this._effectsController.Enable(false);
  	}

    /// <summary>
    /// enabled true shows the letterbox strip, with a skip option if showSkip is set, and turns off
    /// GUI input, the GUI, text feedback and effects. false reverses each of those steps.
    /// </summary>
    private void SetCinematicsMode(bool enabled, bool showSkip)
    {
      if (enabled)
      {
        this._guiController.CinematicsStrip(true, showSkip);
        this._guiController.Enable(false);
        this._guiController.SetVisible(false);
        this._textFbController.Enable(false);
        this._effectsController.Enable(false);
      }
      else
      {
        this._guiController.HideCinematicsStrip();
        this._guiController.SetVisible(true);
        this._guiController.Enable(true);
        this._textFbController.Enable(true);
        this._effectsController.Enable(true);
      }
    }

    /// <summary>
    /// Each reward is the base amount times a factor times the decay factor, truncated to int. For
    /// example, XP 100, crowd factor 1.2 and XpFactor 0.5 give CrowdXp (int)60.0 = 60.
    /// CrowdPerformanceFactor places the crowd factor within its min to max range: min 0.5, max 1.5
    /// and factor 1.2 give 0.7. If min equals max, the float division yields NaN or infinity rather
    /// than throwing.
    /// </summary>
    private RewardInfo GetRewards(bool victory)
    {
      RewardInfo rewardInfo = new RewardInfo();

      float minFactor;
      float maxFactor;
      _playerController.Statistics.GetMinMaxCrowdFactor(victory, out minFactor, out maxFactor);

      float crowdFactor = _playerController.Statistics.GetCrowdFactor(victory);
      rewardInfo.CrowdXp = (int) ((double) _combatReward.XP * crowdFactor * _rewardDecayFactor.XpFactor);
      rewardInfo.CrowdSc = (int) ((double) _combatReward.SoftCurrency * crowdFactor * _rewardDecayFactor.ScFactor);

      float crowdRange = maxFactor - minFactor;
      rewardInfo.CrowdPerformanceFactor = (crowdFactor - minFactor) / crowdRange;

      float baseFactor = this._playerController.Statistics.GetBaseFactor(victory);
      rewardInfo.BaseXp = (int) ((double) this._combatReward.XP * baseFactor * _rewardDecayFactor.XpFactor);
      rewardInfo.BaseSc = (int) ((double) this._combatReward.SoftCurrency * baseFactor * _rewardDecayFactor.ScFactor);

      // The equipment bonus comes from the player's stat factors rather than the statistics, so it
      // is paid on both victory and defeat.
      rewardInfo.BonusXp = (int) ((double) this._combatReward.XP * this._playerConfig.Stats.XpBonusFactor * _rewardDecayFactor.XpFactor);
      rewardInfo.BonusSc = (int) ((double) this._combatReward.SoftCurrency * this._playerConfig.Stats.SoftCurrencyBonusFactor * _rewardDecayFactor.ScFactor);

      return rewardInfo;
    }

    private void StopCombatCoroutines()
    {
      this.StopAllCoroutines();
    }

    /// <summary>
    /// Can only turn potion buttons on: a potion is enabled when it has stock and its cooldown
    /// timer has reached its maximum. Disabling is left to Start and the GUI handlers.
    /// </summary>
    public void UpdatePotionImages()
    {
      float currentTimerCombatHUD = _playerController.PotionSystemWrapper.HealthPotionCurrentTimmer;
      float maxTimerCombatHUD     = _playerController.PotionSystemWrapper.HealthMaxTimmer;
      
      if(_playerConfig.ItemHealthPotion.Amount > 0)
      {
          if (currentTimerCombatHUD >= maxTimerCombatHUD)
              _guiController.EnablePotion(true, PlayerPotionSystem.PotionTypes.Health);
      }

      currentTimerCombatHUD  = _playerController.PotionSystemWrapper.AttackPowerPotionCurrentTimmer;
      maxTimerCombatHUD      = _playerController.PotionSystemWrapper.AttackPowerMaxTimmer;
      
      if(_playerConfig.ItemAttackPotion.Amount > 0)
      {
          if (currentTimerCombatHUD >= maxTimerCombatHUD)
              _guiController.EnablePotion(true, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
      }

      currentTimerCombatHUD  = _playerController.PotionSystemWrapper.StaminaPotionCurrentTimmer;
      maxTimerCombatHUD      = _playerController.PotionSystemWrapper.StaminaMaxTimmer;
      

      if(_playerConfig.ItemStaminaPotion.Amount > 0)
      {
          if (currentTimerCombatHUD >= maxTimerCombatHUD)
              _guiController.EnablePotion(true, PlayerPotionSystem.PotionTypes.StaminaBuff);
      }
    }

    /// <summary>
    /// Unity calls this with false when the app returns to the foreground. If the combat is running
    /// and not already paused, any stage cinematic is skipped without a flash, and a pause is then
    /// scheduled.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
      if ((pause == false) && (_pause == false) && (_combatEnded == false))
      {
        SkipStage(false);

        if (_inputController.CanPause)
          StartCoroutine(deferedPause());
      }        
    }

    /// <summary>
    /// Waits slightly longer than one frame's delta time, so the pause happens after the skip's
    /// changes have taken effect.
    /// </summary>
    private IEnumerator deferedPause()
    {
        yield return new WaitForSeconds(Time.deltaTime*1.1f);
     
        PauseGame();
    }

    public bool IsNotPaused()
    {
      return !_combatEnded && _inputController.CanPause && !_pause;
    }

    /// <summary>
    /// back true calls PauseGame even while already paused, which toggles it back to running. back
    /// false only pauses, never resumes. Both are refused during stage transitions, after the
    /// combat ends, or when input does not allow pausing.
    /// </summary>
    public void BackKey(bool back)
    {
      if (back)
      {
        if ((!this._stageTransition) && (!this._combatEnded) && (this._inputController.CanPause))
        {
          this.PauseGame();
        }
      }
      else if ((!this._stageTransition) && (!this._combatEnded) && (this._inputController.CanPause) && (!this._pause))
      {
        this.PauseGame();
      }
    }

    /// <summary>
    /// Toggles pause. Pausing stops everything at once, then Update disables the camera 0.1 seconds
    /// later. Resuming re-enables the camera at once, and Update restarts the subsystems 0.1
    /// seconds later. A second call during the delay cancels the pending opposite action.
    /// </summary>
    public void PauseGame()
    {
      if (!this._pause)
      {
        this._pause = true;
              
        this._guiController.TogglePause(true);
        // Re-reads the main camera here so that the camera Update disables is the one currently
        // tagged main.
        this._mainCamera = Camera.main;
        this._pauseOverlayObject.SetActiveRecursively(true);
        this._pauseOverlay.EnableAllButtons();
        this._combatTime.Pause();
        this._enemyController.Pause();
        this._playerController.Pause();
        this._combatCameraController.Pause();
        this._textFbController.Pause();
        this._textFbController.Hide();
        this._guiController.Enable(false);

        if(_crowdController != null)
        this._crowdController.PauseCrowd(_pause);
        
        this._resumeCombatFlag = false;
        this._pauseCombatFlag = true;
        this._pauseDelayTimer = 0.1f;
      }
      else
      {
        this._pause = false;
        this._mainCamera.enabled = true;
        this._pauseCombatFlag = false;
        this._resumeCombatFlag = true;
        this._pauseDelayTimer = 0.1f;
      }
    }

    private void OnRestartFromPause()
    {
      // The actual Restart is deferred to Update, which waits until the HUD fade reports Idle.
      this._hudFade.FadeOut();
      this._restartFromPause = true;
    }

    private void OnRestartFromResult()
    {
      this._hudFade.FadeOut();
      this._restartFromResult = true;
    }

    /// <summary>
    /// Resets all combat flags and every subsystem in place without spawning new fighters.
    /// _invictus is cleared rather than restored, so a retried combat does not count as invictus.
    /// </summary>
    private void Restart()
    {
      this._invictus = false;
      this._pause = false;
      this._restartFromPause = false;
      this._restartFromResult = false;
      this._combatEnded = false;
      this._isCombatStarted = false;
      this._stageTransition = false;
      this._textFbController.Restart();
      this._effectsController.Restart();
      this._effectsController.Enable(true);
      this._combatTime.Restart();
      this._combatCameraController.Restart();
      this._guiController.Restart();
      this._inputController.Restart();
      AchievementsManager.Instance.ResetCombatValues();
      this._playerController.Restart();
      this._enemyController.Restart();
      this._resultWindowsController.Init(_tournament, _playerProfile.LevelsInfo, _playerProfile.CurrentLevel);
      this._pauseOverlay.InitBuyHelper();
      this._pauseOverlay.EnableAllButtons();
      this._pauseOverlayObject.SetActiveRecursively(false);
      this._mainCamera.enabled = true;
    }

    /// <summary>
    /// Entry point for the input skip event: records the skip, then skips with a long flash.
    /// </summary>
    public void SkipStage()
    {
      FlurryManager.Instance.PlayerSkipCutscene();
      this.SkipStage(true);
    }

    /// <summary>
    /// Ignored unless a stage transition is running and the combat has not ended. It stops all
    /// coroutines on this component, including the camera move and StageFinished, then applies
    /// their end state directly: the final camera, fighters forced idle, cinematics off and
    /// CombatStart.
    /// </summary>
    private void SkipStage(bool flash)
    {
      if (this._combatEnded || !this._stageTransition)
        return;
      this._stageTransition = false;
      if (flash)
        this._effectsController.LongFlash();
      this.StopCombatCoroutines();
      this._cameraController.JumpToTransform(this._finalCamera);
      this._guiController.HideCinematicsStrip();
      this._playerController.ForceIdle();
      this._enemyController.ForceIdle();
      this.SetCinematicsMode(false, false);
      this.CombatStart();
    }

    /// <summary>
    /// Starts a stage transition: it records the target camera for skips, sets the player's screen
    /// side and the light rotation, and jumps to the stage's start camera. A coroutine then moves
    /// the camera to the target after the hold time. For stages after the first, cinematics mode is
    /// entered only when both cameras are set; stage 0 on the first run is already in cinematics
    /// mode from Start.
    /// </summary>
    private void EnemyStageChanged(int currentStage, EnemyData.EnemyStageVariationData currentStageData)
    {
      this._stageTransition = true;
      this._finalCamera = currentStageData.CameraAndLight.StageCameraTo;
      this._playerController.PlayerScreenPosition = currentStageData.CameraAndLight.StageCameraTo.PlayerScreenPosition;
      this._directionalLight.transform.localEulerAngles = currentStageData.CameraAndLight.LightRotation;
      if (currentStage > 0)
      {
        if (currentStageData.CameraAndLight.StageCameraFrom != null && currentStageData.CameraAndLight.StageCameraTo != null)
          this.SetCinematicsMode(true, true);
      }
      else
      {
        if (currentStageData.CameraAndLight.StageCameraTo != null)
          this._combatCameraController.ExecuteIdle(IdleCameraBehaviour.IdleConfig.SLOW);
        if (!_firstRun)
          this.SetCinematicsMode(true, true);
      }
      this._combatCameraController.ExecuteSpecialStop();
      this._cameraController.JumpToTransform(currentStageData.CameraAndLight.StageCameraFrom);
      this.StartCoroutine(this.MoveToStageCombatCamera(currentStageData));
    }

    private IEnumerator MoveToStageCombatCamera(EnemyData.EnemyStageVariationData currentStageData)
    {
      yield return new WaitForSeconds(currentStageData.CameraAndLight.HoldCameraTime);
      this._cameraController.MoveToTransform(currentStageData.CameraAndLight.StageCameraTo, currentStageData.CameraAndLight.CamSpeed);
    }

    /// <summary>
    /// Raised by the player with the strip animation length: the strip is hidden now, and the
    /// transition ends once that time has passed.
    /// </summary>
    private void PrepareStageEnd(float cinematicsStripAnimTime)
    {
      this._guiController.CinematicsStrip(false, true);
      this.StartCoroutine(this.StageFinished(cinematicsStripAnimTime));
    }

    /// <summary>
    /// The normal, unskipped end of a stage transition; SkipStage stops this coroutine and performs
    /// the same steps itself.
    /// </summary>
    private IEnumerator StageFinished(float cinematicsStripAnimTime)
    {
      yield return new WaitForSeconds(cinematicsStripAnimTime);
      this._stageTransition = false;
      this.SetCinematicsMode(false, false);
      this.CombatStart();
    }

    /// <summary>
    /// Ends the combat and starts three coroutines at once: the camera move, the reward and results
    /// sequence, and the victory sound. The last two both wait ShowVictoryTextFeedbackTime.
    /// </summary>
    private void PlayerVictory(PlayerVictoryStageData victoryStageData)
    {
      this._directionalLight.transform.localEulerAngles = victoryStageData.LightRotation;
      this._combatEnded = true;
      this.SetCinematicsMode(true, false);
      this._combatCameraController.ExecuteSpecialStop();
      this._cameraController.JumpToTransform(victoryStageData.VictoryFromCamera);
      this.StartCoroutine(this.MoveToPlayerVictoryCamera(victoryStageData));
      this.StartCoroutine(this.ShowPlayerVictoryFeedback(victoryStageData));
      this.StartCoroutine(this.PlayVictorySFX(victoryStageData));
    }

    private IEnumerator MoveToPlayerVictoryCamera(PlayerVictoryStageData victoryStageData)
    {
      yield return new WaitForSeconds(victoryStageData.HoldCameraTime);
      this._cameraController.MoveToTransform(victoryStageData.VictoryToCamera, victoryStageData.CamSpeed);
    }

    /// <summary>
    /// The results sequence runs in this order: hide the HUD, compute and grant rewards, raise the
    /// end event, add the tournament reward if the tournament is complete, show the victory banner
    /// for 3 seconds, show the tournament banner for another 3 seconds if applicable, then open the
    /// result window and run the achievement checks.
    /// </summary>
    private IEnumerator ShowPlayerVictoryFeedback(PlayerVictoryStageData victoryStageData)
    {
      yield return new WaitForSeconds(victoryStageData.ShowVictoryTextFeedbackTime);
      this._guiController.CinematicsStrip(false, false);
      this._guiController.SetVisible(false);
      this._textFbController.Enable(false);

      RewardInfo rewardInfo = this.GetRewards(true);
      ResultVictoryData data = new ResultVictoryData();
      data.BaseSoftCurrencyReward = rewardInfo.BaseSc;
      data.BaseXpReward = rewardInfo.BaseXp;
      data.CrowdSoftCurrencyBonus = rewardInfo.CrowdSc;
      data.CrowdXpBonus = rewardInfo.CrowdXp;
      data.EquipmentSoftCurrencyBonus = rewardInfo.BonusSc;
      data.EquipmentXpBonus = rewardInfo.BonusXp;
      data.CrowdPerformance = rewardInfo.CrowdPerformanceFactor;
      data.FansSoftCurrencyBonus = 0;
      data.FansXpBonus = 0;
      data.Profile = this._playerProfile;
      // Current XP and soft currency are captured before the rewards are added below, so the
      // result window receives the values from before the reward.
      data.CurrentSc = this._playerProfile.CurrentSoftCurrency;
      data.CurrentXp = this._playerProfile.CurrentXp;
      data.ItemReward = null;
      data.LevelUpEvent = this.LevelUpCameraAdjust;

      // For example, base 50, crowd 60, equipment 10 and fans 0 give 120 XP, granted in one AddXP
      // call.
      int totalXp = data.BaseXpReward + data.CrowdXpBonus + data.EquipmentXpBonus + data.FansXpBonus;
      int totalSc = data.BaseSoftCurrencyReward + data.CrowdSoftCurrencyBonus + data.EquipmentSoftCurrencyBonus + data.FansSoftCurrencyBonus;
      this._playerProfile.AddXP(totalXp);
      this._playerProfile.AddSoftCurrency(totalSc);
      FlurryManager.Instance.CombatEndReward(totalXp, totalSc, true, this._invictus);
      if (EventOnCombatEnd != null)
        EventOnCombatEnd(true, this._invictus, false);

      // The tournament counts as complete when the first combat of its last tier is FINISHED or
      // INVICTUS. The same test is repeated further down to choose whether to show the tournament
      // banner.
      TournamentData.CombatData.CombatStatus lastCombatStatus = this._tournament.Tiers[this._tournament.Tiers.Length - 1].Combats[0].Status;
      if (lastCombatStatus == TournamentData.CombatData.CombatStatus.FINISHED || lastCombatStatus == TournamentData.CombatData.CombatStatus.INVICTUS)
      {
        // The tournament reward is scaled by the same decay factors as the combat reward and
        // truncated to int.
        int tournamentXp = (int) ((double) this._tournament.TournamentReward.XP * this._rewardDecayFactor.XpFactor);
        this._playerProfile.AddXP(tournamentXp);
        int tournamentSc = (int) ((double) this._tournament.TournamentReward.SoftCurrency * this._rewardDecayFactor.ScFactor);
        this._playerProfile.AddSoftCurrency(tournamentSc);
        ResultTournamentData resultTournament = new ResultTournamentData();
        resultTournament.CurrentXp = tournamentXp;
        resultTournament.CurrentSc = tournamentSc;
        data.ResultTournament = resultTournament;
        ItemData prizeItem = this._playerProfile.ValidatePrize(this._tournament.TournamentReward.Item);
        if (prizeItem != null)
        {
          this._playerProfile.AddRewardItem(prizeItem);
          data.ItemReward = prizeItem;
        }
        // Saved at once after the tournament prize is granted, rather than waiting for a later
        // save.
        GameManager.Instance.SaveImmediately();
        FlurryManager.Instance.TournamentEndReward(this._tournament, tournamentXp, tournamentSc, this._tournament.Invictus);
      }

      this._resultWindowsController.ShowVictoryFeedback(this._invictus, this._tournament);
      // Counts down with Time.deltaTime frame by frame; a result window restart fades and resets
      // without stopping this coroutine.
      float waitTime = 3f;
      while (waitTime > 0f)
      {
        waitTime -= Time.deltaTime;
        yield return null;
      }

      int lastTierIndex = this._tournament.Tiers.Length - 1;
      bool tournamentFinished = this._tournament.Tiers[lastTierIndex].Combats[0].Status == TournamentData.CombatData.CombatStatus.FINISHED
        || this._tournament.Tiers[lastTierIndex].Combats[0].Status == TournamentData.CombatData.CombatStatus.INVICTUS;
      if (tournamentFinished)
      {
        this._resultWindowsController.ShowTournamentVictoryFeedback(this._tournament.Invictus);
        waitTime = 3f;
        while (waitTime > 0f)
        {
          waitTime -= Time.deltaTime;
          yield return null;
        }
      }
      this._resultWindowsController.HideVictoryFeedback();
      if (tournamentFinished)
        this._resultWindowsController.HideTournamentVictoryFeedback();
      this._resultWindowsController.ShowResultVictoryWindow(data);
      AchievementsManager.Instance.CombatEnd(true, this._enemyController.EnemyDataWrapper.EnemyFightStyle.FightStyle, rewardInfo);
      AchievementsManager.Instance.TournamentEnd();
      AchievementsManager.Instance.TournamentGroupEnd();
      AchievementsManager.Instance.LeagueEnd();
      AchievementsManager.Instance.ShowAchievements();
    }

    /// <summary>
    /// Passed to the result window as LevelUpEvent: it flashes and jumps to the level-up camera of
    /// the first victory stage entry.
    /// </summary>
    private void LevelUpCameraAdjust()
    {
      this._effectsController.LongFlash();
      this._cameraController.JumpToTransform(this._playerController.PlayerCombatData.Victory.VictoryStageData[0].VictoryLevelUpCamera);
    }

    /// <summary>
    /// A loss clears the invictus flag and ends the combat; the loss sound plays at once if a clip
    /// is assigned.
    /// </summary>
    private void PlayerLost(PlayerLostStageData lostStageData)
    {
      this._directionalLight.transform.localEulerAngles = lostStageData.LightRotation;
      this._invictus = false;
      this._combatEnded = true;
      this.SetCinematicsMode(true, false);
      if (_sfxLose != null)
      {
        SoundManager.Instance.PlaySoundEffect(_sfxLose);
      }
      this.StartCoroutine(this.ShowPlayerLostFeedback(lostStageData));
    }

    /// <summary>
    /// The loss sequence is timed by the stage data: hold the camera, move it, wait, hide the HUD,
    /// then show the defeat banner for 3 seconds before computing rewards and opening the loss
    /// window.
    /// </summary>
    private IEnumerator ShowPlayerLostFeedback(PlayerLostStageData lostStageData)
    {
      yield return new WaitForSeconds(lostStageData.HoldCameraTime);
      this._cameraController.MoveToTransform(lostStageData.LostCamera, lostStageData.CamSpeed);
      yield return new WaitForSeconds(lostStageData.ShowLostTextFeedbackTime);
      this._guiController.CinematicsStrip(false, false);
      this._guiController.SetVisible(false);
      this._textFbController.Enable(false);
      this._resultWindowsController.ShowDefeatFeedback(this._tournament);
      float waitTime = 3f;
      while (waitTime > 0f)
      {
        waitTime -= Time.deltaTime;
        yield return null;
      }
      this._resultWindowsController.HideDefeatFeedback();
      RewardInfo rewardInfo = this.GetRewards(false);
      ResultDefeatData data = new ResultDefeatData();
      // The defeat window has no separate bonus rows, so base, crowd and equipment amounts are
      // summed into the base fields; for example 20 + 5 + 10 soft currency shows as 35.
      data.BaseSoftCurrencyReward = rewardInfo.BaseSc + rewardInfo.CrowdSc + rewardInfo.BonusSc;
      data.BaseXpReward = rewardInfo.BaseXp + rewardInfo.CrowdXp + rewardInfo.BonusXp;
      data.Profile = this._playerProfile;
      data.CurrentSc = this._playerProfile.CurrentSoftCurrency;
      data.CurrentXp = this._playerProfile.CurrentXp;
      this._playerProfile.AddXP(data.BaseXpReward);
      this._playerProfile.AddSoftCurrency(data.BaseSoftCurrencyReward);
      FlurryManager.Instance.CombatEndReward(data.BaseXpReward, data.BaseSoftCurrencyReward, false, false);
      if (EventOnCombatEnd != null)
        EventOnCombatEnd(false, false, false);

      this._resultWindowsController.ShowResultLoseWindow(data);

      AchievementsManager.Instance.CombatEnd(false, (_enemyController.EnemyDataWrapper.EnemyFightStyle).FightStyle, rewardInfo);

    }

    /// <summary>
    /// Only a Strong attack makes the player's life bar flash.
    /// </summary>
    private void PlayerHitPointsChanged(float currentHitPoints, float maxHitPoints,CombatEnums.AttackType attackType)
    {
      bool flash = false;
      if (attackType == CombatEnums.AttackType.Strong)
        flash = true;
      this._guiController.PlayerLifeBarChanged(currentHitPoints, maxHitPoints, flash);
    }

    private void EnemyHitPointsChanged(float currentHitPoints, float maxHitPoints,CombatEnums.AttackType attackType)
    {
      // A value equal to the maximum is treated as a fresh bar and re-initialised with the new
      // maximum instead of animating a change.
      if (currentHitPoints == maxHitPoints)
      {
        this._guiController.SetupEnemyEnergyBar(maxHitPoints);
      }
      else
      {
        bool flash = false;
        if (attackType == CombatEnums.AttackType.Strong)
          flash = true;
        this._guiController.EnemyLifeBarChanged(currentHitPoints, maxHitPoints, flash);
      }
    }

    /// <summary>
    /// Plays only when both victory clips are assigned. After the feedback delay it stops the final
    /// crowd chant, then picks the invictus clip if the combat is still marked invictus.
    /// </summary>
    private IEnumerator PlayVictorySFX(PlayerVictoryStageData victoryStageData)
    {
      if (_sfxVictory != null && _sfxVictoryInvictus != null)
      {
        yield return new WaitForSeconds(victoryStageData.ShowVictoryTextFeedbackTime);
        this.StopFinalCrowdChant();

        if (_invictus)
        {
          SoundManager.Instance.PlaySoundEffect(_sfxVictoryInvictus);
        }
        else
        {
          SoundManager.Instance.PlaySoundEffect(_sfxVictory);
        }
      }
      else
        yield return null;
    }
}
