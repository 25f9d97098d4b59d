/*
 * Builds and drives the window shown after a lost battle. ShowResultDefeatWindow resets the reward
 * state shared with the base controller, creates the window from its prefab, fills its labels and
 * wires its buttons, then starts the XP and coin animations. All buttons start disabled, and the
 * EnableButtons override switches them on. A random equipment slot picks a suggested purchasable
 * item for the tip area. Each exit path (restart, continue, quit ladder) closes every window
 * before raising its event, and nothing happens if that event has no subscriber.
 */
using System.Collections;
using UnityEngine;

/*
* This script controls the behavior of the combat defeat result window.
* It rewards the user with coins and experience, and it shows its buttons.
* The restart button allows to retry the current battle.
* The quit tournament button allows to leave the combat ladder (this applies to the whole ladder)
* The continue button goes on to the level up or to the enemy selection.
**/
public class CombatDefeatWindowController : CombatWindowController 
{
    /** @var OBJECT01 **/
    public GameObject _resultDefeatWindowPrefab;
    /** @var OBJECT02 **/
    private GameObject _defeatWindow;
    
    /** @var OBJECT01 **/
    public GameObject _quitTournamentWindowPrefab;
    /** @var OBJECT02 **/
    private GameObject _quitTournamentWindow;
    
    /** @var ITEM SUGGESTEDITEM **/
    private ItemData _suggestedItem;
    /** @var STORE SUGGESTEDSTORE **/
    private StoreData _suggestedStore;
    
    /** @var BUTTONS **/
    private UIButton _buyButton;
    /// <summary>
    /// Button references are kept in fields because EnableButtons and HandleBuyResult change them
    /// after the window is built.
    /// </summary>
    private UIButton _restartButton;
    private UIButton _continueButton;
    private UIButton _quitTournamentButton;
    private UIButton _moreGamesButton;
    /// <summary>
    /// The buy button's GameObject is kept so a successful purchase can hide the whole button.
    /// </summary>
    private GameObject _buyButtonObject;
    
    /** @var STRINGS **/
    [TextId]
    public string _defeatTitleId;
    /// <summary>
    /// Title, prize and button labels are given these ids directly as text, while the tip and
    /// buy-button strings go through LocaleManager.GetString.
    /// </summary>
    [TextId]
    public string _consolationPrizeId;
    [TextId]
    public string _moreGamesTextId;
    [TextId]
    public string _buySugestedItemTextId;
    [TextId]
    public string _quitTournamentTextId;
    [TextId]
    public string _restartBattleTextId;
    [TextId]
    public string _confirmQuitTournamentPopUpTitleTextId;
    [TextId]
    public string _confirmQuitTournamentPopUpBodyTextId;
    [TextId]
    public string _confirmQuitTournamentPopUpYesTextId;
    [TextId]
    public string _confirmQuitTournamentPopUpNoTextId;
    /// <summary>
    /// The four slot tips are looked up by equip type in SetupSuggestedItem, and the generic tip is
    /// used when the item has no equip type.
    /// </summary>
    [TextId]
    public string _tipIncreaseArmorTextId;
    [TextId]
    public string _tipIncreaseHelmetTextId;
    [TextId]
    public string _tipIncreaseShieldTextId;
    [TextId]
    public string _tipIncreaseWeaponTextId;
    [TextId]
    public string _tipIncreaseGenericTextId;
    
    /** @var DEFINITIONS **/
   	public System.Action EventRestartBattle;
    /// <summary>
    /// Raised by LeaveToLeagueMenu with the arguments false, false, true.
    /// </summary>
    public System.Action<bool, bool, bool> EventEndCombat;

    public CombatDefeatWindowController()
    {
        
    }
    
    void Awake()
    {
        Init();
    }
    
    void Update()
    {
        // Releasing Fire1 while the window is ready clears _animateProgressBar, which
        // ShowResultDefeatWindow sets again on each show.
        if ( Input.GetButtonUp( "Fire1" ) && _ready ) {
            if ( _animateProgressBar ) {
                _animateProgressBar = false;
            }
        }
    }
    //-----------------------------------
    // METHODS
    //-----------------------------------
    /**
    * @method ShowResultDefeatWindow
    */
    public void ShowResultDefeatWindow( ResultDefeatData data )
    {
        // RESET
        _ready = true;
        // These values are cleared on every show so nothing carries over from an earlier result.
        _animateProgressBar = true;
        _levelUp = false;
        _statsRewarded = 0;
        _hardCurrencyRewarded = 0;
        
        // BUY HELPER
        _playerProfile = data.Profile;
		// The buy helper is created for the lost-combat screen, and BuySuggestedItem uses it
		// later.
		_buyHelper = BuyHelperFactory.Instance.Create( BuyHelper.ScreenID.CombatResultLost );
        
        // BASICS
        _scTotal = data.CurrentSc;
        _xpCurrent = data.CurrentXp;
        _defeatWindow = WindowManager.Instance.CreateWindow( _resultDefeatWindowPrefab );
        
        // LABELS
        GameObject _temp = _defeatWindow.transform.Find( "TitleAnchor/TournamentResultTitlelabel" ).gameObject;
        SpriteText _defeatTitle = _temp.GetComponent<SpriteText>();
        _defeatTitle.Text = _defeatTitleId;
        
        // CONSOLATION PRIZE
        _temp = _defeatWindow.transform.Find( "ConsolationPrizeLabel" ).gameObject;
        SpriteText _consoltationPrize = _temp.GetComponent<SpriteText>();
        _consoltationPrize.Text = _consolationPrizeId;
        
        // REWARDS
        _temp = _defeatWindow.transform.Find( "ConsolationPrizeLabel/iconCoin/rewardCoinLabel" ).gameObject;
        // Only slot 0 of the reward arrays is used. The label starts at "+0" and the partial value
        // at 0, so the counters begin from zero.
        _txtScReward[ 0 ] = _temp.GetComponent<SpriteText>();
        _txtScReward[ 0 ].Text = "+0";
        _scReward[ 0 ] = data.BaseSoftCurrencyReward;
        _scPartial[ 0 ] = 0;
        _temp = _defeatWindow.transform.Find( "ConsolationPrizeLabel/iconXP/rewardXPLabel" ).gameObject;
        _txtXpReward[ 0 ] = _temp.GetComponent<SpriteText>();
        _txtXpReward[ 0 ].Text = "+0";
        _xpReward[ 0 ] = data.BaseXpReward;
        _xpPartial[ 0 ] = 0;
        
        // TOTALS
        _temp = _defeatWindow.transform.Find( "coinLabel" ).gameObject;
        _txtTotalSc = _temp.GetComponent<SpriteText>();
        
        // MORE GAMES
        _temp = _defeatWindow.transform.Find( "buttonMoreGamesAnchor/buttonMoreGames/buttonMoreGamesLabel" ).gameObject;
        SpriteText _moreGames = _temp.GetComponent<SpriteText>();
        _moreGames.Text = _moreGamesTextId;
        
        // QUIT TOURNAMENT
        _temp = _defeatWindow.transform.Find( "buttonMoreGamesAnchor/buttonQuitTournament/buttonQuitTournamentLabel" ).gameObject;
        SpriteText _quitTournamentLabel = _temp.GetComponent<SpriteText>();
        _quitTournamentLabel.Text = _quitTournamentTextId;
        
        // RESTART BATTLE
        _temp = _defeatWindow.transform.Find( "buttonMoreGamesAnchor/buttonRestartBattle/buttonRestartBattleLabel" ).gameObject;
        SpriteText _restartBattle = _temp.GetComponent<SpriteText>();
        _restartBattle.Text = _restartBattleTextId;
        
        // BUTTONS
        _moreGamesButton = _defeatWindow.transform.Find( "buttonMoreGamesAnchor/buttonMoreGames" ).GetComponent<UIButton>();
        _moreGamesButton.AddInputDelegate( MoreGames );
        // Every button starts disabled and is only switched on by EnableButtons.
        _moreGamesButton.controlIsEnabled = false;
        
        _restartButton = _defeatWindow.transform.Find( "buttonMoreGamesAnchor/buttonRestartBattle" ).GetComponent<UIButton>();
        _restartButton.AddInputDelegate( ConfirmRestartBattle );
        _restartButton.controlIsEnabled = false;
        
        _continueButton = _defeatWindow.transform.Find( "buttonBackAnchor/buttonBack" ).GetComponent<UIButton>();
        _continueButton.AddInputDelegate( Continue );
        _continueButton.controlIsEnabled = false;
        
        _quitTournamentButton = _defeatWindow.transform.Find( "buttonMoreGamesAnchor/buttonQuitTournament" ).GetComponent<UIButton>();
        _quitTournamentButton.AddInputDelegate( ConfirmQuitTournament );
        _quitTournamentButton.controlIsEnabled = false;
        
        // BUY BUTTON
        _buyButtonObject = _defeatWindow.transform.Find( "TipLabel/buttonBuy" ).gameObject;
        _buyButton = _buyButtonObject.GetComponent<UIButton>();
        // The buy button gets its tap handler only in SetupSuggestedItem, and only when an item
        // was found.
        _buyButton.controlIsEnabled = false;
        
        // SUGESTED ITEM
        SetupSuggestedItem();
        
        // XP BAR
        SetupXpBar( _defeatWindow );
        // The coroutines start after SetupSuggestedItem, so the tip area is already filled when
        // the animations begin.
        StartCoroutine( AnimateXpBar( 0, 1 ) );
        StartCoroutine( AnimateSoftCurrency( 0, 1 ) );
    }
    
    private void SetupSuggestedItem()
    {
        // Indexed by the integer value of EquipType, so the order helmet, armor, shield, weapon
        // must match that enum's numbering.
        string[] _textArray = new string[] {
            _tipIncreaseHelmetTextId,
            _tipIncreaseArmorTextId,
            _tipIncreaseShieldTextId,
            _tipIncreaseWeaponTextId
        };
        
        _suggestedItem = null;
        _suggestedStore = SearchSuggestedItem();
        
        // With no suggestion, the item card is hidden. _suggestedItem stays null, so EnableButtons
        // leaves the buy button disabled.
        if ( _suggestedStore == null ) {
            _defeatWindow.transform.Find( "TipLabel/ItemPosition" ).gameObject.SetActiveRecursively( false );
        } else {
            _suggestedItem = _suggestedStore.ItemData;
            string _buttonLabelString = LocaleManager.GetString( _buySugestedItemTextId );
            _defeatWindow.transform.Find( "TipLabel/buttonBuy/buttonLabel" ).GetComponent<SpriteText>().Text = _buttonLabelString;
            _buyButton.AddInputDelegate( BuySuggestedItem );
            
            _defeatWindow.transform.Find( "TipLabel/ItemPosition/SimplifiedCard" ).GetComponent<SimplifiedCardController>().Fill( _suggestedItem, _playerProfile );
            
            // The item is cast with as, so an item that is not an ItemEquippable reaches
            // GetEquipType as null.
            ItemEquippable.EquipType _equipType = ItemEquippable.GetEquipType( _suggestedItem as ItemEquippable );
            
            string _tipLabelString;
            
            if ( _equipType != ItemEquippable.EquipType.NONE ) {
                _tipLabelString = LocaleManager.GetString( _textArray[ (int)_equipType ] );
            } else {
                _tipLabelString = LocaleManager.GetString( _tipIncreaseGenericTextId );
            }
            
            _defeatWindow.transform.Find( "TipLabel" ).GetComponent<SpriteText>().Text = _tipLabelString;
        }
    }
    
    public StoreData SearchSuggestedItem()
    {
        ItemEquippable.EquipType _originalEquip = ItemEquippable.EquipType.Helmet;
        ItemEquippable.EquipType _finalEquip = ItemEquippable.EquipType.Weapon;
        // The integer overload of Random.Range excludes its upper bound, so adding 1 lets Weapon
        // be picked as well as Helmet and the slots between.
        ItemEquippable.EquipType _suggestedEquip = ( ItemEquippable.EquipType )Random.Range( (int)_originalEquip, (int)_finalEquip + 1 );
        
        ArrayList _itemArray = new ArrayList();
            ItemSugestionController.GetSpecialSuggestedItemOfType( ref _itemArray, _playerProfile, _suggestedEquip, false );
            
        StoreData _equippable = null;
            
        // Returns the first entry whose IapCost is valid. An empty list, or one with no valid
        // cost, gives null.
        for ( int i = 0; i < _itemArray.Count; i++ ) {
            _equippable = _itemArray[ i ] as StoreData;
            if ( _equippable.IapCost.IsValid() ) {
                return _equippable;
            }
        }
        return null;
    }
    
    private void HideWindow()
    {
        // Coroutines are stopped first so the XP and coin animations do not keep running after the
        // windows close.
        StopAllCoroutines();
        _ready = false;
        // Every open window is closed, not only the defeat window.
        WindowManager.Instance.CloseAllWindows();
    }
    
    //-----------------------------------
    // VIRTUAL METHODS
    //-----------------------------------
    /**
    * @method EnableButtons
    */
    protected override void EnableButtons()
    {
        // The buy button is enabled only when SetupSuggestedItem found an item.
        if ( _suggestedItem != null ) {
            _buyButton.controlIsEnabled = true;
        }
        _restartButton.controlIsEnabled = true;
        _continueButton.controlIsEnabled = true;
        _quitTournamentButton.controlIsEnabled = true;
        _moreGamesButton.controlIsEnabled = true;
    }
    
    //-----------------------------------
    // EVENTS
    //-----------------------------------
    /**
    * @method ConfirmRestartBattle
    */
    private void ConfirmRestartBattle(ref POINTER_INFO inf)
    {
        // Restarts on tap with no confirmation popup.
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
            RestartBattle();
        }
    }
    
    /**
    * @method ConfirmQuitTournament
    */
    private void ConfirmQuitTournament(ref POINTER_INFO inf)
    {
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
            // The yes button is given the method name "QuitTournament" and this controller.
            // QuitTournament has no other caller here.
            PopupManager.Instance.ShowTwoButtonPopup(
                _confirmQuitTournamentPopUpTitleTextId,
                _confirmQuitTournamentPopUpBodyTextId,
                PopupManager.PopupType.Big,
                _confirmQuitTournamentPopUpYesTextId,
                "QuitTournament",
                this,
                _confirmQuitTournamentPopUpNoTextId );
        }
    }
    
    /**
    * @method QuitTournament
    */
    private void QuitTournament()
    {
        LeaveToLeagueMenu();
    }
    
    /**
    * @method Continue
    */
    private void Continue(ref POINTER_INFO inf)
    {
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
            // _levelUp is cleared on each show and is not set in this class. When true, the
            // level-up screen gets the level and the rewarded stats and hard currency.
            if ( _levelUp ) {
                HideWindow();
                ShowLevelUp( _level, _statsRewarded, _hardCurrencyRewarded );
            } else {
                GoToEnemySelection();
            }
        }
    }
    
    /**
    * @method GoToEnemySelection
    */
    private void GoToEnemySelection()
    {
        // With no subscriber the window stays open and the tap does nothing.
        if ( EventGoToEnemySelection != null ) {
            HideWindow();
            EventGoToEnemySelection();
        }
    }
    
    /**
    * @method RestartBattle
    */
    private void RestartBattle()
    {
        // The window is hidden before the event is raised, so the handler runs with no windows
        // open.
        if ( EventRestartBattle != null ) {
            HideWindow();
            EventRestartBattle();
        }
    }
    
    /**
    * @method GoToLeagueMenu
    */
    private void GoToLeagueMenu(ref POINTER_INFO inf)
    {
        // Does the same as QuitTournament on tap, but without the popup.
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
            LeaveToLeagueMenu();
        }
    }
    
    /**
    * @method LeaveToLeagueMenu
    */
    private void LeaveToLeagueMenu()
    {
        // Both events must have subscribers. The combat-end event is raised before the league-menu
        // event.
        if ( EventGoToLeagueMenu != null && EventEndCombat != null ) {
            HideWindow();
            EventEndCombat( false, false, true );
            EventGoToLeagueMenu();
        }
    }
    
    /**
    * @method BuySuggestedItem
    */
    private void BuySuggestedItem(ref POINTER_INFO inf)
    {
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _suggestedStore != null ) {
            // The completion callback is assigned rather than added, so each tap replaces any
            // earlier handler.
            _buyHelper.EventBuyProcessCompleted = HandleBuyResult;
            _buyHelper.BuyItem( _suggestedStore );
        }
    }

    private void HandleBuyResult( StoreData storeData, BuyHelper.BuyResult result )
    {
        // Only a successful purchase changes the window. After it, the buy button is disabled and
        // hidden, and the restart button stops restarting and acts as Continue instead.
        if ( result == BuyHelper.BuyResult.Success ) {
            _buyButton.controlIsEnabled = false;
            _buyButtonObject.SetActiveRecursively( false );
            _restartButton.RemoveInputDelegate( ConfirmRestartBattle );
            _restartButton.AddInputDelegate( Continue );
        }
    }
}
