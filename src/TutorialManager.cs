/*
 * Runs the tutorial with a Fsm of state objects that are built once. A state is chosen when
 * GameManager enters a new state or when a combat starts. Each GameManager state change resets to
 * StateNone, clears the references tied to the scene and finds the new scene's controller by
 * GameObject name. Combat tutorials are picked from the league position, and two progress flags
 * gate the store tutorial. Those flags and the first-play flag are written by Save and read back
 * by Load. The wrapper properties give the states the looked-up controllers.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {
	/// <summary>
	/// Base type for states that run on this manager. Its Init only forwards to
	/// Fsm&lt;TutorialManager&gt;.StateBase.Init.
	/// </summary>
	public class TutorialState : Fsm<TutorialManager>.StateBase
	{
		public override void Init(TutorialManager owner, Fsm<TutorialManager> fsm)
		{
			base.Init (owner, fsm);
		}
	}
	
	/// <summary>
	/// The keys under which Save and Load store the three progress flags. Changing one makes Load
	/// read a different entry from saves written earlier.
	/// </summary>
	const string SAVE_TAG_FIRST_PLAY = "FirstPlay";
	const string SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL = "FinishedCombatBeforeStoreTutorial";
	const string SAVE_TAG_FINISHED_STORE_TUTORIAL = "FinishedStoreTutorial";
	
	/// <summary>
	/// Start finds the GameManager and LeagueManager once. The combat, selection, store and input
	/// references are cleared on every GameManager state change and found again. StartCombat copies
	/// the remaining combat references from the CombatController.
	/// </summary>
	CombatController		_combatController;
	CombatTime				_combatTime;
	EnemyController			_enemyController;
	PlayerController		_playerController;
	CombatCameraController  _combatCameraController;
	GameManager				_gameManager;
	LeagueManager			_leagueManager;
	GuiController			_guiController;
	InputController			_inputController;
	TextFeedbackCombatController _textFeedbackCombatController;
	EnemySelectionController _enemySelectionController;
	StoreController _storeController;
	/// <summary>
	/// Public, so Unity serializes it. TutorialData returns it read-only.
	/// </summary>
	public TutorialData		_tutorialData;
	
	public TutorialData		TutorialData { get { return _tutorialData; } }
	public CombatController 		CombatController 					{ get {return _combatController;}													}
	public CombatTime			CombatTimeWrapper					{ get {return _combatTime;}															}
	public EnemyController		EnemyControllerWrapper				{ get {return _enemyController;}													}
	public PlayerController		PlayerControllerWrapper				{ get {return _playerController;}													}
	public CombatCameraController	CombatCameraControllerWrapper	{ get {return _combatCameraController;}												}
	public GameManager			GameManagerWrapper					{ get {return _gameManager;}														}
	public LeagueManager		LeagueManagerWrapper				{ get {return _leagueManager;}														}
	public GuiController		GuiControllerWrapper				{ get {return _guiController;}														}
	public InputController		InputControllerWrapper				{ get {return _inputController;}													}
	public TextFeedbackCombatController	TextFeedbackCombatControllerWrapper	{ get {return _textFeedbackCombatController;}										}
	public EnemySelectionController	EnemySelectionControllerWrapper		{ get {return _enemySelectionController;}										}
	public StoreController			StoreControllerWrapper				{ get {return _storeController;}												}
	
	/// <summary>
	/// These flags start false. A won combat clears _firstPlay and may set
	/// _finishedCombatBeforeStoreTutorial. The FinishedStoreTutorial setter sets the third flag,
	/// and Load overwrites all three.
	/// </summary>
	bool	_firstPlay;
	bool	_finishedCombatBeforeStoreTutorial;
	bool	_finishedStoreTutorial;
	
	public bool FirstPlay				{ get {return _firstPlay;}					}
	
	public bool FinishedStoreTutorial
	{
		get { return _finishedStoreTutorial; }
		set { _finishedStoreTutorial = value; }
	}
	
	/// <summary>
	/// Exists only after InitStateMachine, so Update and the event handlers rely on Start having
	/// run.
	/// </summary>
	Fsm<TutorialManager> _fsm;
	
	/// <summary>
	/// Each state is one instance that lives as long as the manager, so CombatEnd can compare
	/// CurrentState with StateCombat02 by reference.
	/// </summary>
	public TutorialStateNone			StateNone					{get {return _stateNone;}					} public TutorialStateNone					_stateNone;
	public TutorialStateFirstStartUp	StateFirstStartUp			{get {return _stateFirstStartUp;}			} public TutorialStateFirstStartUp			_stateFirstStartUp;
	public TutorialStateStore01			StateStore01				{get {return _stateStore01;}				} public TutorialStateStore01				_stateStore01;
	public TutorialStateStore02			StateStore02				{get {return _stateStore02;}				} public TutorialStateStore02				_stateStore02;
	public TutorialStateCombat01		StateCombat01				{get {return _stateCombat01;}				} public TutorialStateCombat01				_stateCombat01;
	public TutorialStateCombat02		StateCombat02				{get {return _stateCombat02;}				} public TutorialStateCombat02				_stateCombat02;
	public TutorialStateCombat03		StateCombat03				{get {return _stateCombat03;}				} public TutorialStateCombat03				_stateCombat03;
	public TutorialStateCombat04		StateCombat04				{get {return _stateCombat04;}				} public TutorialStateCombat04				_stateCombat04;
	public TutorialStateCombat05		StateCombat05				{get {return _stateCombat05;}				} public TutorialStateCombat05				_stateCombat05;
	public TutorialStateCombat06		StateCombat06				{get {return _stateCombat06;}				} public TutorialStateCombat06				_stateCombat06;
	public TutorialStateCombat07		StateCombat07				{get {return _stateCombat07;}				} public TutorialStateCombat07				_stateCombat07;
	public TutorialStateCombat08		StateCombat08				{get {return _stateCombat08;}				} public TutorialStateCombat08				_stateCombat08;
	public TutorialStateCombat09		StateCombat09				{get {return _stateCombat09;}				} public TutorialStateCombat09				_stateCombat09;
	public TutorialStateCombat10		StateCombat10				{get {return _stateCombat10;}				} public TutorialStateCombat10				_stateCombat10;
	
	/// <summary>
	/// Static, so all instances share it, and it starts as true.
	/// </summary>
	public static bool TutorialIsOver = true;
	
	 public void InitStateMachine() {
		_stateNone 	= new TutorialStateNone();
		_stateFirstStartUp = new TutorialStateFirstStartUp();
		_stateStore01 = new TutorialStateStore01();
		_stateStore02 = new TutorialStateStore02();
		_stateCombat01 = new TutorialStateCombat01();
		_stateCombat02 = new TutorialStateCombat02();
		_stateCombat03 = new TutorialStateCombat03();
		_stateCombat04 = new TutorialStateCombat04();
		_stateCombat05 = new TutorialStateCombat05();
		_stateCombat06 = new TutorialStateCombat06();
		_stateCombat07 = new TutorialStateCombat07();
		_stateCombat08 = new TutorialStateCombat08();
		_stateCombat09 = new TutorialStateCombat09();
		_stateCombat10 = new TutorialStateCombat10();
		
		// Lists all fourteen state objects for the Fsm. StateNone is also passed separately as the
		// starting state.
		Fsm<TutorialManager>.StateBase[] _states = {
			StateNone,
			StateFirstStartUp,
			StateStore01,
			StateStore02,
			StateCombat01,
			StateCombat02,
			StateCombat03,
			StateCombat04,
			StateCombat05,
			StateCombat06,
			StateCombat07,
			StateCombat08,
			StateCombat09,
			StateCombat10
		};
		_fsm = new Fsm<TutorialManager>(this, _states, StateNone);
	}
	
	void Start()
	{
		// The machine is built before the subscription, so _fsm exists when EventOnEnterState
		// first calls GameManagerOnEnterState.
		InitStateMachine();
		
		// GameObject.Find matches the exact name. If no object has that name, Find returns null
		// and the GetComponent call throws.
		_gameManager		= GameObject.Find("GameManager").GetComponent<GameManager>();
		_leagueManager		= GameObject.Find("LeagueManager").GetComponent<LeagueManager>();
		_gameManager.EventOnEnterState += GameManagerOnEnterState;
	}
	
	public void GameManagerOnEnterState(GameManager.State state)
	{
		// Resetting first ends any tutorial from the previous scene before its controllers are
		// dropped.
		_fsm.SetState(StateNone);
		_combatController = null;
		_enemySelectionController = null;
		_storeController = null;
		_inputController = null;
		
		if (state == GameManager.State.COMBAT) {
			_combatController = GameObject.Find("CombatController").GetComponent<CombatController>();
			// When this controller raises EventStartCombat, StartCombat fills in the combat
			// references.
			_combatController.EventStartCombat += StartCombat;
		}
		if (state == GameManager.State.ENEMY_SELECT) {
			_enemySelectionController = GameObject.Find("EnemySelectionController").GetComponent<EnemySelectionController>();
			// On enemy selection, the store tutorial starts only after the combat tutorial in
			// StateCombat02 was won and while the store tutorial is not marked finished.
			if(_finishedCombatBeforeStoreTutorial && !_finishedStoreTutorial)
			{
				_fsm.SetState(StateStore01);
			}
		}
		if (state == GameManager.State.STORE) {
			_storeController = GameObject.Find("StoreController").GetComponent<StoreController>();
			// Every store visit restarts StateStore02 and its analytics event until something sets
			// FinishedStoreTutorial.
			if(!_finishedStoreTutorial)
			{
				FlurryManager.Instance.StartTutorialStore();
				_fsm.SetState(StateStore02);
			}
		}
	}
	
	public void StartCombat() {
		
		// These references come from the CombatController found on entering COMBAT, so that entry
		// must come before StartCombat.
		_combatTime					= _combatController.CombatTimeWrapper;
		_enemyController			= _combatController.EnemyControllerWrapper;
		_playerController			= _combatController.PlayerControllerWrapper;
		_combatCameraController		= _combatController.CombatCameraControllerWrapper;
		_guiController				= _combatController.GuiControllerWrapper;
		_textFeedbackCombatController		= _combatController.TextFeedbackCombatControllerWrapper;
		_inputController			= _combatController.InputControllerWrapper;
		
		SelectCombatTutorialState();
	}

	public void CombatEnd(bool victory, bool invictus) {
		
		// A win clears first play and saves at once. A loss leaves all flags as they are.
		if(victory)
		{
			_firstPlay = false;
			_gameManager.SaveImmediately();
		}

		// CurrentState is read before the reset below, so this checks the state the combat ran in.
		// Winning the tier 1 combat sets the flag that ENEMY_SELECT checks.
		if(victory && _fsm.CurrentState == StateCombat02)
		{
			_finishedCombatBeforeStoreTutorial = true;
			_gameManager.SaveImmediately();
		}
			
		_fsm.SetState(StateNone);
	}
	
	public void SelectCombatTutorialState()
	{
		// Starting from StateNone means a combat outside the tutorial positions runs no tutorial.
		_fsm.SetState(StateNone);
		
		// Only league, tournament set and tournament 0 qualify. Within them, tiers 0 to 4 with
		// combat index 0 each pick a state, and since the tier values differ at most one branch
		// matches.
		if(_leagueManager.CurrentLeagueIndex == 0 && _leagueManager.CurrentTournamentSetIndex == 0 && _leagueManager.CurrentTournamentIndex == 0)
		{
			//Combat 0
			if(_leagueManager.CurrentTierIndex == 0 && _leagueManager.CurrentCombatIndex == 0)
			{
				FlurryManager.Instance.StartTutorialCombat1();
				_fsm.SetState(StateCombat01);
			}
			
			//Combat 1
			if(_leagueManager.CurrentTierIndex == 1 && _leagueManager.CurrentCombatIndex == 0)
			{
				FlurryManager.Instance.StartTutorialCombat2();
				_fsm.SetState(StateCombat02);
			}
			
			//Combat 2
			if(_leagueManager.CurrentTierIndex == 2 && _leagueManager.CurrentCombatIndex == 0)
			{
				FlurryManager.Instance.StartTutorialCombat3();
				_fsm.SetState(StateCombat03);
			}
			
			//Combat 3
			if(_leagueManager.CurrentTierIndex == 3 && _leagueManager.CurrentCombatIndex == 0)
			{
				FlurryManager.Instance.StartTutorialCombat4();
				_fsm.SetState(StateCombat04);
			}
			
			//Combat 4
			if(_leagueManager.CurrentTierIndex == 4 && _leagueManager.CurrentCombatIndex == 0)
			{
				FlurryManager.Instance.StartTutorialCombat5();
				// Tier 4 goes straight to StateCombat06. This method selects only Combat01 to 04
				// and Combat06.
				_fsm.SetState(StateCombat06);
			}
		}
	}
	
	void Update() {
        // Advances the Fsm each frame, which needs the machine that Start builds.
        _fsm.Update();
	}
	
	public void PauseCombat()
	{
		// Needs the combat references from StartCombat. ResumeCombat turns these flags back on but
		// does not show the text feedback again.
		EnemyControllerWrapper.CanAnimate = false;
		EnemyControllerWrapper.CanUpdate = false;
		PlayerControllerWrapper.CanAnimate = false;
		PlayerControllerWrapper.CanUpdate = false;
		CombatCameraControllerWrapper.CanUpdate = false;
		_textFeedbackCombatController.Hide();
	}
	
	public void ResumeCombat()
	{
		EnemyControllerWrapper.CanAnimate = true;
		EnemyControllerWrapper.CanUpdate = true;
		PlayerControllerWrapper.CanAnimate = true;
		PlayerControllerWrapper.CanUpdate = true;
		CombatCameraControllerWrapper.CanUpdate = true;
	}

	public void Save(SaveObject saveObject, SaveDocument document) {
		// Load reads the same three keys back, so the keys written here and read there must stay
		// matched.
		saveObject[SAVE_TAG_FIRST_PLAY] = _firstPlay;
		saveObject[SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL] = _finishedCombatBeforeStoreTutorial;
		saveObject[SAVE_TAG_FINISHED_STORE_TUTORIAL] = _finishedStoreTutorial;
    }
	
	public void Load(SaveObject saveObject, SaveDocument document) {
		_firstPlay = saveObject[SAVE_TAG_FIRST_PLAY];
		_finishedCombatBeforeStoreTutorial = saveObject[SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL];
		_finishedStoreTutorial = saveObject[SAVE_TAG_FINISHED_STORE_TUTORIAL];
	}
}
