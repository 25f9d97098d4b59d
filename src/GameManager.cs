/*
 * Runs the game's screen flow as a state machine and owns saving and loading. GotoState only
 * queues a target state. The next LateUpdate applies it, and OnStateChanged then either picks a
 * follow-up state or asks SceneManager to load that screen's scenes. When loading ends,
 * OnLevelWasLoaded calls OnEnterState, which finds the screen's controller and points its
 * callbacks back at handlers here that call GotoState again. LateUpdate also writes deferred saves
 * and turns gamepad, menu and back keys into combat or menu actions. Pause and resume timing, push
 * notifications and ad or review prompts on state entry are handled here as well.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Keys for the four sections under the save root. Save and Load must use the same keys, so
	/// renaming one stops existing save files from loading that section.
	/// </summary>
	private const string SAVE_TAG_PLAYER_PROFILE = "PlayerProfile";
    private const string SAVE_TAG_TOURNAMENT = "Tournament";
    private const string SAVE_TAG_TUTORIAL = "Tutorial";
    private const string SAVE_TAG_ACHIEVEMENTS = "Achievements";
    
    /// <summary>
    /// Scene-level managers and tables assigned in the inspector; Awake and the state handlers use
    /// them without null checks.
    /// </summary>
    public SceneManager _sceneManager;
    
    public LeagueManager _leagueManager;
	public TipManager _tipManager;
    public TutorialManager _tutorialManager;
    public AchievementsManager _achievementsManager;
    
    public LevelTable _levelTable;
	public PlayerStatsTable _playerStatsTable;
    
	/// <summary>
	/// Seconds the app must stay in the background before a resume outside combat asks AppManager
	/// to restart. The development value replaces it when Debug.isDebugBuild is true.
	/// </summary>
	public float _pauseRestartMinimumTime = 60.0f;
	public float _developmentPauseRestartMinimumTime = 10.0f;

	/// <summary>
	/// Deep-link target used when the store screen opens. Each store entry method sets at most one
	/// of the two and clears the other, and OnEnterState(STORE) passes both on.
	/// </summary>
	private string _storeInitialItemId = string.Empty;
	private string _storeInitialCategoryId = string.Empty;

    /// <summary>
    /// Time.realtimeSinceStartup captured when the app goes to the background, so it keeps counting
    /// while the game is paused.
    /// </summary>
    private float _pauseStartTime;

    /// <summary>
    /// Raw item lists from the inspector, wrapped into _itemDatabase in Awake; StoreDatabase is
    /// read through that database.
    /// </summary>
    public ItemDataList[] _itemDataList;
    private ItemDatabase _itemDatabase;
    
    /// <summary>
    /// Document loaded by NewGame, which Load also calls when no save file can be read.
    /// </summary>
    public SaveDocumentAsset _initialGameSave;

    /// <summary>
    /// Inspector pairing of a state with a clip; PlayStateTransitionSound plays the clip when that
    /// state is applied.
    /// </summary>
    [Serializable]
    public class StateTransitionSounds
    {
        public State _state;
        public AudioClip _onEnter;

        public State State
        {
            get
            {
                return _state;
            }
        }

        public AudioClip OnEnter
        {
            get
            {
                return _onEnter;
            }
        }
    }

    /// <summary>
    /// Searched in order and only the first entry whose state matches is played; a state with no
    /// entry plays nothing.
    /// </summary>
    public StateTransitionSounds[] _stateTransitionsSounds;

    public enum State
    {
        INTRO,
        RESUME_TOURNAMENT_CHECK,
        LEAGUE_SELECT,
        STORE,
        ENEMY_SELECT,
        PLAYER_STATUS,
        COMBAT,
        
    };

    private PlayerProfile _playerProfile;

	/// <summary>
	/// Applied, previous and queued states. _changeState starts true, so the first LateUpdate
	/// applies INTRO over INTRO: it plays INTRO's transition sound if one is configured and sets
	/// _previousState to INTRO.
	/// </summary>
	private State _currentState = State.INTRO;
	private State _previousState = State.INTRO;
	private State _nextState = State.INTRO;
	private bool _changeState = true;

	/// <summary>
	/// Set by Save and cleared by LateUpdate, so several Save calls in one frame produce a single
	/// write.
	/// </summary>
	private bool _savePending;
	
    /// <summary>
    /// Static and written each second by CheckForPhoneSlideStatus while it runs; LateUpdate reads
    /// it to decide whether gamepad buttons drive combat input.
    /// </summary>
    public static bool phoneControllerEnabled = false;
    
	public PlayerProfile PlayerProfile
	{
		get
		{
			return _playerProfile;
		}
	}
	
    public State CurrentState
    {
        get
        {
            return _currentState;
        }
    }

    /// <summary>
    /// Resolves the app's private directory through the Android activity once and caches it in
    /// dataPath; each later call only combines the cached directory with "savegame". The using
    /// blocks dispose each Java reference once its path string has been read.
    /// </summary>
    private static string SaveFilePath
    {
        get
        {
            if (dataPath == null)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject jdir = activity.Call<AndroidJavaObject>("getDir", "etc", 0))
                        {
                            dataPath = jdir.Call<string>("getPath");
                        }
                    }
                }
            }
            return System.IO.Path.Combine(dataPath, "savegame");
        }
    }

    private static string dataPath = null;
	
	static private GameManager _instance;
	/// <summary>
	/// Searches the loaded scenes again when the cached reference is null or points to a destroyed
	/// Unity object, which the bool conversion reports as false. It returns null if no GameManager
	/// exists.
	/// </summary>
	static public GameManager Instance
	{
		get
		{
			if ((_instance == null) || (!_instance))
			{
				_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Removes the push handler added in Awake, so the notification event no longer calls into a
	/// destroyed object.
	/// </summary>
	public void OnDestroy()
	{
        EtceteraManager.remoteNotificationReceived -= OnPushNotificationReceived;
	}

    public void Awake()
    {
        // Static setter, so the stat-to-power conversion applies to every ItemEquippable. It is
        // set before the item database is built from the inspector lists.
        ItemEquippable.StatToPower = _playerStatsTable.StatToPower;
        
        _itemDatabase = new ItemDatabase(_itemDataList);
        
        // Assignment replaces any earlier handler, so only this manager fills in the loading
        // screen.
        _sceneManager.EventPrepareLoading = PrepareLoading;

        // The profile must exist before Load, because Load and NewGame write the saved sections
        // into it and into the other managers.
        _playerProfile = new PlayerProfile("Profile01", _levelTable, _playerStatsTable);
        
        // State can be overriden when loading the save
        Load();
        Console.WriteLine("GPU NAME: " + SystemInfo.graphicsDeviceName);
        // Every branch turns antialiasing off. Android devices whose GPU name is in the list get
        // the same shader LOD cap as non-Android platforms, and other Android devices get the
        // lower cap. iPhone keeps its existing settings.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
			    break;
            case RuntimePlatform.Android:
                    switch(SystemInfo.graphicsDeviceName)
                    {
                    	case "PowerVR SGX 543":
                        case "PowerVR SGX 540":
                        case "Mali-400 MP":
                        case "Adreno (TM) 220":
                        case "Adreno 220":
                        case "ULP GeForce":
                        case "NVIDIA Tegra":
                            Shader.globalMaximumLOD = 450;
                            QualitySettings.antiAliasing = 0;
                            break;
                        default:
                            Shader.globalMaximumLOD = 350;
                            QualitySettings.antiAliasing = 0;
                            break;
                    }
                    break;
                    
            default:
                Shader.globalMaximumLOD = 450;
                QualitySettings.antiAliasing = 0;
                break;
        }
        
        XperiaConfigInit();
        
        // Init store manager.        
        BuyHelperFactory.Instance.Init(_playerProfile, StoreDatabase);

        EtceteraManager.remoteNotificationReceived += OnPushNotificationReceived;
    }
    
    /// <summary>
    /// Waits one frame before starting. On iPhone, when GameCenter is available but the player is
    /// not signed in, StartGame is left to whichever authentication callback fires. In every other
    /// case the game starts right away.
    /// </summary>
    public IEnumerator Start()
    {
        yield return null;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (GameCenterControl.Instance.IsGameCenterAvailable()
                && !GameCenterControl.Instance.IsAuthenticated())
            {
                GameCenterControl.Instance.Authenticate();
                GameCenterControl.Instance.PlayerAuthenticated += PlayerAuthenticated;
                GameCenterControl.Instance.PlayerFailedToAuthenticate += PlayerFailedToAuthenticate;
            }
            else
            {
                StartGame();
            }
        }
        else
        {
            StartGame();
        }
    }
        
    /// <summary>
    /// Both callbacks unsubscribe both handlers, so a later authentication event cannot start the
    /// game a second time.
    /// </summary>
    public void PlayerAuthenticated()
    {
        Console.WriteLine("GameCenter LocalUser Authentication Successful.");

        GameCenterControl.Instance.PlayerAuthenticated -= PlayerAuthenticated;
        GameCenterControl.Instance.PlayerFailedToAuthenticate -= PlayerFailedToAuthenticate;
        
        StartGame();
    }
    
    public void PlayerFailedToAuthenticate(string error)
    {
        Console.WriteLine("GameCenter LocalUser Authentication Fail.");

        GameCenterControl.Instance.PlayerAuthenticated -= PlayerAuthenticated;
        GameCenterControl.Instance.PlayerFailedToAuthenticate -= PlayerFailedToAuthenticate;
        
        StartGame();
    }
    
    private void StartGame()
    {        
        // RESUME_TOURNAMENT_CHECK loads no scene; OnStateChanged uses it only to choose the first
        // real screen.
        GameManager.Instance.GotoState(GameManager.State.RESUME_TOURNAMENT_CHECK);
    }

    /// <summary>
    /// Unity calls this once per loaded scene, and a transition may load an arena scene together
    /// with the screen scene. Waiting until SceneManager reports loading finished makes
    /// OnEnterState run once per transition, with every scene's objects present.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        // Only process the state when all scenes are loaded
        if (!_sceneManager.IsLoadingScene())
        {
            OnEnterState(_currentState);
        }
    }

    #region Xperia Play

    public bool IsXperiaPlay
    {
        get
        {
            return _isXperiaPlay;
        }
    }

    private bool _isXperiaPlay;

    /// <summary>
    /// Caches the activity's Configuration object in the static currentConfig. It then sets
    /// _isXperiaPlay from two substrings of the device model and starts the slide polling coroutine
    /// only when that check passes.
    /// </summary>
    private void XperiaConfigInit()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentConfig = activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");
            }
        }
        
        _isXperiaPlay = SystemInfo.deviceModel.Contains("Sony Ericsson") && (SystemInfo.deviceModel.Contains("R800") || SystemInfo.deviceModel.Contains("Z1i"));
        
        if (IsXperiaPlay)
        {
            StartCoroutine(CheckForPhoneSlideStatus());
        }
    }
    
    static private AndroidJavaObject currentConfig;
    
    /// <summary>
    /// navCapabilities is read once and not again, so the loop either never runs or runs every
    /// second for as long as the coroutine lives. Inside, a navigationHidden value of 2 or 0 turns
    /// the controller off and any other value turns it on, keeping both static flags equal.
    /// </summary>
    private IEnumerator CheckForPhoneSlideStatus()
    {
        int navCapabilities = currentConfig.Get<int>("navigation");
        while ((navCapabilities & 2) > 0)
        {
            var nav = currentConfig.Get<int>("navigationHidden");
            if (nav == 2 || nav == 0)
            {
                phoneControllerEnabled = false;
                UIManager.phoneControllerEnabled = false;
            }
            else
            {
                phoneControllerEnabled = true;
                UIManager.phoneControllerEnabled = true;
            }
           
           yield return new WaitForSeconds(1.0f);    
        }        
    }
	
	/// <summary>
	/// Returns early when no object named CombatController exists. Each of the four action
	/// indicators shows only when phoneController is true, the player controller can currently do
	/// that action and the GUI has it enabled. The three face-button indicators depend on
	/// phoneController alone.
	/// </summary>
	public void IndicateUpdate(bool phoneController)
    {
        GameObject combat = GameObject.Find("CombatController");
        if (combat == null)
        {
            return;
        }

        CombatController cbat = combat.GetComponent<CombatController>();
        InputController ipt = cbat.InputControllerWrapper;
        GuiController gui = ipt.getGuiController();

        // gamepad
        cbat.DodgeLeftIndicator.GetComponent<MeshRenderer>().enabled = phoneController && 
            cbat.PlayerControllerWrapper.CanHandleDodge && gui._isDodgeLeftEnabled;
        cbat.DodgeRightIndicator.GetComponent<MeshRenderer>().enabled = phoneController && 
            cbat.PlayerControllerWrapper.CanHandleDodge && gui._isDodgeRightEnabled;
        cbat.SpecialIndicator.GetComponent<MeshRenderer>().enabled = phoneController && 
            cbat.PlayerControllerWrapper.CanHandleSpecialAttack && gui._isSpecialAttackEnabled;
        cbat.BlockButtonIndicator.GetComponent<MeshRenderer>().enabled = phoneController && 
            cbat.PlayerControllerWrapper.CanHandleBlock && gui._isBlockEnabled;
        cbat.TriangleButtonIndicator.GetComponent<MeshRenderer>().enabled = phoneController;
        cbat.SquareButtonIndicator.GetComponent<MeshRenderer>().enabled = phoneController;
        cbat.CircleButtonIndicator.GetComponent<MeshRenderer>().enabled = phoneController;
    }

    /// <summary>
    /// Overwritten in LateUpdate with the current phoneControllerEnabled just before the indicators
    /// are refreshed.
    /// </summary>
    protected bool phoneControllerPrevious = true;    
	#endregion
    
    /// <summary>
    /// Applies a queued state first, then a pending save, then per-frame input. A GotoState issued
    /// while the state is being applied here is only picked up next frame.
    /// </summary>
    private void LateUpdate()
	{
		if (_changeState)
		{
			_changeState = false;
			_previousState = _currentState;
			_currentState = _nextState; 
			OnStateChanged(_currentState);
		}
		if (_savePending)
		{
			_savePending = false;
			SaveImmediately();
		}
		
        CombatController combat = null;
        GameObject go = GameObject.Find("CombatController");
        
        if (go != null)
        {
            combat = go.GetComponent<CombatController>();
        }
        
        // Combat input is handled only once scene loading has ended and a CombatController object
        // is present.
        bool combatLoaded = (!_sceneManager.IsLoadingScene() && combat != null);
        
		if(combatLoaded)
		{
			// xperia play slider mode
            if (_currentState == State.COMBAT)
            {
                // pause button visibility
                if (combat.IsNotPaused())
                {
                    // When unpaused, the cursor button is hidden and the cursor reset. When
                    // paused, it is shown only after the tutorial is over, so a pause during the
                    // tutorial changes neither.
                    combat._cursorbutton.GetComponent<MeshRenderer>().enabled = false;
                    UIManager.ResetCursor();
                }
                else if (TutorialManager.TutorialIsOver)
                {
                    combat._cursorbutton.GetComponent<MeshRenderer>().enabled = true;
                    UIManager.UpdateXPeriaButtonCursor(combat._cursorbutton);
                }
                
                // The assignment runs first, so phoneControllerPrevious and the indicators both
                // get this frame's controller flag.
                IndicateUpdate(phoneControllerPrevious = phoneControllerEnabled); // indicators visibility                
            }

			// input controller control
			if (phoneControllerEnabled && _currentState == State.COMBAT)
            {
                // *** draw button INPUT
                if (Input.GetKeyDown("joystick button 1"))
                {
                    // The else-if chain forwards at most one key edge per frame, in this order:
                    // button 1 dodge left, button 3 dodge right, button 0 block, button 2 special,
                    // Pause potion menu, Return pause. Each sends true on press and false on
                    // release.
                    combat.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Left, true);
                }
                else if (Input.GetKeyUp("joystick button 1"))
                {
                    combat.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Left, false);
                }
                else if (Input.GetKeyDown("joystick button 3"))
                {
                    combat.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Right, true);
                }
                else if (Input.GetKeyUp("joystick button 3"))
                {
                    combat.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Right, false);
                }
                else if (Input.GetKeyDown("joystick button 0"))
                {
                    combat.InputControllerWrapper.BlockPressed(true);
                }
                else if (Input.GetKeyUp("joystick button 0"))
                {
                    combat.InputControllerWrapper.BlockPressed(false);
                }
                else if (Input.GetKeyDown("joystick button 2"))
                {
                    combat.InputControllerWrapper.SpecialAttack(true);
                }
                else if (Input.GetKeyUp("joystick button 2"))
                {
                    combat.InputControllerWrapper.SpecialAttack(false);
                }
                else if (Input.GetKeyDown(KeyCode.Pause))
                {
                    combat.InputControllerWrapper.PotionMenu(true);
                }
                else if (Input.GetKeyUp(KeyCode.Pause))
                {
                    combat.InputControllerWrapper.PotionMenu(false);
                }
                else if (Input.GetKeyDown(KeyCode.Return))
                {
                    combat.InputControllerWrapper.Pause(true);
                }
                else if (Input.GetKeyUp(KeyCode.Return))
                {
                    combat.InputControllerWrapper.Pause(false);
                }
            }            
		}
        // Menu key release outside loading sends BackKey(false) to combat. The Escape handling
        // below runs only in frames where this condition is false.
        if(Input.GetKeyUp(KeyCode.Menu) && !_sceneManager.IsLoadingScene())
        {
            if (_currentState == State.COMBAT && (combat != null))
            {
                combat.BackKey(false);
            }
        }
		else
		{
	        // The loop body always ends in break, so it runs at most once per frame. The breaks
	        // only let a closed popup skip the per-state handling.
	        while((Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp("joystick button 3")) && !_sceneManager.IsLoadingScene())
	        {
	        	// Let Popup close itself
	        	if (PopupManager.Instance.TryCloseCurrent())
	        	{
					break;
	        	}
	        	
	            switch (_currentState)
	            {              
	                case State.STORE:
	                    // Assumes a StoreController object exists whenever the state is STORE.
	                    StoreController store = GameObject.Find("StoreController").GetComponent<StoreController>();
	                    store.BackKey();
	                    break;
	                case State.ENEMY_SELECT:
	                    GameObject sel = GameObject.Find("EnemySelectionController");
	                    if (sel != null)
	                    {
	                        var enemySelection = sel.GetComponent<EnemySelectionController>();
	                        var panel = enemySelection._optionsPanel;
	                        
	                        // An open options panel takes the back key first. Otherwise all
	                        // windows close and a quit confirmation opens, with QuitConfirmed and
	                        // QuitNotConfirmed subscribed for that popup.
	                        if (panel.active)
	                        {
	                            panel.GetComponent<OptionsController>().BackKey();
	                        }
	                        else 
	                        {
                                WindowManager.Instance.CloseAllWindows();
                                PopupManager.Instance.EventPopupConfirmed += QuitConfirmed;
                                PopupManager.Instance.EventPopupNotConfirmed += QuitNotConfirmed;
                                PopupManager.Instance.ShowConfirmationPopup("Quit","Are you sure?", PopupManager.PopupType.Big, "Yes", "No");
                                PopupManager.Instance.BringToTop();
                            }
	                    }
	                    break;
	                case State.LEAGUE_SELECT:
	                    LeagueMenuController leagueMenu = GameObject.Find("LeagueMenu").GetComponent<LeagueMenuController>();
	                    // An open elite window is closed on the first back press and the quit
	                    // confirmation comes only on the next one.
	                    if (leagueMenu.EliteWindowShowed)
	                    {
	                        WindowManager.Instance.CloseAllWindows();
	                        leagueMenu.EliteWindowShowed = false;
	                    }
	                    else
	                    {
	                        WindowManager.Instance.CloseAllWindows();
                            PopupManager.Instance.EventPopupConfirmed += QuitConfirmed;
                            PopupManager.Instance.EventPopupNotConfirmed += QuitNotConfirmed;
                            PopupManager.Instance.ShowConfirmationPopup("Quit","Are you sure?", PopupManager.PopupType.Big, "Yes", "No");
                            PopupManager.Instance.BringToTop();
	                    }
	                    break;
	                case State.PLAYER_STATUS:
	                    StatsController stats = GameObject.Find("StatsController").GetComponent<StatsController>();
	                    stats.Back();
	                    break;
	                case State.COMBAT:
				        if (combat != null)
				        {
        				    GameObject optionsObject = combat._pauseOverlay._optionsObject;
				            OptionsController options = optionsObject.GetComponentInChildren<OptionsController>();
				            // Options open: the options panel handles back. Escape, or any back
				            // key while paused: combat.BackKey(true). Only the gamepad button
				            // while unpaused during a stage transition skips the stage. Releasing
				            // joystick button 3 in controller mode also reaches the dodge-right
				            // release above in the same frame.
				            if (options != null && optionsObject.active)
				            {
				                options.BackKey();
				                } 
				            else if (Input.GetKeyUp(KeyCode.Escape) || !combat.IsNotPaused())
				            {
				                combat.BackKey(true);
                            }
                            else if (combat._stageTransition && Input.GetKeyUp("joystick button 3"))
                            {
                                combat.SkipStage();
                            }
				        }
				        break;
	            }
	            break;
	        }
		}
    }
    
    /// <summary>
    /// Both handlers remove both subscriptions, so a later confirmation popup cannot trigger a
    /// quit. AppManager.Quit runs only on confirmation.
    /// </summary>
    private void QuitNotConfirmed()
    {
	    PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
	    PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
    }
    
    private void QuitConfirmed()
    {
	    PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
	    PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
	    AppManager.Instance.Quit();
    }
    
    private void OnApplicationEvent(string message)
    {
        // Only the exact message "EnterForeground" is handled, and combat is never restarted from
        // here.
        if (message == "EnterForeground")
        {
	        if (_currentState != State.COMBAT && AppManager.Instance != null)
	        {
				AppManager.Instance.RestartIfNeeded();
	        }
        }
    }
    
    /// <summary>
    /// Unity passes true when the app goes to the background and false when it resumes. The
    /// TapjoyAndroid point request is made only on resume, and only once
    /// TapjoyManagerWrapper.tapjoyInit is set.
    /// </summary>
    private void OnApplicationPause(bool paused) 
    {     
        Debug.Log("[TJ] GameManager.OnApplicationPause paused=" + paused + " TapjoyManagerWrapper.tapjoyInit=" + TapjoyManagerWrapper.tapjoyInit);
        ApplicationStateChanged(paused);
        if (!paused && TapjoyManagerWrapper.tapjoyInit)
        {
            Debug.Log("[TJ] calling Tapjoy getpoints()");        
            TapjoyAndroid.getTapPoints();            
        }
    }
    
    /// <summary>
    /// Example: background at 100 s, resume at 170 s in a release build gives 70 &gt; 60, so
    /// RestartIfNeeded is called. A gap of exactly 60 s does not restart because the test is
    /// strict. During combat the time is still recorded but no restart is requested.
    /// </summary>
    private void ApplicationStateChanged(bool enterBackround)
    {
		if (enterBackround)
		{
			_pauseStartTime = Time.realtimeSinceStartup;
        }
		else
		{
		    // do not restart during combat, let user finish
		    if (_currentState != State.COMBAT)
		    {
				float minimumTimeToRestart = Debug.isDebugBuild ? _developmentPauseRestartMinimumTime : _pauseRestartMinimumTime;
				
				if ((Time.realtimeSinceStartup - _pauseStartTime > minimumTimeToRestart) && AppManager.Instance != null)
		        {
					 AppManager.Instance.RestartIfNeeded();
		        }
            }
		}
    }
    
    /// <summary>
    /// Calls are dropped while SceneManager is not ready to load or when the target equals the
    /// applied state. Several accepted calls before LateUpdate leave only the last target queued.
    /// </summary>
    public void GotoState(State state)
	{
		if (_sceneManager.ReadyToLoadScene())
		{
			if (_currentState != state)
			{
				_nextState = state;
				_changeState = true;
			}
		}
	}
    
    /// <summary>
    /// RESUME_TOURNAMENT_CHECK picks the first screen. On first play, HP is reset to base,
    /// tournament 0/0/0 is selected and combat starts. With an unfinished tournament, enemy
    /// selection opens and HP is kept. Otherwise HP is reset and the league menu opens. The other
    /// states only start their scene load, and OnEnterState finishes the setup after loading.
    /// </summary>
    private void OnStateChanged(State state)
    {
        PlayStateTransitionSound(state);
        switch (state)
        {
            case State.INTRO:
                break;
            case State.RESUME_TOURNAMENT_CHECK:
                // If is the very first time the user plays, start the first tournament
                if (_tutorialManager.FirstPlay)
                {
                    _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
                    _leagueManager.OnTournamentSelection(0, 0, 0);
                    GotoState(State.COMBAT);
                }
                else if (_leagueManager.IsUnfinishedTournament())
                {
                    GotoState(State.ENEMY_SELECT);
                }
                else
                {
                    _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
                    GotoState(State.LEAGUE_SELECT);
                }
                break;
            case State.LEAGUE_SELECT:
                // Only the league menu keeps the current scene loaded. Enemy selection and combat
                // also load the current tier's arena scene, and combat alone uses the full loading
                // indication.
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.DONT_UNLOAD_CURRENT, "leagueMenuScene", new string[] { });
                break;
            case State.ENEMY_SELECT:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "enemySelectionScene", new string[] { _leagueManager.GetCurrentTier().Arena.Scene });
                break;
            case State.COMBAT:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.FULL_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "combatScene", new string[] { _leagueManager.GetCurrentTier().Arena.Scene });
                break;
            case State.STORE:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "storeScene", new string[] { });
                break;
            case State.PLAYER_STATUS:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "statsScene", new string[] { });
                break;
        }
    }
    
    /// <summary>
    /// True from launch until HandlePlayHaven handles the first state other than INTRO;
    /// PlayHavenCaseLaunch depends on it.
    /// </summary>
    private bool _launch = true;

    /// <summary>
    /// Invoked last in OnEnterState, after the screen controller is set up and HandlePlayHaven has
    /// run.
    /// </summary>
    public Action<State> EventOnEnterState;
    
    /// <summary>
    /// Each screen state closes all windows and sets the popup delegate fields to null, which drops
    /// every handler, including pending quit confirmations. It then finds the screen's controller
    /// by object name and wires its callbacks. RESUME_TOURNAMENT_CHECK has no case.
    /// </summary>
    private void OnEnterState(State state)
    {
        // Some states do not have to be triggered
        switch (state)
        {
            case State.INTRO:
				break;
            case State.LEAGUE_SELECT:
				WindowManager.Instance.CloseAllWindows();
   				PopupManager.Instance.EventPopupConfirmed = null;
               	PopupManager.Instance.EventPopupNotConfirmed = null;
               	PopupManager.Instance.EventPopupClosed = null;
				// The tournament is reset before the immediate save, so the file on disk already
				// holds the reset tournament when the menu appears.
				_leagueManager.ResetCurrentTournament();
				SaveImmediately();
                LeagueMenuController leagueMenu = GameObject.Find("LeagueMenu").GetComponent<LeagueMenuController>();                
                leagueMenu.Init(_leagueManager.GetLeagues(), _leagueManager.CurrentLeagueIndex, _playerProfile);              
                leagueMenu.OnTournamentSelectionDelegate = OnTournamentSelection;
                SoundManager.Instance.PlayBGM("BGM_LEAGUE_SELECTION", 0.7f);
                break;
            case State.ENEMY_SELECT:
				WindowManager.Instance.CloseAllWindows();
   				PopupManager.Instance.EventPopupConfirmed = null;
               	PopupManager.Instance.EventPopupNotConfirmed = null;
               	PopupManager.Instance.EventPopupClosed = null;
				// Reset before Init so the controller is built from the league manager's updated
				// state.
				_leagueManager.ResetTournamentEnd();
                EnemySelectionController combatSelController = GameObject.Find("EnemySelectionController").GetComponent<EnemySelectionController>();
                combatSelController.Init(_playerProfile, _leagueManager.GetCurrentTier(), _leagueManager.GetTournamentProgression());
                combatSelController.EventOnCombatSelected = OnCombatSelected;
                combatSelController.EventGoToItemInStore = GoToItemInStore;
                combatSelController.EventGoToCategoryInStore = GoToCategoryInStore;
                combatSelController.EventGoToLeagueMenu = OnGoToLeagueMenu;
                SoundManager.Instance.PlayBGM("BGM_ENEMY_SELECTION", 0.7f);
                break;
            case State.COMBAT:
                WindowManager.Instance.CloseAllWindows();
                PopupManager.Instance.EventPopupConfirmed = null;
                PopupManager.Instance.EventPopupNotConfirmed = null;
                PopupManager.Instance.EventPopupClosed = null;
                CombatController combatController = GameObject.Find("CombatController").GetComponent<CombatController>();
                // The callbacks are assigned before Init, and the achievements' per-combat values
                // are reset on every combat entry.
                combatController.EventOnCombatEnd = OnCombatEnd;
                combatController.EventOnGoToEnemySelection = OnGoToEnemySelection;
                combatController.EventOnGoToLeagueMenu = OnGoToLeagueMenu;
                combatController.EventOnGoToStatsMenu = OnGoToStats;
                combatController.Init(_playerProfile, _leagueManager.GetCombatData(), _leagueManager.GetCurrentTournament(), _leagueManager.GetRewardFactor());
                _achievementsManager.ResetCombatValues();
                SoundManager.Instance.PlayBGM("BGM_GAMEPLAY", 0.7f);
                break;
            case State.STORE:
				WindowManager.Instance.CloseAllWindows();
   				PopupManager.Instance.EventPopupConfirmed = null;
               	PopupManager.Instance.EventPopupNotConfirmed = null;
               	PopupManager.Instance.EventPopupClosed = null;
                StoreController storeController = GameObject.Find("StoreController").GetComponent<StoreController>();
                storeController.EventGoToLeagueMenu = OnGoToLeagueMenu;
                storeController.EventGoToEnemySelection = OnGoToEnemySelection;
                storeController.EventPlayerStats = OnGoToStats;
                // Both deep-link setters run on every store entry, receiving empty strings when no
                // target was chosen.
                storeController.Init(_playerProfile, StoreDatabase, _leagueManager.GetCurrentLeague().LeagueMenuBackground, _leagueManager.TournamentEnd);
		        storeController.SetInitialItem(_storeInitialItemId);
		        storeController.SetInitialCategory(_storeInitialCategoryId);
                break;
            case State.PLAYER_STATUS:
				WindowManager.Instance.CloseAllWindows();
   				PopupManager.Instance.EventPopupConfirmed = null;
               	PopupManager.Instance.EventPopupNotConfirmed = null;
               	PopupManager.Instance.EventPopupClosed = null;
                StatsController statsController = GameObject.Find("StatsController").GetComponent<StatsController>();
                statsController.EventGoToLeagueMenu = OnGoToLeagueMenu;
                statsController.EventGoToEnemySelection = OnGoToEnemySelection;
                statsController.EventOnGoToStore = GoToStore;
				statsController.EventGoToItemInStore = GoToItemInStore;
                statsController.Init(_playerProfile, _leagueManager.GetCurrentLeague().StatsMenuBackground, _leagueManager.GetCurrentLeague().LeagueEnvironmentMap, _leagueManager.TournamentEnd);
                break;
        }
        HandlePlayHaven(state);
        if (EventOnEnterState != null)
        {
            EventOnEnterState(state);
        }
    }

    private void OnGoToStats()
    {
        GotoState(State.PLAYER_STATUS);
    }
    
    private bool _fromDefeat;
    
    /// <summary>
    /// Potion flags clear after every fight. A win stores the current HP as StartingHp; a loss or
    /// quit puts HP back to that value. Example: win with 50 HP sets StartingHp to 50, then a loss
    /// at 10 HP restores 50. Both outcomes save immediately, but the state does not change here.
    /// </summary>
    private void OnCombatEnd(bool victory, bool invictus, bool quit)
    {
        _playerProfile.StaminaPotionUsed = false;
        _playerProfile.AttackPotionUsed = false;
        
        if (victory)
        {
            _playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.Hp;
            _leagueManager.CombatVictory(invictus);
            _tutorialManager.CombatEnd(victory, invictus);
            SaveImmediately();
        }
        else
        {
            _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.StartingHp;
            _leagueManager.CombatDefeat();
            
            if(quit)
            {
                _leagueManager.ResetCurrentTournament();
            }
            
            _tutorialManager.CombatEnd(victory, invictus);

            // Counts tutorial defeats for PlayHavenCase2Defeats, and _fromDefeat lets that prompt
            // fire on the next state entry.
            if (_leagueManager.IsInTutorial)
            {
                _playerProfile.TimesDefeatedOnTutorial++;
            }
            _fromDefeat = true;
            SaveImmediately();
        }
    }
    
    private void OnGoToEnemySelection()
    {
        GotoState(State.ENEMY_SELECT);
    }

    private void OnGoToLeagueMenu()
    {
        GotoState(State.LEAGUE_SELECT);
    }
    
    /// <summary>
    /// Called by the league menu; the tournament is recorded before the state is queued, so enemy
    /// selection initialises with it.
    /// </summary>
    private void OnTournamentSelection(int tournamentIndex, int leagueIndex, int setIndex)
    {
        _leagueManager.OnTournamentSelection(tournamentIndex, leagueIndex, setIndex);
        GotoState(State.ENEMY_SELECT);
    }

    private void OnCombatSelected(int combatIndex)
    {
        _leagueManager.OnCombatSelected(combatIndex);
        GotoState(State.COMBAT);
    }
    
    /// <summary>
    /// SceneManager passes the loading screen object; a tip is generated only when that object has
    /// a LoadingTip component.
    /// </summary>
    private void PrepareLoading(GameObject loading)
    {
        LoadingTip loadingTip = loading.GetComponent<LoadingTip>();
        if (loadingTip)
        {
            TipManager.Tip tip = _tipManager.GenerateLoadingTip();
            loadingTip.SetTip(tip.Title, tip.Text);
        }
    }
    
    /// <summary>
    /// _previousState is the state applied just before the current one, updated on each LateUpdate
    /// transition.
    /// </summary>
    private void BackToPreviousState()
    {
        GotoState(_previousState);
    }

    /// <summary>
    /// Opens the store with no item or category pre-selected.
    /// </summary>
    private void GoToStore()
	{
		_storeInitialItemId = string.Empty;
		_storeInitialCategoryId = string.Empty;
		
        GotoState(State.STORE);
    }

	private void GoToItemInStore(string initialItemId)
	{
		_storeInitialItemId = initialItemId;
		_storeInitialCategoryId = string.Empty;
        GotoState(State.STORE);
    }

	private void GoToCategoryInStore(string initialCategoryId)
	{
		_storeInitialItemId = string.Empty;
		_storeInitialCategoryId = initialCategoryId;
        GotoState(State.STORE);
    }

    public void SetStoreFilter(int filter)
	{	
		
	}
	
	public PlayerStatsTable PlayerStatsTable
	{
		get
		{
			return _playerStatsTable;
		}
	}
	
	public ItemDatabase ItemDatabase
	{
		get
		{
			return _itemDatabase;
		}
	}

	/// <summary>
	/// Reads through _itemDatabase, so it is usable only after Awake has built the database.
	/// </summary>
	public StoreDatabase StoreDatabase
	{
		get
		{
			return _itemDatabase.StoreDatabase;
		}
	}

	public State PreviousState
	{
		get
		{
			return _previousState;
		}
	}
	
    // Save stuff

    [ContextMenu("New Game")]
    public void NewGame()
    {
        // Loads the inspector document into the live managers without writing it to disk.
        Debug.Log("Loading Initial save");
        SaveDocument doc = _initialGameSave.Document;
        Load(doc.Root, doc);
    }

    public void Save()
    {
        // Deferred to the next LateUpdate; call SaveImmediately when the file must be written
        // before continuing.
        _savePending = true;
    }

    [ContextMenu("Save Game")]
    public bool SaveImmediately()
    {
        // Builds a new version 0 document on each call and returns whether SaveDocument.Save wrote
        // it to SaveFilePath.
        SaveDocument doc = new SaveDocument();
        doc.Version = 0;
        Save(doc.Root, doc);
        if (doc.Save(SaveFilePath))
        {
            return true;
        }

        return false;
    }

    [ContextMenu("Load Save Game")]
    public bool Load()
    {
        // A null document falls back to the initial save, so false means the starting data was
        // loaded instead.
        SaveDocument doc = SaveDocument.Load(SaveFilePath);
        if (doc != null)
        {
            Load(doc.Root, doc);
            return true;
        }
        
        NewGame();
        return false;
    }

    /// <summary>
    /// Each manager writes into its own child object under its tag, in the same order Load reads
    /// them back.
    /// </summary>
    protected void Save(SaveObject saveObject, SaveDocument document)
    {
        SaveObject profile = new SaveObject();
        _playerProfile.Save(profile, document);
        saveObject[SAVE_TAG_PLAYER_PROFILE] = profile;

        SaveObject tournament = new SaveObject();
        _leagueManager.Save(tournament, document);
        saveObject[SAVE_TAG_TOURNAMENT] = tournament;
        
        SaveObject tutorial = new SaveObject();
        _tutorialManager.Save(tutorial, document);
        saveObject[SAVE_TAG_TUTORIAL] = tutorial;

        SaveObject achievements = new SaveObject();
        _achievementsManager.Save(achievements, document);
        saveObject[SAVE_TAG_ACHIEVEMENTS] = achievements;
    }

    protected void Load(SaveObject saveObject, SaveDocument document)
    {
        // Each section is cast with as, so a missing or differently typed entry reaches that
        // manager's Load as null.
        _playerProfile.Load(saveObject[SAVE_TAG_PLAYER_PROFILE] as SaveObject, document);
        _leagueManager.Load(saveObject[SAVE_TAG_TOURNAMENT] as SaveObject, document);
        _tutorialManager.Load(saveObject[SAVE_TAG_TUTORIAL] as SaveObject, document);
        _achievementsManager.Load(saveObject[SAVE_TAG_ACHIEVEMENTS] as SaveObject, document);
    }
    
    private void PlayStateTransitionSound(State state)
    {
         // Plays only the first matching entry; _stateTransitionsSounds must be assigned, because
         // it is iterated without a null check.
         foreach (StateTransitionSounds sound in _stateTransitionsSounds)
         {
             if (sound._state == state)
             {
                SoundManager.Instance.PlaySoundEffect(sound.OnEnter);
                break;
             }
         }
    }

    /// <summary>
    /// Shows at most one prompt per state entry, checking the review request first on the league
    /// menu. Every state except INTRO clears _launch, and every call clears _fromDefeat, so the
    /// defeat prompt can only fire on the first state entered after a loss.
    /// </summary>
    private void HandlePlayHaven(State state)
    {
        switch (state)
        {
            case State.INTRO:
                _launch = true;
                break;
            case State.LEAGUE_SELECT:
                if (RequestReviewCondition())
                {
                    EtceteraManagerWrapper.Instance.ShowReviewRequest();
                }
                else if (PlayHavenCaseEndOfTournament())
                {
                    PlayhavenManager.Instance.ShowOnTournamentEnd(true);
                }
                else if (PlayHavenCase2Defeats())
                {
                    PlayhavenManager.Instance.ShowOnTutorialDefeats(true);
                }
                else if (PlayHavenCaseLaunch())
                {
                    PlayhavenManager.Instance.ShowOnLaunch(false);
                }
                break;
            case State.ENEMY_SELECT:
                if (PlayHavenCase2Defeats())
                {
                    PlayhavenManager.Instance.ShowOnTutorialDefeats(true);
                }
                else if (PlayHavenCaseLaunch())
                {
                    PlayhavenManager.Instance.ShowOnLaunch(false);
                }
                break;
            case State.STORE:
                if (PlayHavenCaseStoreLaunch())
                {
                    PlayhavenManager.Instance.ShowOnStore(true);
                }
                break;
            case State.COMBAT:
                break;
            case State.PLAYER_STATUS:
                break;
        }
        if(state != State.INTRO)
        {
            _launch = false;
        }
        _fromDefeat = false;
    }

    private bool PlayHavenCase2Defeats()
    {
        // Example: with DefeatsInTutorialToShow at 2, the prompt needs a third tutorial defeat (3
        // > 2) and must come straight after a loss while still in the tutorial.
        return _fromDefeat 
            && (_playerProfile.TimesDefeatedOnTutorial > PlayhavenManager.Instance.DefeatsInTutorialToShow)
            && _leagueManager.IsInTutorial;
    }

    private bool PlayHavenCaseEndOfTournament()
    {
        return false;
    }

    private bool OpenFeintCaseEndOfTournament()
    {
        // True only when a tournament has just ended with the league, set and tournament indices
        // all zero.
        return _leagueManager.TournamentEnd && 
            _leagueManager.CurrentLeagueIndex == 0 && 
            _leagueManager.CurrentTournamentSetIndex == 0 &&
            _leagueManager.CurrentTournamentIndex == 0;
    }

    private bool PlayHavenCaseLaunch()
    {
        // Requires both the launch flag and a finished store tutorial, so it can only be true on
        // the first non-INTRO state entry.
        return _launch && _tutorialManager.FinishedStoreTutorial;
    }

    private bool PlayHavenCaseStoreLaunch()
    {
        return _tutorialManager.FinishedStoreTutorial;
    }

    private bool RequestReviewCondition()
    {   
        // PlayerPrefs.GetInt returns 0 for a missing key, so only a stored value of 2 blocks the
        // request. Otherwise it asks once tournament index 1 of league 0, set 0 has ended.
        if(PlayerPrefs.GetInt("RateGame") == 2) 
        {
            Debug.Log("*** Rate Game Already Displayed!!! ***");
            return false;
        }
        return _leagueManager.TournamentEnd && 
            _leagueManager.CurrentLeagueIndex == 0 && 
            _leagueManager.CurrentTournamentSetIndex == 0 &&
             _leagueManager.CurrentTournamentIndex == 1;
    }
    
    private void OnPushNotificationReceived(System.Collections.Hashtable dict)
    {
        // Ignored during combat or when AppManager is absent. The Hashtable indexer returns null
        // for a missing "aps" key, so such messages do nothing. Any payload containing a "restart"
        // key restarts, whatever its value.
        if(_currentState != State.COMBAT && AppManager.Instance != null)
        {
            System.Collections.Hashtable aps  = dict["aps"] as System.Collections.Hashtable;
            if(aps != null)
            {
                Console.WriteLine("Received push notification: " + aps["alert"]);

                if (dict.ContainsKey("restart"))
                {
                    Console.WriteLine("Restarting due to push");
                    AppManager.Instance.Restart();
                }
            }
        }
    }
}
