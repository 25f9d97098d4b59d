using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/** \addtogroup UI
	@{
*/

/** \class StoreController
 * Implements the functionality of the store. Creates the list of items, handles the filters, executes the purchase process and controls the feedback.
 */
public class StoreController : MonoBehaviour
{	
	/// <summary>
	/// Cap for the currency labels only; larger balances display as 9999999 while the profile keeps
	/// the real value.
	/// </summary>
	private const int _labelCurrencyMaxValue = 9999999;
	
	public	UIPageScrollList			_list;
	public FilterController	_filterController;
	
	public Action	EventGoToLeagueMenu;
	public Action	EventGoToEnemySelection;
	public Action	EventPlayerStats;
		
	public SpriteText	_softCurrencyLabel;
	public SpriteText	_hardCurrencyLabel;
	
	public UIButton		_btnBack;
	public UIButton		_btnPlayerStats;
	public UIButton		_btnGGN;
	
	public PackedSprite	_statsPointsBuffer;
	
	public GameObject _storeNewOfferTag;
	public GameObject _storeGWalletOfferTag;
	public GameObject _storeSVIPOfferTag;
	public GameObject _storeGVIPOfferTag;	
	
	public Transform _storeNewOfferAnchor;
	
	ButtonOffer	_btnOffer;
	
	int			_itemSelectedIndex;
	int			_filterSeletedIndex;
	
	//this category setup the store filters
	public StoreCategoryDataList	_storeCategoryDataList;
	
	
	public	GameObject		_compareWindowPrefab;
	public	GameObject		_detailWindowPrefab;
	public	GameObject		_cursorbutton;

	bool					_compareWindowVisible = false;
	
	[TextId]
	public	string			_respecTitle;
	[TextId]
	public	string			_respecDescription;
	[TextId]
	public	string			_respecBtnYes;
	[TextId]
	public	string			_respecBtnNo;
	
	PlayerProfile				_playerProfile;
	string						_initialCategory;
	string						_initialItem;
	Dictionary<string, int>		_categoryIndexes;
	IEnumerable<StoreData>      _storeItemList;
	GameObject					_compareWindow;
	BuyHelper					_buyHelper;
	StoreData					_storeDataBuffer;
	bool						_success;
	
	public UIPageScrollList ListWrapper
	{
		get { return _list; }
	}
		
	public BuyHelper BuyHelperWrapper
	{
		get { return _buyHelper; }
	}

	bool _tournamentFinished;
	
	string _cardFeedbackText;
	
	public string _bankId;
	bool _showBankPlayHaven = false;
	
	[TextId]
	public string _purchaseFailTextId;

	[TextId]
	public string _notEnoughLevel;
	
	int _ggnNotification = 0;
	
	public int GGNNotification
	{
		get { return _ggnNotification; }
		set { _ggnNotification = value; }
	}
	
	///! Coroutine to check GGN messages
	public System.Collections.IEnumerator CheckGGN()
	{
		yield return null;
	}
	
	void OnApplicationPause (bool pause) 
	{
		if (!pause)
		{
			StartCoroutine(CheckGGN());
		}
	}
	
	///! Init Method that receives the playerprofile, the store database and the empty store GameObject.
	public void Init(PlayerProfile playerProfile, StoreDatabase storeDatabase, GameObject background, bool tournamentFinished)
	{
		_playerProfile = playerProfile;
		_tournamentFinished = tournamentFinished;
		
		// Deferred LINQ query: it is re-evaluated on every enumeration, so ElementAt and Count()
		// see current inventory. An owned equippable with KeepVisibleOnStoreIfOwned stays listed
		// even when hidden; subscriptions are never listed.
		_storeItemList = from i in storeDatabase
							where (ItemData.GetItemType(i.ItemData) != ItemData.ItemType.Subscription 
									&&
									(i.VisibleOnStore
									||
									 (i.KeepVisibleOnStoreIfOwned && ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Equippable
									  && _playerProfile.PlayerInventory.GetItemAmount(i.ItemData) > 0))) 
						orderby i.Order ascending
						select i;
		
		_btnGGN.gameObject.SetActiveRecursively( false);

		_showBankPlayHaven = true;
	}
	
	///! Set the starting Tab from the Parameters
	public void SetInitialCategory(string category)
	{
		_initialCategory = category;
	}
	
	///! Set the starting Item from the Parameters
	public void SetInitialItem(string itemName)
	{
		_initialItem = itemName;
	}
	
	/// <summary>
	/// Maps each category to the list index where a filter tap should scroll. Items are sorted by
	/// Order, so a category is assumed contiguous; if it reappears later its entry is overwritten
	/// with the later start.
	/// </summary>
	void BuildCategoryTable()
	{
		if(_categoryIndexes == null)
		{
			_categoryIndexes = new Dictionary<string, int>();
		}
		int index = 0;
		string currCat = string.Empty;
		foreach(StoreData item in _storeItemList)
		{
			// Starts as empty so the first item always opens a new category entry.
			if(currCat != item.Category)
			{
				currCat = item.Category;
				_categoryIndexes[currCat] = index;
			}

			// For categories flagged IsAlignedByEquipped the target moves to the equipped item
			// instead of the category start, e.g. equipped item at index 7 in a category starting
			// at 4 gives 7.
			if (_playerProfile.IsEquipped(item.ItemData))
			{
				foreach (var category in _storeCategoryDataList.Categories)
				{
					if (category.CategoryId == item.Category && category.IsAlignedByEquipped)
					{
						_categoryIndexes[currCat] = index;
						break;
					}
				}
			}

			index++;
		}
	}
	
    ///! Awake instantiate the Buy Helper and the offer tag.
	public void Awake()
	{
		// Runs before Start, so the buy helper exists when Start subscribes BuyResult to it.
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);

		// Init has not run yet when Awake fires, so these see a null profile: labels stay
		// untouched and the stat-points indicator is hidden.
		PlayerStatsChanged();
		StatPointsChanged();
		
		DecideOffer();
	}
	
	void DecideOffer()
	{
		if( _storeNewOfferTag != null && _storeNewOfferAnchor != null )
		{
			GameObject newOfferTag = _storeNewOfferTag;
			
			if( newOfferTag != null )
			{
				if (_btnOffer != null)
					Destroy(_btnOffer.gameObject);
				// Instantiate offer tag under the offer anchor transform
				newOfferTag = (GameObject)GameObject.Instantiate( newOfferTag );
				Utils.SetParent(newOfferTag.transform, _storeNewOfferAnchor);
				_btnOffer = newOfferTag.GetComponent<ButtonOffer>();
				_btnOffer.HitArea.AddInputDelegate(OnOfferTap);
			}
		}
	}
		
	///! Start all the list stuff and start the CheckGGN Coroutine
	public void Start()
	{
		// Null when Init was never called; the list, filters and buy handler are then left unset.
		if(_storeItemList != null)
		{
			BuildCategoryTable();
			// A mismatch means a configured category has no listed item, or an item uses an
			// unconfigured category; filter taps on missing keys do nothing.
			if(_categoryIndexes.Count != _storeCategoryDataList.Categories.Count())
				Debug.LogWarning("_categoryIndexes.Count != _storeCategoryDataList.Categories.Count");
				
			_list.Init(_storeItemList.Count());
			_filterController.CreateFilters(_storeCategoryDataList.Categories);
			
			// Establish a handler and start populating the list
			_list.EventFillData = FillCardData;
			_list.EventFreeData = FreeCardData;
	
			_list.EventItemEnterVisibleArea = ChangeCurrentCategoryName;
	
			_filterController.EventFilterSelected = CategorySelected;
			// Assumes at least one configured category; an empty list throws here.
			_filterController.SetCurrentFilterName(_storeCategoryDataList.Categories[0].CategoryName);
			FlurryManager.Instance.StoreChangeCurrentCategoryName(_storeCategoryDataList.Categories[0].CategoryName);
	
			// An initial item takes priority over an initial category; with neither, the filter
			// panel opens.
			if(!string.IsNullOrEmpty(_initialItem))
			{
				ScrollToItem(_initialItem);
			}
			else if(!string.IsNullOrEmpty(_initialCategory))
			{
				CategorySelected(_initialCategory);
			}
			else
			{
				_filterController.ShowFilter();
			}
	
			_buyHelper.EventBuyProcessCompleted += BuyResult;
			PlayerStatsChanged();
			StatPointsChanged();
		}
		
		GGNNotification = 0;
		StartCoroutine( CheckGGN());
	}
	
	// Will Update the indicator, just to see if he has somethingto take
	void StatPointsChanged()
	{
		if (_playerProfile != null)
		{
			if (_playerProfile.StatPointsBuffer > 0)
				_statsPointsBuffer.renderer.enabled = true;
			else
				_statsPointsBuffer.renderer.enabled = false;
		}
		else
		{
			_statsPointsBuffer.renderer.enabled = false;
		}
	}

	///! Handles the phone controller navigation through the list and the filters.
	public void Update()
	{
		UIManager.UpdateXPeriaButtonCursor(_cursorbutton);

		if (GameManager.phoneControllerEnabled == true)
	 	{
			if(_filterController.FilterActive == false)
			{
				if (Input.GetKeyUp(KeyCode.LeftArrow) == true)
				{
					_itemSelectedIndex--;
					// Clamps at the first item.
					if (_itemSelectedIndex <= 0)
						_itemSelectedIndex = 0;
					_list.ScrollToItemIndex(_itemSelectedIndex, 1.0f);
				}
				else if (Input.GetKeyUp(KeyCode.RightArrow) == true)
				{
					_itemSelectedIndex++;
					// Clamps at the last item; Count() re-runs the query each press.
					if (_itemSelectedIndex >= _storeItemList.Count())
						_itemSelectedIndex = _storeItemList.Count() - 1;
					_list.ScrollToItemIndex(_itemSelectedIndex, 1.0f);
				}
			}
			
			if (Input.GetKeyUp(KeyCode.DownArrow) == true && _filterController.FilterActive == false)
			{
				_filterSeletedIndex = 0;
				_filterController.ShowFilter();
			}
			else if (Input.GetKeyUp(KeyCode.DownArrow) == true && _filterController.FilterActive == true)
			{
				_filterSeletedIndex++;
				// Wraps from the last filter back to the first.
				if (_filterSeletedIndex >= _storeCategoryDataList.Categories.GetLength(0))
					_filterSeletedIndex = 0;
			}
			else if (Input.GetKeyUp(KeyCode.UpArrow) == true && _filterController.FilterActive == true)
			{
				_filterSeletedIndex--;
				if (_filterSeletedIndex < 0)
					_filterSeletedIndex = _filterController._filters.Count() - 1;
			}
			else if ((Input.GetKeyUp("joystick button 3") == true || Input.GetKeyUp(KeyCode.O) == true))
			{
				if (_filterController.FilterActive == true)
					_filterController.ShowFilter();
			}
		}
	}
	
	///! Method that refresh the Player current Currency labels.
	public void PlayerStatsChanged()
	{
		if(_playerProfile != null)
		{
			if(_softCurrencyLabel != null)
			{
				// Mathf.Min keeps the label within its display width.
				int currentSoftCurrency = Mathf.Min(_labelCurrencyMaxValue,
																_playerProfile.CurrentSoftCurrency);
				_softCurrencyLabel.Text = currentSoftCurrency.ToString();
			}
			
			if(_hardCurrencyLabel != null)
			{
				int currentHardCurrency = Mathf.Min(_labelCurrencyMaxValue,
																_playerProfile.CurrentHardCurrency);
				_hardCurrencyLabel.Text = currentHardCurrency.ToString();
			}
		}
	}
	
	///! Handler that is called when the filtered list change the current scroll item
	void ChangeCurrentCategoryName(IUIListObject obj, int itemIndex)
	{
		var storeItem = _storeItemList.ElementAt(itemIndex);
		_filterController.SetCurrentFilterName(_storeCategoryDataList.GetCategoryName(storeItem.Category));
		// The PlayHaven bank placement fires once per Init, the first time a bank item scrolls
		// into view.
		if (_showBankPlayHaven && storeItem.Category == _bankId)
		{
			_showBankPlayHaven = false;
			PlayhavenManager.Instance.ShowOnBank(true);
		}
		
		FlurryManager.Instance.StoreChangeCurrentCategoryName(_storeCategoryDataList.GetCategoryName(storeItem.Category));
	}

	///! Handler that fills the list item with data from StoreData
	void FillCardData(IUIListObject itemObject, int itemIndex)
	{
		// Get item		
		if(_playerProfile != null)
		{    
			var itemController = itemObject.gameObject.GetComponent<ItemCardController>();

			// _success picks the card fill used after a successful buy or equip; it is reset by
			// cancel, failed buys and subscription purchases.
			if (this._success == true)
			{
				itemController.FillDataSuccess(_storeItemList.ElementAt(itemIndex), _playerProfile);
			}
			else
			{
				itemController.FillData(_storeItemList.ElementAt(itemIndex), _playerProfile);
			}
			itemController.EventBuy = BuyItem;
			itemController.EventNotEnoughCurrency = NotEnoughCurrency;
			itemController.EventEquip = Equip;
			itemController.EventDetailPopup = DetailPopup;
		}
	}
	
	///! Handler that free's the ItemCard resources 
	void FreeCardData(IUIListObject itemObject, int itemIndex)
	{
		// Get item
		var itemController = itemObject.gameObject.GetComponent<ItemCardController>();
		itemController.FreeData();
	}
	
	///! Method that calls the buy helper to start the buy process
	void BuyItem(StoreData storeData)
	{
		if(_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
		}
		
		// Cleared so a stale respec item cannot be bought through the confirm popup.
		this._storeDataBuffer = null;
		
		if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.StatsModifier)
		{
			// Respec items need confirmation first; the item is held until ConfirmBuyRespecTome or
			// CancelBuyRespecTome runs, which the popup invokes by method name.
			if (((ItemStatsModifier)storeData.ItemData).RespecPoints == true)
			{
				this._storeDataBuffer = storeData;
				PopupManager.Instance.ShowTwoButtonIconPopup(_respecTitle,
															 _respecDescription, 
															 PopupManager.PopupType.BigIcon, 
															 _respecBtnYes, "ConfirmBuyRespecTome", this,
															 _respecBtnNo, "CancelBuyRespecTome", this,
															 PopupManager.WindowIconType.StatsReset);
			}
			else
			{
				_buyHelper.BuyItem(storeData);
				StatPointsChanged();
			}
		}
		else
		{
			_buyHelper.BuyItem(storeData);
		}
	}
	
	///! Handler for the MyRespecTome Buy process
	void ConfirmBuyRespecTome()
	{
		if (this._storeDataBuffer != null)
		{
			_buyHelper.BuyItem(this._storeDataBuffer, true);
			Debug.Log("ConfirmBuyItem " + this._storeDataBuffer.Id);
		}
	}
	
	///! Handler for the MyRespecTome when you cancell the Buy
	void CancelBuyRespecTome()
	{
		WindowManager.Instance.CloseWindow();
		this._success = false;
		_list.RefreshListItems();
	}
	
	///! Method that closes the compare window and starts the buy process
	void NotEnoughCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
	{
		if(_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
		}

		// The buy helper handles the shortfall itself, so the same BuyItem call is used.
		_buyHelper.BuyItem(storeData);
	}
	
	///! Method that equips an item
	void Equip(ItemData itemData)
	{
		this._success = false;
	
		if(_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
		}
		
		if(ItemData.GetItemType(itemData) == ItemData.ItemType.Equippable)
		{
			this._success = true;
			_playerProfile.EquipItem((ItemEquippable)itemData);

			// Rebuilt because equipping moves the scroll target of aligned categories.
			BuildCategoryTable();
			_list.RefreshListItems();
		}
	}
	
	///! Method that opens a window to compare stats between 2 items, or a detail window for subscriptions
	void DetailPopup(ItemData equippedItem, StoreData storeItemData)
	{
		// Only one compare or detail window at a time; further taps are ignored while one is open.
		if (!_compareWindowVisible )
		{
			if (ItemData.GetItemType(storeItemData.ItemData) == ItemData.ItemType.Subscription)
			{
				ItemSubscription item =  (ItemSubscription)storeItemData.ItemData;
				Debug.Log("detail:" + item.SubscriptionID);
				
				_compareWindow = WindowManager.Instance.CreateWindow(_detailWindowPrefab);
				ItemDetailController detail = _compareWindow.GetComponent<ItemDetailController>();
				detail.Init(storeItemData, _playerProfile);

				detail.StoreCard.EventBuy += BuyItem;
				detail.StoreCard.EventNotEnoughCurrency += NotEnoughCurrency;
				detail.EventCloseCompare = OnCloseCompareWindow;
			}
			else
			{
				_compareWindow = WindowManager.Instance.CreateWindow(_compareWindowPrefab);
				ItemCompareController compare = _compareWindow.GetComponent<ItemCompareController>();
				compare.Init(equippedItem, storeItemData, _playerProfile);
	
				compare.StoreCard.EventBuy += BuyItem;
				compare.StoreCard.EventNotEnoughCurrency += NotEnoughCurrency;
				compare.EventCloseCompare = OnCloseCompareWindow;
			}
			
			_compareWindowVisible = true;
		}
	}
	
	///! Handler that closes the compare window
	public void OnCloseCompareWindow()
	{
		if(_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
		}
	}

	void QuitNotConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
	}
	
	void QuitConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
		
		AppManager.Instance.Quit();
	}

	///! Handler for the Android Back button. Closes the Window or Filter or go to the previus scene
	public void BackKey()
	{
		if(_filterController.FilterActive == true)
		{
			_filterController.ShowFilter();
		}
		else if(_compareWindowVisible == true)
		{
			OnCloseCompareWindow();
		}
		else
		{
			Back();
		}
	}
	
	///! Handler for the Back button or Android back button
	public void Back()
	{
		// Clearing the list before the event frees card resources before the scene changes;
		// without a listener nothing happens, not even the clear.
		if(_tournamentFinished)
		{
			// Clear the list memory
			if(EventGoToLeagueMenu != null)
			{
				_list.ClearList(true);
				EventGoToLeagueMenu();
			}
		}
		else
		{
			// Clear the list memory
			if(EventGoToEnemySelection != null)
			{
				_list.ClearList(true);
				EventGoToEnemySelection();
			}
		}
	}
	
	///! Handler for buttons to go to PlayerStats Scene
	public void PlayerStats()
	{
		if(EventPlayerStats != null)
		{
			_list.ClearList(true);
			EventPlayerStats();
		}
	}
		
	///! Handler that ScrolsTo the selecteditem index
	public void CategorySelected(string category)
	{
		if(_categoryIndexes.ContainsKey(category))
		{
			_itemSelectedIndex = _categoryIndexes[category];
			_list.ScrollToItemIndex(_categoryIndexes[category], 4.0f);
		}
	}

	///! Handler to Scroll to Item by name
	public void ScrollToItem(string itemName)
	{
		// If no item matches, index ends at the item count, one past the last item.
		int index = 0;
		
		foreach(var item in _storeItemList)
		{
			ItemData itemData = item.ItemData;
			if(itemData && (itemData.Id == itemName))
			{
				break;
			}
			index++;
		}
		
		_list.ScrollToItemIndex(index, 4.0f);
	}
	
	///! Handler that start the Sell process in the helper
	public void SellItem(StoreData storeData)
	{
		_buyHelper.SellItem(storeData);
	}

	///! Handler to feedback Buy results. It's basically a Switch.
	public void BuyResult(StoreData storeData, BuyHelper.BuyResult result)
	{
		this._success = false;
		
		switch(result)
		{
			case BuyHelper.BuyResult.Success:
				this._success = true;
				
				if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.StatsModifier)
				{
					if (((ItemStatsModifier)storeData.ItemData).RespecPoints == true)
					{
						// After a respec the player is sent to the stats screen to spend the
						// returned points.
						PlayerStats();
					}
				}
				else if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Subscription)
				{
					// A subscription may change which offer tag applies, so the tag is rebuilt.
					DecideOffer();
					this._success = false;
				}

				StatPointsChanged();
				
				BuildCategoryTable();
				break;
			case BuyHelper.BuyResult.FailedMinimumLevel:
				PopupManager.Instance.ShowSimplePopup(_purchaseFailTextId, _notEnoughLevel, PopupManager.PopupType.Small);
				break;
		}
		
		// Runs for every result so the currency labels and cards match the profile.
		PlayerStatsChanged();
		_list.RefreshListItems();
	}
	
	///! Used to move the Buy Button and to present it another color to show to the user it's wearing a respecTome - deprecated
	public void MoveCardBuyButton(String itemId, float zDistance)
	{
		ItemCardController[] itemCardControllers = _list.GetComponentsInChildren<ItemCardController>();
		for (int i = 0; i < itemCardControllers.Length; i++)
		{
			if(itemCardControllers[i].StoreItemData.ItemData.Id == itemId)
			{
				UIButton buyButton = itemCardControllers[i].BtnBuy;
				buyButton.transform.localPosition = new Vector3(buyButton.transform.localPosition.x, buyButton.transform.localPosition.y, buyButton.transform.localPosition.z + zDistance);
				break;
			}
		}
	}
	
	///! Wrapper to show TapjoyOffers
	public void ShowOffers() 
	{ 
		TapjoyAndroid.showOffers();
	}
	
	///! Handler for the offer tag: opens its link or scrolls to its promo item
	public void OnOfferTap( ref POINTER_INFO inf )
	{
		if( inf.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			// Im still not sure if there are some assets withour links checked
			if(_btnOffer.Link != null && _btnOffer.Link != string.Empty)
			{
				Application.OpenURL(_btnOffer.Link);
			}
			else if(_btnOffer.PromoItem != null)
			{
				ScrollToItem(_btnOffer.PromoItem.Id);
			}
		}
	}
} // end class
/// @}
