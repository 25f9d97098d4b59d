/*
 * Runs the two end-of-combat reward screens: a victory window that counts up four reward rows, and
 * a final tournament window shown once the last tier is finished. ShowResultVictoryWindow caches
 * the incoming data and fills the inherited reward slot arrays, then starts the count-up
 * coroutines. Tapping continue then leads to the tournament window, the level-up window or enemy
 * selection. Buying the reward boost refills the same slots with the extra amounts, credits them
 * to the profile and runs the count-up again. HideWindow stops every coroutine and closes all
 * windows before any screen change.
 */
using UnityEngine;
using System;

/// <summary>
/// Carries everything the victory window needs: the running XP and soft currency totals, four pairs
/// of per-row rewards, the item and tournament results kept for the next screen, and a callback
/// fired before the level-up window.
/// </summary>
public class ResultVictoryData
{
	public int CurrentXp {get; set;}
	public int CurrentSc {get; set;}
	public int BaseSoftCurrencyReward { get; set; }
	public int BaseXpReward { get; set; }
	public int EquipmentXpBonus { get; set; }
	public int EquipmentSoftCurrencyBonus { get; set; }
	public int CrowdXpBonus { get; set; }
	public int CrowdSoftCurrencyBonus { get; set; }
	public int FansXpBonus { get; set; }
	public int FansSoftCurrencyBonus { get; set; }
	public ItemData ItemReward { get; set; }
	public float CrowdPerformance { get; set; }
	public ResultTournamentData ResultTournament { get; set; }
	public PlayerProfile Profile { get; set; }
	public Action LevelUpEvent {get; set;}
}

public class CombatVictoryWindowController : CombatWindowController
{
	//PREFABS
	public GameObject _resultVictoryWindowPrefab;
	/// <summary>
	/// Instance of _resultVictoryWindowPrefab made by ShowResultVictoryWindow; all victory labels
	/// and buttons are looked up under it.
	/// </summary>
	private GameObject _victoryWindow;
	
	public GameObject _resultTournamentWindowPrefab;
	/// <summary>
	/// Instance of _resultTournamentWindowPrefab made by ShowResultTournamentWindow.
	/// </summary>
	private GameObject _tournamentWindow;
	
	//OTHER DATA
	private ItemData _rewardedItem;
	/// <summary>
	/// Kept from the victory data so that GoToResultTournament can open the tournament window after
	/// the victory window is closed.
	/// </summary>
	private ResultTournamentData _resultTournamentData;
	
	//BUTTONS
	private UIButton _continueButton;
	/// <summary>
	/// Only assigned by the victory window, yet EnableButtons dereferences it whenever it runs.
	/// </summary>
	private UIButton _moreGamesButton;
	/// <summary>
	/// Starts disabled and is turned on by EnableButtons unless _disableBuyBoost is set.
	/// </summary>
	private UIButton _buyBoostButton;
	
	//BOOST DATA
	private float 	_boostFactorXp;
	private float 	_boostFactorSc;
	/// <summary>
	/// Boost purchases still allowed on this screen, copied from _rewardBoost and reduced by one on
	/// each successful purchase.
	/// </summary>
	private int 	_maxPurchases;
	/// <summary>
	/// Invoked just before the level-up window opens; may be null.
	/// </summary>
	private System.Action LevelUpEvent;
	
	//PUBLIC KNOBS
	public OfferRewardBoost	_rewardBoost	= null;
	
	/// <summary>
	/// Set when no boost purchase remains, so EnableButtons leaves the boost button disabled.
	/// </summary>
	private bool _disableBuyBoost = false;
	
	
	//EDITOR INFO
	[TextId] public string _victoryTitleTextId;
	[TextId] public string _winnerPrizeTextId;
    [TextId] public string _equipmentBonusTextId;
    [TextId] public string _crowdHappinessTextId;
    [TextId] public string _crowdHappinessLevel1TextId;
    [TextId] public string _crowdHappinessLevel2TextId;
    [TextId] public string _crowdHappinessLevel3TextId;
    [TextId] public string _crowdHappinessLevel4TextId;
    [TextId] public string _crowdHappinessLevel5TextId;
    [TextId] public string _moreGamesTextId;
    [TextId] public string _fansTextId;
    [TextId] public string _rewardBoostTextId;
    [TextId] public string _winnerTextId;
    [TextId] public string _winnerDescriptionTextId;
    [TextId] public string _invictusTextId;
    [TextId] public string _invictusDescriptionTextId;
	[TextId] public string _rewardScTitle;
    [TextId] public string _rewardXpTitle;
    
    private void Awake()
    {
        // Init is inherited; it runs once here, before any Show call.
        Init();
    }
    
    // Update is called once per frame
    void Update()
	{
		// Releasing Fire1 while a window is ready and its count-up is running clears
		// _animateProgressBar; nothing else changes here.
		if (Input.GetButtonUp("Fire1") && _ready && _animateProgressBar)
		{
			_animateProgressBar = false;
		}
	}
	
	//VICTORY WINDOW
    public void ShowResultVictoryWindow(ResultVictoryData data)
    {
		// Ready and animating are set first so that the skip input in Update applies to this
		// count-up.
		_ready = true;
		_animateProgressBar = true;
		
		//DATA 
		_disableBuyBoost = false;
		// Item and profile are cached here because ShowResultTournamentWindow reads them later, so
		// this method must run before it.
		_resultTournamentData = data.ResultTournament;
		_rewardedItem = data.ItemReward;
		_playerProfile = data.Profile;
		
		//BUY HELPER
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.CombatResultWin);
		
		//CACHE DATA
		_scTotal = data.CurrentSc;
		_xpCurrent = data.CurrentXp;
		
		// Level-up state is reset for each victory so that a level-up from an earlier combat does
		// not carry over.
		_levelUp = false;
		_statsRewarded = 0;
		_hardCurrencyRewarded = 0;
		
		LevelUpEvent = data.LevelUpEvent;

		//INSTANTIATE WINDOW
        _victoryWindow = WindowManager.Instance.CreateWindow(_resultVictoryWindowPrefab);

		// Every Find path here must exist in the prefab, or the .gameObject access throws.
		GameObject go = _victoryWindow.transform.Find("TitleAnchor/TournamentResultTitlelabel").gameObject;
		go.GetComponent<SpriteText>().Text = _victoryTitleTextId;
		
		go = _victoryWindow.transform.Find("iconXP/coinLabel").gameObject;
		_txtTotalSc = go.GetComponent<SpriteText>();
		
		go = _victoryWindow.transform.Find("buttonMoreGamesAnchor/buttonMoreGames/buttonMoreGamesLabel").gameObject;
		go.GetComponent<SpriteText>().Text = _moreGamesTextId;
		
		_moreGamesButton = _victoryWindow.transform.Find("buttonMoreGamesAnchor/buttonMoreGames").GetComponent<UIButton>();
		_moreGamesButton.AddInputDelegate(MoreGames);
		// Disabled until EnableButtons turns it on, so the player cannot leave during the
		// count-up.
		_moreGamesButton.controlIsEnabled = false;
		
		//XP BAR SETUP
		SetupXpBar(_victoryWindow);
		
		//WINNER PRIZE
		go = _victoryWindow.transform.Find("WinnerPrizeLabel").gameObject;
		go.GetComponent<SpriteText>().Text = _winnerPrizeTextId;
		
        // Slot 0 is the winner prize row; slots 1 to 3 follow for equipment, crowd and fans. Each
        // slot starts with its label at "+0" and its partial at 0, and the target reward is stored
        // for the count-up.
        _txtScReward[0] = _victoryWindow.transform.Find("WinnerPrizeLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
        _txtScReward[0].Text = "+0";
        _scReward[0] = data.BaseSoftCurrencyReward;
		_scPartial[0] = 0;

        _txtXpReward[0] = _victoryWindow.transform.Find("WinnerPrizeLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
        _txtXpReward[0].Text = "+0";
        _xpReward[0] = data.BaseXpReward;
		_xpPartial[0] = 0;

		//EQUIPMENT BONUS
		go = _victoryWindow.transform.Find("EquipmentBonusLabel").gameObject;
		go.GetComponent<SpriteText>().Text = _equipmentBonusTextId;
		
        _txtScReward[1] = _victoryWindow.transform.Find("EquipmentBonusLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
        _txtScReward[1].Text = "+0";
        _scReward[1] = data.EquipmentSoftCurrencyBonus;
		_scPartial[1] = 0;

        _txtXpReward[1] = _victoryWindow.transform.Find("EquipmentBonusLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
        _txtXpReward[1].Text = "+0";
        _xpReward[1] = data.EquipmentXpBonus;
		_xpPartial[1] = 0;
        
        //Crowd message
        SetupCrowdMessage(data.CrowdPerformance);

		_txtScReward[2] = _victoryWindow.transform.Find("CrowdHappinessLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
        _txtScReward[2].Text = "+0";
        _scReward[2] = data.CrowdSoftCurrencyBonus;
		_scPartial[2] = 0;

        _txtXpReward[2] = _victoryWindow.transform.Find("CrowdHappinessLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
        _txtXpReward[2].Text = "+0";
        _xpReward[2] = data.CrowdXpBonus;
		_xpPartial[2] = 0;

		//FANS BONUS
		go = _victoryWindow.transform.Find("FansLabel").gameObject;
		go.GetComponent<SpriteText>().Text = _fansTextId;
		
        _txtScReward[3] = _victoryWindow.transform.Find("FansLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
        _txtScReward[3].Text = "+0";
        _scReward[3] = data.FansSoftCurrencyBonus;
		_scPartial[3] = 0;

        _txtXpReward[3] = _victoryWindow.transform.Find("FansLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
        _txtXpReward[3].Text = "+0";
        _xpReward[3] = data.FansXpBonus;
		_xpPartial[3] = 0;
		
		//BOOST BUTTON
		_boostFactorXp = _rewardBoost.BoostFactorXp;
		_boostFactorSc = _rewardBoost.BoostFactorSc;
		_maxPurchases = _rewardBoost.MaxPurchases;
		
		go = _victoryWindow.transform.Find("buttonBoost/buttonCurrencyLabel").gameObject;
		go.SetActiveRecursively(false);
		
		_buyBoostButton = _victoryWindow.transform.Find("buttonBoost").GetComponent<UIButton>();
		_buyBoostButton.AddInputDelegate(BuyRewardBoost);
		_buyBoostButton.controlIsEnabled = false;
		
		// With no purchases left, the boost button stays disabled once EnableButtons runs.
		if (_maxPurchases <= 0)
		{
			_disableBuyBoost = true;
		}
        
		//HIDDEN FOR RELEASE
        _victoryWindow.transform.Find("FansLabel").gameObject.SetActiveRecursively(false);
		
		
		//CONTINUE BUTTON
        _continueButton = _victoryWindow.transform.Find("buttonBackAnchor/buttonBack").GetComponent<UIButton>();
		_continueButton.AddInputDelegate(ContinueCombatResult);
		_continueButton.controlIsEnabled = false;

		//ANIMATION PROGRESS BAR
		StartCoroutine(AnimateSoftCurrency(0, REWARD_SLOTS));
		StartCoroutine(AnimateXpBar(0, REWARD_SLOTS));
    }
    
    private void SetupCrowdMessage(float performance)
    {
        // The crowd title is a format string whose {0} takes the localized crowd level.
        string msg = LocaleManager.GetString(_crowdHappinessTextId);
        //Get the crowd result for 5 results
        string[] ids = new string[5]{_crowdHappinessLevel1TextId,
	        						_crowdHappinessLevel2TextId,
	        						_crowdHappinessLevel3TextId,
	        						_crowdHappinessLevel4TextId,
	        						_crowdHappinessLevel5TextId};
        
        //from 0 to 1, turn it to an int
        int index = Mathf.RoundToInt(Mathf.Clamp01(performance) * (ids.Length - 1));
        //Get string according to max 5 possible results
        string crowdResult = LocaleManager.GetString(ids[index]);
        
        GameObject go = _victoryWindow.transform.Find("CrowdHappinessLabel").gameObject;
		go.GetComponent<SpriteText>().Text = string.Format(msg,crowdResult);
    }
    
    /// <summary>
    /// Reuses slots 0 and 1 of the reward arrays; _rewardedItem and _playerProfile come from the
    /// earlier victory call.
    /// </summary>
    public void ShowResultTournamentWindow(ResultTournamentData data)
    {
		_ready = true;
		_animateProgressBar = true;
		
		//INSTANTIATE CONFIG
        _tournamentWindow = WindowManager.Instance.CreateWindow(_resultTournamentWindowPrefab);
        Transform t = _tournamentWindow.transform;

		GameObject go = null;

        // PRIZES
        // SC
        go = t.Find("FinalPrizeLabel/CardSC/PrizeNameLabel").gameObject;
        go.GetComponent<SpriteText>().Text = _rewardScTitle;
        
        // XP
        go = t.Find("FinalPrizeLabel/CardXP/PrizeNameLabel").gameObject;
        go.GetComponent<SpriteText>().Text = _rewardXpTitle;
        
        
        
        //REWARDS
		go = t.Find("FinalPrizeLabel/CardSC/PrizeNumberLabel").gameObject;
        // Slots 0 and 1 both point at the same SC and XP labels. The XP amount sits in slot 0 and
        // the SC amount in slot 1, and the other slot of each currency is zero.
        _txtScReward[0]  = go.GetComponent<SpriteText>();
        _txtScReward[0].Text = "+0";
        _scReward[0] = 0;
		_scPartial[0] = 0;

		go = t.Find("FinalPrizeLabel/CardXP/PrizeNumberLabel").gameObject;
        _txtXpReward[0] = go.GetComponent<SpriteText>();
        _txtXpReward[0].Text = "+0";
        _xpReward[0] = data.CurrentXp;
		_xpPartial[0] = 0;
        
		go = t.Find("FinalPrizeLabel/CardSC/PrizeNumberLabel").gameObject;
        _txtScReward[1]  = go.GetComponent<SpriteText>();
        _txtScReward[1].Text = "+0";
        _scReward[1] = data.CurrentSc;
		_scPartial[1] = 0;

		go = t.Find("FinalPrizeLabel/CardXP/PrizeNumberLabel").gameObject;
        _txtXpReward[1] = go.GetComponent<SpriteText>();
        _txtXpReward[1].Text = "+0";
        _xpReward[1] = 0;
		_xpPartial[1] = 0;

		//CHECK IF THERE IS ANY ITEM IN BATTLE
		if(_rewardedItem == null)
		{
			_tournamentWindow.transform.Find("FinalPrizeLabel/ItemPosition").gameObject.SetActiveRecursively(false);
			_tournamentWindow.transform.Find("FinalPrizeLabel/CardXP").position = _tournamentWindow.transform.Find("FinalPrizeLabel/LeftNode").position;
			_tournamentWindow.transform.Find("FinalPrizeLabel/CardSC").position = _tournamentWindow.transform.Find("FinalPrizeLabel/RightNode").position;
		}
		else
		{
			t.Find("FinalPrizeLabel/ItemPosition/SimplifiedCard").GetComponent<SimplifiedCardController>().Fill(_rewardedItem, _playerProfile);
		}
		
		//TOP BAR INFO
        go = _tournamentWindow.transform.Find("iconXP/coinLabel").gameObject;
		_txtTotalSc = go.GetComponent<SpriteText>();

        //CONTINUE BUTTON
        _continueButton = _tournamentWindow.transform.Find("buttonBackAnchor/buttonBack").GetComponent<UIButton>();
		_continueButton.AddInputDelegate(ContinueTournamentResult);
		_continueButton.controlIsEnabled = false;
		
		//WINNER / INVICTUS ICON
		SetupTournamentResultMessage(IsInvictus(_tournament));

		//XP BAR SETUP
		SetupXpBar(_tournamentWindow);
		
        //ANIMATION PROGRESS BAR
		StartCoroutine(AnimateXpBar(0, 2));
			StartCoroutine(AnimateSoftCurrency(0, 2));
    }
    
    private void SetupTournamentResultMessage(bool invictus)
    {
    	// Animation 1 of the packed sprite is used for an invictus result and animation 0 for a
    	// plain win.
    	GameObject go = _tournamentWindow.transform.Find("iconWinner/iconWinner").gameObject;
        GameObject title = _tournamentWindow.transform.Find("iconWinner/iconWinner/winTitle").gameObject;
        GameObject description = _tournamentWindow.transform.Find("basicText").gameObject;
        
        //SHOW
    	if(invictus)
    	{
    		go.GetComponent<PackedSprite>().PlayAnim(1);
    		title.GetComponent<SpriteText>().Text = _invictusTextId;
    		description.GetComponent<SpriteText>().Text = _invictusDescriptionTextId;
    	}
    	else
    	{
			go.GetComponent<PackedSprite>().PlayAnim(0);
    		title.GetComponent<SpriteText>().Text = _winnerTextId;
    		description.GetComponent<SpriteText>().Text = _winnerDescriptionTextId;
    	}
    }
    
    /// <summary>
    /// Returns true only if the first combat of every tier is INVICTUS or FIRST_FINISHED; any other
    /// status ends the loop with false. An empty tier list returns true.
    /// </summary>
    private bool IsInvictus(TournamentData tournament)
    {
    	bool invictus = true;
    	for(int i = 0; i < tournament.Tiers.Length; i++)
    	{
    		if(tournament.Tiers[i].Combats[0].Status != TournamentData.CombatData.CombatStatus.INVICTUS && tournament.Tiers[i].Combats[0].Status != TournamentData.CombatData.CombatStatus.FIRST_FINISHED)
    		{
    			invictus = false;
    			break;
    		}
    	}
    	
		return invictus;
    }
    
    /// <summary>
    /// Looks only at the first combat of the last tier, which counts as finished when its status is
    /// FINISHED or INVICTUS. Needs at least one tier, since an empty list gives index -1.
    /// </summary>
    private bool IsTournamentFinished(TournamentData tournament)
    {
		int lastTier = tournament.Tiers.Length -1; //Last tier index
		if (tournament.Tiers[lastTier].Combats[0].Status == TournamentData.CombatData.CombatStatus.FINISHED || tournament.Tiers[lastTier].Combats[0].Status == TournamentData.CombatData.CombatStatus.INVICTUS)
		{
			return true;
		}
		
		return false;
    }
    
    void HideWindow()
    { 
		// Clearing _ready and stopping every coroutine keeps the count-ups and the skip input off
		// windows that are being closed.
		_ready = false;
		StopAllCoroutines(); 
    	// Closes every window WindowManager holds, not only this controller's.
    	WindowManager.Instance.CloseAllWindows();
    }
    
    protected override void EnableButtons()
    {
    	//BUY BUTON
    	if (!_disableBuyBoost)
    	{
        	_buyBoostButton.controlIsEnabled = true;
       	}
       	
       	//CONTINUE BUTTON
       	_continueButton.controlIsEnabled = true;
       	
       	//MORE GAMES BUTTON
       	_moreGamesButton.controlIsEnabled = true;
    }
    
    
    /// <summary>
    /// A finished tournament goes to the tournament window first, even after a level-up; the
    /// level-up is shown when that window is continued.
    /// </summary>
    private void ContinueCombatResult(ref POINTER_INFO inf)
    {
         if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
         {
         	
         	bool isTournamentFinished = IsTournamentFinished(_tournament);
         	if(isTournamentFinished) //GO TO RESULT SCREEN
         	{
        		GoToResultTournament();
         	}
         	else
         	{
         		if(_levelUp)	//SHOW LEVELUP WINDOW IF NEEDED
         		{
         			// The window is closed before the tutorial callback and the level-up window,
         			// so neither of them opens over the victory screen.
         			HideWindow();
					if (LevelUpEvent != null) LevelUpEvent(); //Notify tutorial
         			ShowLevelUp(_level, _statsRewarded, _hardCurrencyRewarded);
         		}
         		else //GO TO ENEMY SELECTION SCREEN
         		{
         			GoToEnemySelection();
         		}
         	}
         }
	}
    
    /// <summary>
    /// Same level-up handling as the victory screen, except that without a level-up the league menu
    /// follows.
    /// </summary>
    private void ContinueTournamentResult(ref POINTER_INFO inf)
    {
         if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
         {
          	if(_levelUp)
         	{
         		HideWindow();
         		if (LevelUpEvent != null) LevelUpEvent(); //Notify tutorial
         		ShowLevelUp(_level, _statsRewarded, _hardCurrencyRewarded);
         	}
         	else
         	{
				GoToLeagueMenu();
         	}
         }
    }
    
    private void GoToLeagueMenu()
    {
        // With no subscriber the window stays open and the tap does nothing.
        if (EventGoToLeagueMenu != null)
        {
        	HideWindow();
        	EventGoToLeagueMenu.Invoke();
        }
    }
    
    private void GoToEnemySelection()
    {
        // Same rule as the league menu: hide and raise the event only when something listens.
        if (EventGoToEnemySelection != null)
        {
        	HideWindow();
        	EventGoToEnemySelection.Invoke();
        }
    }
    
    //BUY BOOST
    
    private void BuyRewardBoost(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
			// The completion handler is set again before each purchase so that the result comes
			// back to HandleBuyResult.
			_buyHelper.EventBuyProcessCompleted = this.HandleBuyResult;
			_buyHelper.BuyItem(_rewardBoost.StoreDataInfo);
        }
    }
    
    private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result)
	{
		if (result == BuyHelper.BuyResult.Success)
		{
			// _ready and the animate flag are set again so the boosted rows count up, and the skip
			// input works for them, even after the first count-up was skipped.
			_ready = true;
			_animateProgressBar = true;
			//SC ANIMATION FINISHED  AND REWARD UPDATE
			for(int i = 0; i < REWARD_SLOTS; i++)
			{
				// The finished flags are cleared so that the new count-up treats each slot as
				// unfinished again.
				_scAnimationFinished[i] = false;
				
				// A slot's boost is its counted amount times the factor minus one, e.g. 100 XP
				// counted with factor 2 adds (int)(100*1) = 100 more. The result replaces the
				// slot's target, and the cast truncates any fraction.
				_xpReward[i] = (int)(_xpPartial[i] * (_boostFactorXp -1));
				_scReward[i] = (int)(_scPartial[i] * (_boostFactorSc -1));
				
		        // The extra amounts are credited to the profile as soon as the purchase succeeds,
		        // before the count-up shows them.
		        _playerProfile.AddXP(_xpReward[i]);
				_playerProfile.AddSoftCurrency(_scReward[i]);
			}
			
			//BOOST
			_maxPurchases--;
			// When the last allowed purchase is used, the button is disabled at once as well as
			// flagged, because EnableButtons only ever enables it.
			if ( _maxPurchases <= 0)
			{
				_disableBuyBoost = true;
				_buyBoostButton.controlIsEnabled = false;
			}
			
			//ANIMATE
			StartCoroutine(AnimateSoftCurrency(0, REWARD_SLOTS));
			StartCoroutine(AnimateXpBar(0, REWARD_SLOTS));			
		}
	}
    
	/// <summary>
	/// Closes the victory window, then opens the tournament window using the data cached in
	/// ShowResultVictoryWindow.
	/// </summary>
	private void GoToResultTournament()
    {
    	HideWindow();
    	ShowResultTournamentWindow(_resultTournamentData);
    }
	
}
