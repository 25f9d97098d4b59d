/*
 * Runs the in-combat pause overlay. Restart, surrender, quit-tournament and settings buttons each
 * open a confirmation popup whose OK handler is passed by method name and called back on this
 * object. Those handlers lock the overlay, close windows and raise the Action events the owner
 * assigns. A mini store lists suggested items in a scrolling card list, and card buy requests go
 * through a BuyHelper whose result shows popups and raises inventory events. _suggestedItens must
 * be filled through SetPlayerPorifle before Awake reads its Count.
 */
using System;
using UnityEngine;
using System.Collections;

public class PauseOverlay : MonoBehaviour
{
    public GameObject _restartObject;
    public GameObject _surrenderObject;
    public GameObject _quitTournamentObject; // Used for the tournament/league tweak
    public GameObject _settingsObject;

    [TextId] public string _warningTextId;
    [TextId] public string _restartWarningTextId;
    [TextId] public string _surrenderWarningTextId;
    [TextId] public string _quitWarningTextId; // Used for the tournament/league tweak

    [TextId] public String _remotePurchaseSuccessfulTitleTextId;
    [TextId] public String _remoteRestartBattleTextId;    
    [TextId] public String _remotePurchaseSuccessfulTextId;
    [TextId] public String _remotePotionPurchaseSuccessfulTextId;
    [TextId] public String _remotePurchaseFailTitleTextId;
    [TextId] public String _remotePurchaseFailTextId;



    public  GameObject _optionsObject;
    public UIPageScrollList _UIList;
    private UIButton _restartButton;
    private UIButton _surrenderButton;
    private UIButton _quitTournamentButton; // Used for the tournament/league tweak
    private UIButton _settingsButton;
    
    /// <summary>
    /// Suggested StoreData entries; each index is the data for the list card at the same index in
    /// FillCardData.
    /// </summary>
    private ArrayList _suggestedItens;
    
    public Action EventRestart;
    public Action EventGoToLeagueMenu;
    public Action EventSettings;
    public Action<ItemPotion> EventUpdateInventory;
    public Action EventUpdatePotionImages;
    public Action EventSurrender;
    /// <summary>
    /// Surrender raises it with (false, false, false) and quitting the tournament with (false,
    /// false, true).
    /// </summary>
    public Action<bool, bool, bool> EventCombatEnd;

    /// <summary>
    /// Card index the arrow keys scroll to, kept within 0 and _UIList.Count - 1.
    /// </summary>
    public int _itemSelectedIndex = 0;

    private BuyHelper _buyHelper;

    private PlayerProfile _mainPlayerProfile;


    /// <summary>
    /// Set by DisableAllButtons and cleared by EnableAllButtons; while true, BuyItem ignores card
    /// purchase requests.
    /// </summary>
    private bool _blockPurchase;
    /// <summary>
    /// Set false in Awake and true when the settings panel is opened.
    /// </summary>
    private bool _pause;

    public bool Pause
    {
        get { return _pause; }
        set { _pause = value; }
    }

	void Awake () 
    {
        _restartButton = _restartObject.GetComponent<UIButton>();
        _restartButton.AddInputDelegate(OnRestart);

        _surrenderButton = _surrenderObject.GetComponent<UIButton>();
        _surrenderButton.AddInputDelegate(OnSurrender);

        _quitTournamentButton = _quitTournamentObject.GetComponent<UIButton>();  // Used for the tournament/league tweak
        _quitTournamentButton.AddInputDelegate(OnQuitTournament);

        _settingsButton = _settingsObject.GetComponent<UIButton>();
        _settingsButton.AddInputDelegate(OnSettings);

        // The fill and free callbacks are assigned before Init so the cards Init builds can be
        // filled from _suggestedItens.
        _UIList.EventFillData = FillCardData;
        _UIList.EventFreeData = FreeCardData;
        _UIList.Init(_suggestedItens.Count);

        _pause = false;

        _itemSelectedIndex = 0;
    }
    

    void Update()
    {
        // At index 0, Left gives -1, which is clamped back to 0; with 3 cards at index 2, Right
        // gives 3, which is clamped to 2.
        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            _itemSelectedIndex--;
            if (_itemSelectedIndex <= 0)
                _itemSelectedIndex = 0;

            _UIList.ScrollToItemIndex(_itemSelectedIndex, 1.0f);
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            _itemSelectedIndex++;
            if (_itemSelectedIndex >= _UIList.Count)
                _itemSelectedIndex = _UIList.Count - 1;

            _UIList.ScrollToItemIndex(_itemSelectedIndex, 1.0f);
        }
    }

    public void InitBuyHelper()
    {
        // Every purchase result from this helper is routed to BuyResult.
        _buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.MiniStore);
        _buyHelper.EventBuyProcessCompleted = BuyResult;
    }


    public void InitMiniStore()
    {
        InitBuyHelper();

        // The list is created once and then passed by ref so each suggestion call can add to it.
        if (_suggestedItens == null)
            _suggestedItens = new ArrayList();

        // Health, attack-power and stamina potions are requested first, then the general
        // suggestions, which read _mainPlayerProfile, so the profile must be set before this runs.
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, PlayerPotionSystem.PotionTypes.Health, false);
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, PlayerPotionSystem.PotionTypes.AttackPowerBuff, false);
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, PlayerPotionSystem.PotionTypes.StaminaBuff, false);

        ItemSugestionController.GetAllSuggestedItens(ref _suggestedItens, _mainPlayerProfile, false);
        
    }

    public void SetPlayerPorifle(PlayerProfile profile)
    {
        // The profile is stored before InitMiniStore so that the item suggestions and card data
        // can use it.
        _mainPlayerProfile = profile;
        InitMiniStore();    
    }
    
    private void FillCardData(IUIListObject card, int index)
    {
        // The "as" cast gives null if the entry is not a StoreData.
        StoreData data = _suggestedItens[index] as StoreData;
        card.gameObject.GetComponent<ItemCardController>().FillData(data, _mainPlayerProfile, false);
        card.gameObject.GetComponent<ItemCardController>().EventBuy = BuyItem;
        card.gameObject.GetComponent<ItemCardController>().EventNotEnoughCurrency = NotEnoughCurrency;        
    }

    private void NotEnoughCurrency(StoreData storeData,
                                   ItemCardController.CurrencyType currencyType,
                                   float amountNeeded)
    {
        // The currency type and missing amount are not used; the item is handed to the buy helper
        // as in a normal purchase.
        _buyHelper.BuyItem(storeData);
    }

    private void FreeCardData(IUIListObject card, int index)
    {
        card.gameObject.GetComponent<ItemCardController>().FreeData();
    }

    private void BuyItem(StoreData storeData)
    {
        if (!_blockPurchase)
        {            
            _buyHelper.BuyItem( storeData );
        }
    }

    /// <summary>
    /// Only the minimum-level failure and the two success results are handled; any other result
    /// does nothing here.
    /// </summary>
    public void BuyResult(StoreData storeData, BuyHelper.BuyResult result)
    {
        switch(result)
        {
            case BuyHelper.BuyResult.FailedMinimumLevel:
                PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, _remotePurchaseFailTextId, PopupManager.PopupType.Small);
                break;

            case BuyHelper.BuyResult.Success:
            case BuyHelper.BuyResult.SugestedItemSuccess:

                // A potion updates the inventory and potion images; any other item shows a popup
                // whose OK calls EventSurrenderStorePopUp by name. EventUpdateInventory and
                // EventUpdatePotionImages are invoked without a null check, so both must be
                // assigned.
                ItemPotion potion = storeData.ItemData as ItemPotion;
                if (potion != null)
                {
                    PopupManager.Instance.ShowSimplePopup(_remotePurchaseSuccessfulTitleTextId, _remotePotionPurchaseSuccessfulTextId, PopupManager.PopupType.Small);
                    EventUpdateInventory(potion);
                    EventUpdatePotionImages();
                }
                else
                {
                    PopupManager.Instance.ShowSingleButtonPopup(_remotePurchaseSuccessfulTitleTextId, _remoteRestartBattleTextId, PopupManager.PopupType.Small, "OK", "EventSurrenderStorePopUp", this);
                }

                // Redraws the existing cards so they reflect the purchase.
                _UIList.RefreshListItems();
                break;
        }
    }


    public void EnableAllButtons()
    {
        // Collects the UIButtons under this overlay and toggles each button's whole game object.
        UIButton[] allButtons  = gameObject.GetComponentsInChildren<UIButton>();

        for (int i = 0; i < allButtons.Length; i++)
        {
            allButtons[i].gameObject.SetActiveRecursively(true);
        }

        _blockPurchase = false;
    }

    public void DisableAllButtons()
    {
        UIButton[] allButtons  = gameObject.GetComponentsInChildren<UIButton>();

        for (int i = 0; i < allButtons.Length; i++)
        {
            allButtons[i].gameObject.SetActiveRecursively(false);
        }

        // Blocks card purchases along with hiding the buttons, so no buy can start after a
        // confirmation.
        _blockPurchase = true;
    }

	// Called when the "ok" in the warning popup is pressed
    private void EventSurrenderPopUp()
    {
        // Does nothing without a surrender listener. Buttons are locked first so no further taps
        // or buys slip in, then windows close, then combat end is reported before the surrender
        // event.
        if ( EventSurrender != null )
        {
            DisableAllButtons();
            WindowManager.Instance.CloseAllWindows();
            this.EventCombatEnd(false, false, false);
            this.EventSurrender();
        }
    }
	
	// Called when the "ok" in the warning popup is pressed
    private void EventQuitTournamentPopUp()                      // Used for the tournament/league tweak
    {
    	// Same sequence as surrender, but the third combat-end flag is true and the league menu
    	// event is raised.
    	if ( EventGoToLeagueMenu != null )
    	{
    	    DisableAllButtons();
    	    WindowManager.Instance.CloseAllWindows();
    	    this.EventCombatEnd(false, false, true);
    	    this.EventGoToLeagueMenu();
    	}
    }
	
	    /// <summary>
	    /// Reached from the store success popup; it surrenders without raising EventCombatEnd.
	    /// </summary>
	    private void EventSurrenderStorePopUp()
    {
        if ( EventSurrender != null )
        {
            DisableAllButtons();
            WindowManager.Instance.CloseAllWindows();
            this.EventSurrender();
        }
    }

	// Called when the "ok" in the warning popup is pressed
    private void EventRestartPopUp()
    {
        // EventRestart is invoked without a null check, and windows close only after it returns.
        DisableAllButtons();
        EventRestart();
        WindowManager.Instance.CloseAllWindows();
    }

    private void EventCancelPopUp()
    {
        WindowManager.Instance.CloseAllWindows();
    }

    private void OnRestart(ref POINTER_INFO inf)
    {  
        // Only taps open the popup; other pointer events are ignored.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {            
            // The string must match a method name on this class, because the popup calls its OK
            // handler by name, so renaming EventRestartPopUp breaks the button.
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _restartWarningTextId , PopupManager.PopupType.Small, "OK", "EventRestartPopUp", this, "Cancel");
        }
    }
    
    private void OnSurrender(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _surrenderWarningTextId , PopupManager.PopupType.Small, "OK", "EventSurrenderPopUp", this, "Cancel");
        }
    }
    
    private void OnQuitTournament(ref POINTER_INFO inf)              // Used for the tournament/league tweak
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _quitWarningTextId , PopupManager.PopupType.Small, "OK", "EventQuitTournamentPopUp", this, "Cancel");
        }
    }

    private void OnSettings(ref POINTER_INFO inf)
    {  
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {            
            // Close Pause Menu, open settings
            _optionsObject.SetActiveRecursively(true);
            // The overlay hides itself while the options object is shown, and the flag records
            // that the settings panel was opened.
            this.gameObject.SetActiveRecursively(false);
            _pause = true;
        }
    }
}
