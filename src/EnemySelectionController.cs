/*
 * Drives the pre-fight enemy selection screen: Init, called from outside with the profile, tier
 * and progression, spawns the tier's first enemy with its sounds, idle loop and chosen taunt,
 * resets potion state, normalizes the player's HP and fills in the threat, progression and health
 * texts. Start then caches the cameras, hides texts until Setup and restores buff icons from the
 * profile, so Init must already have set _playerProfile by then. On the first Update after Init,
 * Setup places the arena camera and light, shows the texts and registers every button handler. A
 * tap on the enemy starts the taunt coroutine, fades the UI and disables input, and the coroutine
 * then fires EventOnCombatSelected; the store, quit and potion handlers talk to the outside only
 * through the public events, PlayerInventory and GameManager saves.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EnemySelectionController : MonoBehaviour
{
	//serialized data
	public GameObject _itemsToFade;
	public GameObject _directionalLight;
	public GameObject _txtHealthIndicator;
	public GameObject _txtEnemySelection;
	public GameObject _txtEnemyName;
	public GameObject _txtEnemyRank;
	public GameObject _txtEnemyThreat;
	public GameObject _txtProgression;
	public GameObject _txtHpGetMore;
	public GameObject _txtAttackGetMore;
	public GameObject _txtStaminaGetMore;
	public GameObject _dodgeleftindicator;
	public GameObject _dodgerightindicator;
	public GameObject _specialindicator;
	public GameObject _blockindicator;
	public GameObject _cursorbutton;
	

	public PlayerConfig.PlayerStats _curStats;
	
	//Potion button struct
	[System.Serializable]
	public class PotionButton
	{
		/// <summary>
		/// Each potion has two visual states: _button shows while the inventory holds at least one,
		/// while _buttonEmpty and _buttonText, which both lead to the store, show at zero;
		/// _txtGetMore is the zero-state label, _txtCount the amount text and _potionEffect the
		/// animation played on use.
		/// </summary>
		public GameObject _button;
		public GameObject _buttonEmpty;
		public GameObject _buttonText;
		public GameObject _txtGetMore;
		public GameObject _txtCount;
		public GameObject _potionEffect;

	    public GameObject Button { get { return _button; } }
	    public GameObject ButtonEmpty { get { return _buttonEmpty; } }
	    public GameObject ButtonText { get { return _buttonText; } }
	    public GameObject TxtGetMore { get { return _txtGetMore; } }
	    public GameObject TxtCount { get { return _txtCount; } }
	    public GameObject PotionEffect { get { return _potionEffect; } }
	}
	
	//Strugt tu put the threat label in the GUI
	[System.Serializable]
	public class ThreatLevel
	{
		/// <summary>
		/// Entries are scanned in array order and the first whose _limit is above playerScore /
		/// enemyScore wins, so they are expected in ascending limit order; the last entry is also
		/// the fallback label.
		/// </summary>
		[TextId()]
		public string _label;
		public float _limit;

		public string Label { get { return _label; } }
		public float Limit { get { return _limit; } }
	}
	
	//Potion buttons
	public PotionButton _buttonHpPotion;
	public PotionButton _buttonAttackPowerPotion;
	public PotionButton _buttonStaminaPotion;
	public GameObject _buttonGGN;
	public GameObject _buttonStore;
	public GameObject _buttonMoreGames;
	public GameObject _buttonQuitTournament;
	public GameObject _selectCombatButton;
	public GameObject _optionsButton;
	public GameObject _optionsPanel;
	public GameObject _pressIndicator;
	
	/// <summary>
	/// Found in Init by child path under _pressIndicator ("PulseOrigin",
	/// "PulseOrigin/PressIndicator", "Fight") and started together by PlayPulseEffect.
	/// </summary>
	private Animation _pulseEffectRotate;
	private Animation _pulseEffectFade;
	private Animation _textEffectFade;
	
	//Buff icons
	public GameObject _buffAttackPotionIcon;

	public GameObject _buffStaminaPotionIcon;
	public GameObject _lifeBarPlayerObject;
	public TextFeedback _potionTextFeedback;
	[TextId()]
	public string _healthPotionId;
	[TextId()]
	public string _attackPowerPotionId;
	[TextId()]
	public string _staminaPotionId;
	[TextId()]
	public string _fullHealthId;
	[TextId()]
	public string _confirmQuitTournamentPopUpTitleTextId;
	[TextId()]
	public string _confirmQuitTournamentPopUpBodyTextId;
	[TextId()]
	public string _confirmQuitTournamentPopUpYesTextId;
	[TextId()]
	public string _confirmQuitTournamentPopUpNoTextId;
	public AudioClip _chooseEnemySound;
	public AudioClip _consumePotionHealthSound;
	public AudioClip _consumePotionAttackSound;	
	public AudioClip _consumePotionStaminaSound;	
	
	LifeBar _lifeBarPlayer;
	PlayerProfile _playerProfile;	//Holds player's infomation
	AnimationClip _selectedEnemyTauntAnim;	//Animation clip of the activaded taunt
	/// <summary>
	/// Set by SelectCombat; while true, Update lowers the alpha of every collected UI element each
	/// frame.
	/// </summary>
	bool _startFading;
	ArrayList _shaders;

	/// <summary>
	/// Must hold at least one entry, because InitializeEnemyInfo reads the last element before any
	/// check.
	/// </summary>
	public ThreatLevel[] _threat;
	
	[TextId()]
	public string _healthIndicatorLabel;		//Format to health indication
	[TextId()]
	public string _getMoreLabel;	//Format to "GET MORE" label
	[TextId()]
	public string _potionAmountLabel;
	ItemInventory _itemHealthPotion;	//Represent items in the player's inventory
	ItemInventory _itemAttackPotion;	//Represent items in the player's inventory
	ItemInventory _itemStaminaPotion;	//Represent items in the player's inventory
	PlayerConfig _playerConfig;
	
	/// <summary>
	/// Caps only the displayed count; the inventory Amount itself is never clamped here.
	/// </summary>
	const int _potionMax = 99;
	
	TournamentData.Tier _tier;
	ModelSpawner _enemyModel;
	EnemyData _enemyData;

	CameraController _cameraController;
	EnemySelectionCamera _enemySelectionCamera;
	Transform _selectionAnchorNeck;
	Transform _selectionAnchorLeftFoot;
	Camera _uiCamera;
	Camera _mainCamera;
	/// <summary>
	/// Together with _setup this makes Setup run exactly once: on the first Update after Init sets
	/// _isInitialized, and then Setup clears _setup.
	/// </summary>
	bool _isInitialized;
	bool _setup = true;
	/// <summary>
	/// Gate for combat selection and the health store button. Update sets it once _adManagerTime
	/// passes _adManagerDelay (2.85 s, counted from Setup, which zeroes the timer), and opening the
	/// options panel sets it at once.
	/// </summary>
	bool _addsShown;
	float _adManagerTime;
	float _adManagerDelay = 2.85f;
	
	EnemySoundController _soundController;
 	
	/// <summary>
	/// Filled by InitializeShader from the children of _itemsToFade at Init time; FadeAllElements
	/// walks these arrays, so anything added under _itemsToFade later is not faded.
	/// </summary>
	UIButton[] _uiButtonFade;
	PackedSprite[] _packedSpriteFade;
	SpriteText[] _textFade;
	UIProgressBar[] _barFade;

	// Events
	public System.Action<int> EventOnCombatSelected = null;
	public System.Action<string> EventGoToItemInStore = null;
	public System.Action<string> EventGoToCategoryInStore = null;
	public System.Action EventGoToLeagueMenu = null;

	#region Test for GGN
	int _ggnNotification;
	public int GGNNotification { get{ return _ggnNotification;} set{_ggnNotification = value;} }

	/// <summary>
	/// Runs the static check with a callback that would store the result in GGNNotification; the
	/// static version only yields one frame and returns without calling OnReturn, so the value set
	/// in Awake stays.
	/// </summary>
	public IEnumerator CheckGGN()
	{
		return CheckGGN( (v)=>{ GGNNotification = v; } );
	}

	public static IEnumerator CheckGGN( Action<int> OnReturn )
	{
		yield return null;
	}

	/// <summary>
	/// Reruns the notification check whenever the application resumes from pause.
	/// </summary>
	void OnApplicationPause ( bool pause )
	{
		if( !pause )
		{
			StartCoroutine(CheckGGN());
		}
	}

	#endregion
	
	/// <summary>
	/// Hooks the options panel's close event to OnOptionClose so the main camera disabled in
	/// OnOption is turned back on, and hides the four move indicators.
	/// </summary>
	public void Awake()
	{
		_optionsPanel.GetComponent<OptionsController>().EventOptionsClose = OnOptionClose;

		GGNNotification = 0;

		_dodgeleftindicator.SetActiveRecursively(false);
		_dodgerightindicator.SetActiveRecursively(false);
		_specialindicator.SetActiveRecursively(false);
		_blockindicator.SetActiveRecursively(false);
	}
	
	private void OnDestroy()
	{

	}
	
	/// <summary>
	/// The CameraController stays disabled until Setup re-enables it and jumps it to the arena's
	/// selection transform; the health, progression and threat texts stay hidden until then too.
	/// </summary>
	private void Start()
	{
		_cameraController = Camera.mainCamera.GetComponent<CameraController>();
		_cameraController.enabled = false;
		
		GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
		_uiCamera = uiCamera.GetComponent<Camera>();
		
		_enemySelectionCamera = Camera.mainCamera.GetComponent<EnemySelectionCamera>();
		
		_txtHealthIndicator.renderer.enabled = false;
		_txtProgression.renderer.enabled = false;
		_txtEnemyThreat.renderer.enabled = false;
	
		
		_buttonStore.GetComponent<UIButton>().Hide(true);
	
		_buttonGGN.GetComponent<UIButton>().Hide(true);
		
		_buttonGGN.SetActiveRecursively(false);
		
		StartCoroutine(CheckGGN());
		
		
		_lifeBarPlayer = _lifeBarPlayerObject.GetComponent<LifeBar>();
		// Reads _playerProfile, which only Init assigns, so Init must run before this Start.
		_lifeBarPlayer.ChangeLife(_playerProfile.PlayerConfig.Stats.Hp, _playerProfile.PlayerConfig.Stats.BaseHp, false);
		
		_buffAttackPotionIcon.GetComponent<BounceAlpha>().enabled = false;
		_buffStaminaPotionIcon.GetComponent<BounceAlpha>().enabled = false;
		_buffAttackPotionIcon.renderer.enabled = false;
		_buffStaminaPotionIcon.renderer.enabled = false;
		
		// Init cleared every potion's Used flag, so a buff already recorded in the profile is
		// applied again here; showing the icon also blocks a second use, since ConsumeAttackPotion
		// checks the icon's renderer.
		if (_playerProfile.AttackPotionUsed)
		{
			((ItemPotion)_itemAttackPotion.ItemData).Used = true;
			_playerProfile.AttackPotionUsed = true;
			_buffAttackPotionIcon.renderer.enabled = true;
		}
		
		if (_playerProfile.StaminaPotionUsed)
		{
			((ItemPotion)_itemStaminaPotion.ItemData).Used = true;
			_playerProfile.StaminaPotionUsed = true;
			_buffStaminaPotionIcon.renderer.enabled = true;
		}
		
		// The options button is listened to from the start, while all other handlers are only
		// added in Setup.
		_optionsButton.GetComponent<UIButton>().AddInputDelegate(OnOption);
		_addsShown = false;
	}	
	
	//Bootstrap shader in the components.
	private void InitializeShader()
	{
		// Collects the fadeable components once; FadeAllElements later lowers their alpha
		// together.
		_uiButtonFade = _itemsToFade.GetComponentsInChildren<UIButton>();
		_packedSpriteFade = _itemsToFade.GetComponentsInChildren<PackedSprite>();
		_textFade = _itemsToFade.GetComponentsInChildren<SpriteText>();
		_barFade = _itemsToFade.GetComponentsInChildren<UIProgressBar>();
	}

	//Bootstraping enemy data
    public void Init(PlayerProfile playerProfile, TournamentData.Tier tier, TournamentData.Progression tournamentProgression)
	{
		// Must run first, because FadeAllElements depends on these arrays once a combat is
		// selected.
		InitializeShader();
		_playerProfile = playerProfile;
		_tier = tier;
		
		// Always the first combat of the tier; tournamentProgression is used only for the
		// progression text and the health rule below.
		_enemyData = _tier.Combats[0].EnemyData;
		
		// The arena's selection spawner is instantiated, and a ModelSpawner added to it builds the
		// enemy's visual model.
		Transform enemyPrefab = Instantiate(_tier.Arena.EnemySelectionSpawner) as Transform;
		_enemyModel = enemyPrefab.gameObject.AddComponent<ModelSpawner>();
		_enemyModel.InitEnemy(_enemyData.EnemyVisual);
		
		//Enemu sounds
		EnemySoundController enemySounds = (EnemySoundController)_enemyModel.ModelInstance.gameObject.AddComponent(typeof(EnemySoundController));
		enemySounds.SetVoiceOverBank(_enemyData.EnemyFightStyle.EnemySounds.VoiceOverSoundBank);
		enemySounds.SetUpRandomVoiceSounds(1);
		enemySounds.SetScreamsBank(_enemyData.EnemyFightStyle.EnemySounds.ScreamsSoundBank);
		enemySounds.SetEffectsBank(_enemyData.EnemyFightStyle.EnemySounds.EffectsSoundBank);																
		enemySounds.SetCombatBank(_enemyData.EnemyFightStyle.EnemySounds.CombatSoundBank);
		
		// The idle loop plays until PlayTaunt cross-fades into the chosen taunt.
		_enemyModel.GetAnimationUtil().Play(_enemyData.EnemyFightStyle.EnemySelection.Idle, WrapMode.Loop);
		
		// These two nodes are projected to the screen every frame by UpdateSelectionBox to place
		// the select button over the enemy.
		_selectionAnchorNeck = _enemyModel.GetNode("pos_helmet").transform;
		_selectionAnchorLeftFoot = _enemyModel.GetNode("L_Foot").transform;
		_pulseEffectRotate = _pressIndicator.transform.Find("PulseOrigin").gameObject.GetComponent<Animation>();
		_pulseEffectFade = _pressIndicator.transform.Find("PulseOrigin/PressIndicator").gameObject.GetComponent<Animation>();
		_textEffectFade = _pressIndicator.transform.Find("Fight").gameObject.GetComponent<Animation>();
		PlayPulseEffect();
		
		//Get the items from the user
		_itemHealthPotion = _playerProfile.PlayerConfig.ItemHealthPotion;
		_itemAttackPotion = _playerProfile.PlayerConfig.ItemAttackPotion;
		// The Used flags are cleared on the shared item data right after this, and Start sets them
		// again for buffs the profile still records.
		_itemStaminaPotion = _playerProfile.PlayerConfig.ItemStaminaPotion;
		
		((ItemPotion)_itemHealthPotion.ItemData).Used = false;
		((ItemPotion)_itemAttackPotion.ItemData).Used = false;
		((ItemPotion)_itemStaminaPotion.ItemData).Used = false;
		
		// Runs after the Used reset; it also resets Stamina and AttackPower to their base values,
		// so buffs live only in the Used flags and profile flags.
		InitializePotionButtons();
		
		//Check Health
		if (tournamentProgression.CurrentCombat == 0 && _tier.Combats[0].Status == TournamentData.CombatData.CombatStatus.INIT)
		{
			// We're starting the whole tournament. Heal the player
			_playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
		}
		else if (_playerProfile.PlayerConfig.Stats.Hp <= 0)
		{
			//Player is dead. Bring him back to the starting hp
			_playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.StartingHp;
		}
		else if (_playerProfile.PlayerConfig.Stats.Hp > _playerProfile.PlayerConfig.Stats.BaseHp)
		{
			//Special case, player's life is bigger than the cap. Bring it down to the cap
			_playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
		}
		
		//Save it for future uses
		_playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.Hp;
		
		// By now Hp is normalized: BaseHp at the very start of a tier (combat 0 still INIT),
		// StartingHp after a death, clamped down to BaseHp if above it, otherwise unchanged;
		// StartingHp is then overwritten with that value. The format gets Hp and BaseHp cast to
		// int, e.g. 73.6 of 100 shows as 73 and 100. The label field is replaced by its localized
		// text, so ConsumeHpPotion reuses the format directly.
		_healthIndicatorLabel = LocaleManager.GetString(_healthIndicatorLabel);
		string healthString = string.Format(_healthIndicatorLabel, (int) _playerProfile.PlayerConfig.Stats.Hp, (int) _playerProfile.PlayerConfig.Stats.BaseHp);
		_txtHealthIndicator.GetComponent<SpriteText>().Text = healthString;
		
		//Init enemy info
		InitializeEnemyInfo(playerProfile, tournamentProgression);
    	
    	// Lets the next Update call Setup.
    	_isInitialized = true;

		// Taunts
		int tauntAnimId = UnityEngine.Random.Range(0, _enemyData.EnemyFightStyle.EnemySelection.Taunts.Length);
		_selectedEnemyTauntAnim = _enemyData.EnemyFightStyle.EnemySelection.Taunts[tauntAnimId];
	}

	/// <summary>
	/// Set textual content (Names, Progression, etc...) for this enemy
	/// </summary>
	private void InitializeEnemyInfo(PlayerProfile playerProfile, TournamentData.Progression tournamentProgression)
	{
	    // Worked example: with limits 0.5, 1.0 and 2.0, player score 80 against enemy score 100
	    // gives ratio 0.8, which first falls below 1.0, so the second label is shown. A ratio of
	    // 2.0 or more, or an enemy score of 0, keeps the last label.
	    float enemyScore = _tier.Combats[0].EnemyData.EnemyStats.Score;
		float playerScore = playerProfile.GetScore();
		
	    string label = _threat[_threat.Length - 1].Label;
	    
	    if(enemyScore != 0)
	    {
		    float ratio = playerScore / enemyScore;
		    for (int i = 0; i < _threat.Length; ++i)
	        {
	            if (ratio < _threat[i]._limit)
	            {
	                label = _threat[i].Label;
	                break;
	            }
	        }
	    }
		
		_txtEnemyThreat.GetComponent<SpriteText>().Text = label;
		
		// Progression
	    string progressionString = LocaleManager.GetString(_txtProgression.GetComponent<SpriteText>().Text);
		_txtProgression.GetComponent<SpriteText>().Text = string.Format(progressionString, tournamentProgression.CurrentCombat + 1, tournamentProgression.TotalCombats );
	}
	
	//Create the boost buttons, Get "GET MORE" if the user dont have any potion
	private void InitializePotionButtons()
	{
		_playerProfile.PlayerConfig.Stats.Stamina = _playerProfile.PlayerConfig.Stats.BaseStamina;
		_playerProfile.PlayerConfig.Stats.AttackPower = _playerProfile.PlayerConfig.Stats.BaseAttackPower;
		
		// These arrays run in parallel, each indexed by potion: 0 health, 1 attack power, 2
		// stamina.
		GameObject[] buttons = new GameObject[]{ _buttonHpPotion.Button, _buttonAttackPowerPotion.Button, _buttonStaminaPotion.Button };
		GameObject[] buttonsText = new GameObject[]{ _buttonHpPotion.ButtonText, _buttonAttackPowerPotion.ButtonText, _buttonStaminaPotion.ButtonText };
		GameObject[] buttonsEmpty = new GameObject[]{ _buttonHpPotion.ButtonEmpty, _buttonAttackPowerPotion.ButtonEmpty, _buttonStaminaPotion.ButtonEmpty };
		GameObject[] txtInnactive = new GameObject[]{ _buttonHpPotion.TxtGetMore, _buttonAttackPowerPotion.TxtGetMore, _buttonStaminaPotion.TxtGetMore };
		
		//User inventory items, if 0 show "Get More"
		int[] items = new int[]{ _itemHealthPotion.Amount, _itemAttackPotion.Amount, _itemStaminaPotion.Amount };
		
		GameObject[] txtCount = new GameObject[]{ _buttonHpPotion.TxtCount, _buttonAttackPowerPotion.TxtCount, _buttonStaminaPotion.TxtCount };
		
		_potionAmountLabel = LocaleManager.GetString(_potionAmountLabel);
		
		for (int i = 0; i < items.Length; ++i)
		{
			txtInnactive[i].GetComponent<SpriteText>().Text = _getMoreLabel;
			
			// e.g. 150 potions in stock are displayed as 99.
			int count = Mathf.Min(_potionMax, items[i]);
			txtCount[i].GetComponent<SpriteText>().Text = string.Format(_potionAmountLabel, count);
			// With stock the usable button shows; at zero the empty button and its text show with
			// the "GET MORE" label, and both of those lead to the store.
			if (items[i] > 0)
			{
				txtInnactive[i].renderer.enabled = false;
				buttons[i].GetComponent<UIButton>().Hide(false);
				buttonsEmpty[i].GetComponent<UIButton>().Hide(true);
				buttonsText[i].GetComponent<UIButton>().Hide(true);
			}
			else
			{
				txtInnactive[i].renderer.enabled = true;
				buttons[i].GetComponent<UIButton>().Hide(true);
				buttonsEmpty[i].GetComponent<UIButton>().Hide(false);
				buttonsText[i].GetComponent<UIButton>().Hide(false);
			}
			
			// Puts every potion effect into its "hidden" clip so no effect shows until
			// ConsumePotion plays one.
			_buttonHpPotion.PotionEffect.GetComponent<Animation>().Play("hidden");
			_buttonAttackPowerPotion.PotionEffect.GetComponent<Animation>().Play("hidden");
			_buttonStaminaPotion.PotionEffect.GetComponent<Animation>().Play("hidden");
		}
	}
	
	//Update position of the box, relative to model
	private void UpdateSelectionBox()
	{
		// Foot and neck are projected to screen space through the main camera and back into world
		// space through the UI camera. The button x follows the neck, and y sits halfway between
		// the two points plus a quarter of their distance: foot y 0 and neck y 4 give 2 + 1 = 3,
		// three quarters of the way up. z is fixed at 10.
		if (Camera.mainCamera != null)
		{
			Vector3 enemyFootScreenPos = Camera.mainCamera.WorldToScreenPoint(_selectionAnchorLeftFoot.position);
			Vector3 enemyNeckScreenPos = Camera.mainCamera.WorldToScreenPoint(_selectionAnchorNeck.position);
			Vector3 selectionAnchorScreenLowPoint = _uiCamera.ScreenToWorldPoint(enemyFootScreenPos);
			Vector3 selectionAnchorScreenHighPoint = _uiCamera.ScreenToWorldPoint(enemyNeckScreenPos);
			
			Vector3 newButtonCoords;
			newButtonCoords.x = selectionAnchorScreenHighPoint.x;
			newButtonCoords.y = (selectionAnchorScreenHighPoint.y + selectionAnchorScreenLowPoint.y) * 0.5f;
			newButtonCoords.z = 10;
			
			newButtonCoords.y += Mathf.Abs(selectionAnchorScreenHighPoint.y - selectionAnchorScreenLowPoint.y) * 0.25f;
			
			newButtonCoords.z = 10;
			
			_selectCombatButton.transform.position = newButtonCoords;
			_pressIndicator.transform.position = newButtonCoords;
		}
	}
	
	/// <summary>
	/// Used once a combat is chosen, so no further tap on any potion, store, menu or the enemy
	/// itself can act while the taunt plays.
	/// </summary>
	private void DisableAllButtons()
	{

		_buttonHpPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonHpPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonHpPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonAttackPowerPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonAttackPowerPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonAttackPowerPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonStaminaPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonStaminaPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonStaminaPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonStore.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonGGN.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonMoreGames.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonQuitTournament.GetComponent<UIButton>().controlIsEnabled = false;
		_optionsButton.GetComponent<UIButton>().controlIsEnabled = false;
		_selectCombatButton.GetComponent<UIButton>().controlIsEnabled = false;
	}
	
	private void PlayPulseEffect()
	{
		_pulseEffectRotate.Play();
		_pulseEffectFade.Play();
		_textEffectFade.Play();
	}

	/// <summary>
	/// Opening options also sets _addsShown, which opens the selection gate at once. The main
	/// camera reference is kept in _mainCamera so OnOptionClose can re-enable it.
	/// </summary>
	private void OnOption(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP && Camera.mainCamera)
		{
			_addsShown = true;
			_optionsPanel.SetActiveRecursively(true);
			
			_mainCamera = Camera.mainCamera; 
			_mainCamera.enabled = false;	//Since the camera is attached to the model the hideFlag dont work
		}	
	}
	
	private void OnGGN()
	{
		Debug.Log ("market GGN");
		Application.OpenURL ("market://search?q=pub:%22Zenmetor%20Mobile%22");
	}
	
	/// <summary>
	/// Depends on OnOption having stored _mainCamera before the panel was closed.
	/// </summary>
	private void OnOptionClose()
	{
		_mainCamera.enabled = true;
	}
	
	/// <summary>
	/// Order each frame: the UIManager cursor helper, repositioning the select button, fading after
	/// selection, the one-time Setup, then the delay timer for _addsShown.
	/// </summary>
	private void Update()
	{
		UIManager.UpdateXPeriaButtonCursor(_cursorbutton);
		
		UpdateSelectionBox();
		
		if(_startFading)
		{
			FadeAllElements();	
		}
		
		if(_isInitialized && _setup)
		{
			Setup();
		}
		//To Avoid the REALLY annoing add being shown automatically before setup	
		if(!_addsShown)
		{
			_adManagerTime += Time.deltaTime;
			if(_adManagerTime > _adManagerDelay)
			{
				_addsShown  = true;				
			}	
		}
	}
	
	/// <summary>
	/// Ignored until _addsShown is true. Disabling all buttons right away prevents a second tap
	/// from starting another taunt coroutine.
	/// </summary>
	private void SelectCombat(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _addsShown)
		{
			StartCoroutine(TauntAndGoToCombat());
			_pressIndicator.SetActiveRecursively(false);
			_startFading = true;
			SoundManager.Instance.PlaySoundEffect(_chooseEnemySound);
			DisableAllButtons();
		}
	}
	
	/// <summary>
	/// Alpha drops by the frame time, so an element at full alpha reaches zero after about one
	/// second.
	/// </summary>
	private void FadeAllElements()
	{
		Color elementColor = new Color(0,0,0,0);
		
		for (int i = 0; i < _uiButtonFade.Length; ++i)
		{				
			elementColor = _uiButtonFade[i].Color;
			elementColor.a -= Time.deltaTime;
			_uiButtonFade[i].Color = elementColor;
		}

		for (int i = 0; i < _packedSpriteFade.Length; ++i)
		{
			elementColor = _packedSpriteFade[i].Color;
			elementColor.a -= Time.deltaTime;
			_packedSpriteFade[i].Color = elementColor;
		}

		for (int i = 0; i < _textFade.Length; ++i)
		{
			elementColor = _textFade[i].Color;
			elementColor.a -= Time.deltaTime;
			_textFade[i].Color = elementColor;
		}

		for (int i = 0; i < _barFade.Length; ++i)
		{
			elementColor = _barFade[i].Color;
			elementColor.a -= Time.deltaTime;
			_barFade[i].Color = elementColor;
		}
	}
	
	////FUNCTIONS FOR THE POTION BUTTONS
	//Consume the pottion and play a cool effect
	private void ConsumePotion(PotionButton button, ItemInventory potion, string potionType)
	{
		if (potion.Amount > 0)
		{
			//Remove potion from inventory
			--potion.Amount;
			
			//Play boost sounds
			if (potionType == "Hp")
			{
				SoundManager.Instance.PlaySoundEffect(_consumePotionHealthSound);
			}
			else if (potionType == "AttackPower")
			{
				SoundManager.Instance.PlaySoundEffect(_consumePotionAttackSound);
			}
			else if (potionType == "Stamina")
			{
				SoundManager.Instance.PlaySoundEffect(_consumePotionStaminaSound);
			}

			button.PotionEffect.GetComponent<Animation>().Play("potionEffect"+potionType);
			int count = Mathf.Min( _potionMax, potion.Amount);
			button.TxtCount.GetComponent<SpriteText>().Text = string.Format( _potionAmountLabel, count);
					
			if (potion.Amount == 0)
			{
				button.Button.GetComponent<UIButton>().Hide(true);
				button.ButtonEmpty.GetComponent<UIButton>().Hide(false);
				button.ButtonText.GetComponent<UIButton>().Hide(false);
				button.TxtGetMore.renderer.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Only acts when Hp is below BaseHp, otherwise it shows the full-health text. Hp is refilled
	/// to BaseHp and copied into StartingHp, so a later death restores full health; the button is
	/// then disabled, allowing one use per screen.
	/// </summary>
	private void ConsumeHpPotion(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (_playerProfile.PlayerConfig.Stats.Hp < _playerProfile.PlayerConfig.Stats.BaseHp)
			{
				ConsumePotion(_buttonHpPotion, _itemHealthPotion, "Hp");
				_playerProfile.PlayerInventory.ConsumeItemHealthPotion();
				_playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
				_buttonHpPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
				_potionTextFeedback.SetText(_healthPotionId);
				_potionTextFeedback.Show();
				
				_lifeBarPlayer.ChangeLife(_playerProfile.PlayerConfig.Stats.Hp, _playerProfile.PlayerConfig.Stats.BaseHp, false);
				_txtHealthIndicator.GetComponent<SpriteText>().Text = string.Format(_healthIndicatorLabel, _playerProfile.PlayerConfig.Stats.Hp, _playerProfile.PlayerConfig.Stats.BaseHp);
				_playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.Hp;
				
				if (GameManager.Instance != null)
				{
					GameManager.Instance.SaveImmediately();
				}
			}
			else
			{
				_potionTextFeedback.SetText(_fullHealthId);
				_potionTextFeedback.Show();
			}
		}
	}
	
	/// <summary>
	/// The visible buff icon serves as the "already used" flag, and Start turns it on for buffs
	/// saved in the profile. The profile and item flags are set before ConsumePotion updates the
	/// count, and the save follows.
	/// </summary>
	private void ConsumeAttackPotion(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && !_buffAttackPotionIcon.renderer.enabled)
		{
			((ItemPotion)_itemAttackPotion.ItemData).Used = true;
			_playerProfile.AttackPotionUsed = true;
			_buffAttackPotionIcon.renderer.enabled = true;
			_potionTextFeedback.SetText(_attackPowerPotionId);
			_potionTextFeedback.Show();
			_buttonAttackPowerPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
			ConsumePotion(_buttonAttackPowerPotion, _itemAttackPotion, "AttackPower");
			_playerProfile.PlayerInventory.ConsumeItemAttackPotion();
			
			if (GameManager.Instance != null)
			{
				GameManager.Instance.SaveImmediately();
			}
		}
	}
	
	/// <summary>
	/// Same flow as the attack potion, with the stamina icon's renderer as the guard and a bounce
	/// animation on it.
	/// </summary>
	private void ConsumeStaminaPotion(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && !_buffStaminaPotionIcon.renderer.enabled)
		{
			((ItemPotion)_itemStaminaPotion.ItemData).Used = true;
			_playerProfile.StaminaPotionUsed = true;
			_buffStaminaPotionIcon.renderer.enabled = true;
			_buffStaminaPotionIcon.GetComponent<Animation>().Play("defenseBuffBounce");
			_potionTextFeedback.SetText(_staminaPotionId);
			_potionTextFeedback.Show();
			_buttonStaminaPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
			ConsumePotion(_buttonStaminaPotion, _itemStaminaPotion, "Stamina");
			_playerProfile.PlayerInventory.ConsumeItemStaminaPotion();
			
			if (GameManager.Instance != null)
			{
				GameManager.Instance.SaveImmediately();
			}
		}
	}
	
	//STORE
	private void GoToStoreHpPotion(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (_addsShown && EventGoToCategoryInStore != null)
			{
				EventGoToCategoryInStore.Invoke("Consumable");
			}
		}
	}
	
	private void GoToStoreAttackPotion(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (EventGoToCategoryInStore != null)
			{
				EventGoToCategoryInStore.Invoke("Consumable");
			}
		}
	}
	
	private void GoToStoreStaminaPotion(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (EventGoToCategoryInStore != null)
			{
				EventGoToCategoryInStore.Invoke("Consumable");
			}
		}
	}

	/// <summary>
	/// On tap it opens an external page through Application.OpenURL.
	/// </summary>
	private void GoToGGN(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Application.OpenURL("http://google.com");
		}
	}

	/// <summary>
	/// The empty string asks the store for an item without naming one.
	/// </summary>
	private void GoToStore(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (EventGoToItemInStore != null)
			{
				EventGoToItemInStore.Invoke(string.Empty);
			}
		}
	}
	
	/// <summary>
	/// The yes button names GoToLeagueMenu as a string together with this controller, so the link
	/// is by name and renaming that method requires updating the string; the no button gets no
	/// callback.
	/// </summary>
	private void ShowConfirmationPopup(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PopupManager.Instance.ShowTwoButtonPopup( _confirmQuitTournamentPopUpTitleTextId, // Title
			                                         _confirmQuitTournamentPopUpBodyTextId, // Body 
			                                         PopupManager.PopupType.Big, // Size
			                                         _confirmQuitTournamentPopUpYesTextId, // Button One
			                                         "GoToLeagueMenu", // Callback for button one
			                                         this, // Assigner for button one
			                                         _confirmQuitTournamentPopUpNoTextId); // Button Two
		}
	}
	
	/// <summary>
	/// Reached only through the popup's named callback; nothing happens when no listener is
	/// attached.
	/// </summary>
	private void GoToLeagueMenu()
	{
		if (EventGoToLeagueMenu != null)
			{
				EventGoToLeagueMenu.Invoke();
			}
	}

	/// <summary>
	/// On tap, asks the shared manager instance to show its more-games view.
	/// </summary>
	private void MoreGames(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PlayhavenManager.Instance.ShowMoreGames();
		}    	
	}

	private void Pause(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
		}    	
	}
	
	//Ienumerator to play the taunt and then go to combat
    private IEnumerator TauntAndGoToCombat()
	{      	
    	// The taunt is cross-faded in, then the coroutine waits one frame at a time until the
    	// animation util reports nothing playing, and only then reports combat 0 as selected.
    	PlayTaunt();
    	
		while(_enemyModel.GetAnimationUtil().IsPlaying())
		{
			yield return null;
		}
		
		if (EventOnCombatSelected != null)
		{
			EventOnCombatSelected.Invoke(0);
		}
	}

	/// <summary>
	/// The delay timer is zeroed here, so the 2.85 s gate counts from Setup rather than from scene
	/// start. Handlers are added only here, and _setup turns false first, so each one is registered
	/// a single time. The select button's own renderer is hidden because the pulsing press
	/// indicator drawn at the same position stands in for it.
	/// </summary>
	private void Setup()
	{
		_adManagerTime = 0;
		
		_setup = false;
		_cameraController.enabled = true;
		_cameraController.JumpToTransform(_tier.Arena.EnemySelectionCamera);
		_enemySelectionCamera.ExecuteIdle(IdleCameraBehaviour.IdleConfig.SLOW);
		_directionalLight.transform.localEulerAngles = _tier.Arena.EnemySelectionLightRotation;
		_txtEnemySelection.renderer.enabled = true;
		_txtEnemyName.renderer.enabled = true;
		_txtEnemyName.GetComponent<SpriteText>().Text = _tier.Combats[0].EnemyData.EnemyStats.NameTextId;
		_txtEnemyRank.renderer.enabled = true;
		_txtEnemyRank.GetComponent<SpriteText>().Text = _tier.Combats[0].EnemyData.EnemyStats.EnemyRank;
		_txtHealthIndicator.renderer.enabled = true;
		_txtProgression.renderer.enabled = true;
		_txtEnemyThreat.renderer.enabled = true;
		_buttonStore.GetComponent<UIButton>().Hide(false);
		_selectCombatButton.renderer.enabled = false;
        _selectCombatButton.GetComponent<UIButton>().AddInputDelegate(SelectCombat);
		_buttonHpPotion.Button.GetComponent<UIButton>().AddInputDelegate(ConsumeHpPotion);
		_buttonAttackPowerPotion.Button.GetComponent<UIButton>().AddInputDelegate(ConsumeAttackPotion);
		_buttonStaminaPotion.Button.GetComponent<UIButton>().AddInputDelegate(ConsumeStaminaPotion);
		_buttonHpPotion.ButtonEmpty.GetComponent<UIButton>().AddInputDelegate(GoToStoreHpPotion);
		_buttonHpPotion.ButtonText.GetComponent<UIButton>().AddInputDelegate(GoToStoreHpPotion);
		_buttonAttackPowerPotion.ButtonEmpty.GetComponent<UIButton>().AddInputDelegate(GoToStoreAttackPotion);
		_buttonAttackPowerPotion.ButtonText.GetComponent<UIButton>().AddInputDelegate(GoToStoreAttackPotion);
		_buttonStaminaPotion.ButtonEmpty.GetComponent<UIButton>().AddInputDelegate(GoToStoreStaminaPotion);
		_buttonStaminaPotion.ButtonText.GetComponent<UIButton>().AddInputDelegate(GoToStoreStaminaPotion);
		_buttonStore.GetComponent<UIButton>().AddInputDelegate(GoToStore);
		_buttonGGN.GetComponent<UIButton>().AddInputDelegate(GoToGGN);
		_buttonMoreGames.GetComponent<UIButton>().AddInputDelegate(MoreGames);
		_buttonQuitTournament.GetComponent<UIButton>().AddInputDelegate(ShowConfirmationPopup);
	}
	
	/// <summary>
	/// Skipped when no enemy model has been spawned.
	/// </summary>
	private void PlayTaunt()
	{		
        if (_enemyModel != null)
        {
            _enemyModel.GetAnimationUtil().CrossFade(_selectedEnemyTauntAnim);
        }
	}
	
	/// <summary>
	/// Unlike DisableAllButtons, this leaves the store, notification, more-games and
	/// quit-tournament buttons usable.
	/// </summary>
	public void DisableAllButtonsExceptStore()
	{
		_buttonHpPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonHpPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonHpPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonAttackPowerPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonAttackPowerPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonAttackPowerPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonStaminaPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonStaminaPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
		_buttonStaminaPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
		_optionsButton.GetComponent<UIButton>().controlIsEnabled = false;
		_selectCombatButton.GetComponent<UIButton>().controlIsEnabled = false;
	}
}
