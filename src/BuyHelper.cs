/*
 * Runs one store purchase at a time for a player profile. BuyItem records the pending StoreData,
 * then BuyItemInternal checks level and tag requirements and either sends in-app purchases through
 * RemotePurchase, or checks soft and hard currency and may ask for confirmation through
 * PopupManager. Every order ends in BuySuccessed or BuyFailed, which raise
 * EventBuyProcessCompleted, report to FlurryManager and clear _storeData so a new order can start.
 * When currency runs short and a big enough suggested currency pack exists, BuyFailed swaps the
 * pending order to that pack and offers it instead. The in-app path is asynchronous and moves
 * through the RemotePurchase callbacks the constructor installs.
 */
using System.Collections.Generic;

using UnityEngine;

using System;

public class BuyHelper
{		
	/// <summary>
	/// Passed with every FlurryManager report so analytics can tell which screen the purchase
	/// started from.
	/// </summary>
	public enum ScreenID
	{
		Store,
		CombatResultWin,
		CombatResultLost,
		MiniStore,
		LeagueMenu,
		PlayerStats,
	}

	/// <summary>
	/// Outcome of an order, handed to EventBuyProcessCompleted and FlurryManager when the order
	/// finishes.
	/// </summary>
	public enum BuyResult
	{
		Success,
		SugestedItemSuccess,
		FailedMinimumLevel,
		FailedRequiredTags,
		FailedExcludedTags,
		FailedCostSoftCurrency,
		FailedCostHardCurrency,
		FailedCancel,
		FailedSugestedItemCancel,
		FailedIAP,
		FailedIAPCancelled,
		FailedIAPNotSupport,
		FailedIAPNoNetwork,
		FailedIAPTimeout,
		FailedAnotherOrderInProgress,
		
	};
	
	/// <summary>
	/// Raised once per finished order. After a suggestion the StoreData is the currency pack, not
	/// the item first chosen. For FailedAnotherOrderInProgress it is the rejected item, and the
	/// pending order goes on.
	/// </summary>
	public Action<StoreData, BuyResult> EventBuyProcessCompleted;
	
	private ScreenID _screenId;
	
	private PlayerProfile _playerProfile;
		
	/// <summary>
	/// The order in progress. Non-null means busy. BuyItem sets it, BuyFailed replaces it with a
	/// suggested pack, and it is set back to null when the order completes.
	/// </summary>
	private StoreData _storeData;
	
	/// <summary>
	/// Candidate packs for suggestions. FindPackNeeded filters them again by type, IAP cost and
	/// flag.
	/// </summary>
	private IEnumerable<StoreData> _currencyItemList;
	
	private string _buyConfirmationTextId;
	
	private string _buyConfirmationTitleTextId;
	
	private string _buyConfirmationGenericTextId;
	
	private string _remotePurchaseSuccessfulTextId;	
	
	private string _remotePurchaseSuccessfulTitleTextId;	
	
	private string _remotePurchaseFailTextId;	
		
	private string _remotePurchaseFailTitleTextId;

	private string _softCurrencyNeededTextId;

	private string _hardCurrencyNeededTextId;
	
	private string _softCurrencySugestionTextId;

	private string _hardCurrencySugestionTextId;

	private string _yes = string.Empty;
	
	private string _no = string.Empty;
	
	/// <summary>
	/// True while the pending order is a suggested pack, so BuySuccessed reports
	/// SugestedItemSuccess. BuyItemInternal resets it, but the suggestion path goes straight to
	/// ProcessRemotePurchase, so the flag survives until that order ends.
	/// </summary>
	private bool _sugested = false;
		
	public BuyHelper(ScreenID screenId,
		             PlayerProfile playerProfile,
	                 IEnumerable<StoreData> storeDataList,
	                 string buyConfirmationTextId,
					 string buyConfirmationGenericTextId,
					 string buyConfirmationTitleTextId,
					 string remotePurchaseSuccessfulTextId,
					 string remotePurchaseSuccessfulTitleTextId,
	                 string remotePurchaseFailTextId,
					 string remotePurchaseFailTitleTextId,
	                 string softCurrencyNeededTextId,
					 string hardCurrencyNeededTextId,
					 string softCurrencySugestionTextId,
					 string hardCurrencySugestionTextId,
					 string yes,
					 string no,
					 float infoPopupTime)
	{
		_screenId = screenId;
		
		_playerProfile = playerProfile;
		
		_buyConfirmationTextId = buyConfirmationTextId;
	
		_buyConfirmationGenericTextId = buyConfirmationGenericTextId;

		_buyConfirmationTitleTextId = buyConfirmationTitleTextId;
		
		_remotePurchaseSuccessfulTextId = remotePurchaseSuccessfulTextId;
		
		_remotePurchaseSuccessfulTitleTextId = remotePurchaseSuccessfulTitleTextId;

		_remotePurchaseFailTextId = remotePurchaseFailTextId;
		
		_remotePurchaseFailTitleTextId = remotePurchaseFailTitleTextId;

		_softCurrencyNeededTextId = softCurrencyNeededTextId;
		
		_hardCurrencyNeededTextId = hardCurrencyNeededTextId;

		_softCurrencySugestionTextId = softCurrencySugestionTextId;
		
		_hardCurrencySugestionTextId = hardCurrencySugestionTextId;

		_yes = yes;
		
		_no = no;
		
		_currencyItemList = storeDataList;
		
		

		// These are assignments, so they replace whatever handlers RemotePurchase held before,
		// such as those of an earlier BuyHelper.
		RemotePurchase.Instance.EventPurchaseSucessfull = RemotePurchaseSucessfull;
		
		RemotePurchase.Instance.EventPurchaseFail = RemotePurchaseFail;

		RemotePurchase.Instance.EventProductDataReceived = RemoteProductDataReceived;

		RemotePurchase.Instance.EventProductDataFail = RemoteProductDataFail;

		RemotePurchase.Instance.EventCanMakePaiments = RemoteCanMakePaiments;
	}

	/// <summary>
	/// Failure flags are ORed together, so several can be set at once. A level-3 player buying a
	/// level-5 item while missing a required tag gets both FailedMinimumLevel and
	/// FailedRequiredTags. Empty RequiredTags always passes, and empty ExcludedTags never fails.
	/// </summary>
	public Requirement.CheckResult CheckRequirements(Requirement req)
	{
		Requirement.CheckResult result = Requirement.CheckResult.Success;
		
		if (req.MinimumLevel > _playerProfile.CurrentLevel)
		{
			result |= Requirement.CheckResult.FailedMinimumLevel;
		}
		
		HashSet<string> playerTags = new HashSet<string>(_playerProfile.Tags.Keys);
		if (!playerTags.IsSupersetOf(req.RequiredTags))
		{
			result |= Requirement.CheckResult.FailedRequiredTags;
		}

		if (playerTags.Overlaps(req.ExcludedTags))
		{
			result |= Requirement.CheckResult.FailedExcludedTags;
		}
		
		return result;
	}

	/// <summary>
	/// Comparisons are strict, so equal funds pass: a 100 soft-currency cost with 100 held sets no
	/// flag. Both flags can be set together.
	/// </summary>
	public Cost.CheckResult CheckCost(Cost cost)
	{
		Cost.CheckResult result = Cost.CheckResult.Success;
		
		if (cost.HardCurrency > _playerProfile.CurrentHardCurrency)
			result |= Cost.CheckResult.FailedHardCurrency;
		
		if (cost.SoftCurrency > _playerProfile.CurrentSoftCurrency)
			result |= Cost.CheckResult.FailedSoftCurrency;
		
		return result;
	}

	public void BuyItem(StoreData storeData)
	{
		BuyItem(storeData, false);
	}

	/// <summary>
	/// Only one order can run at a time. A second call while _storeData is set is reported as
	/// FailedAnotherOrderInProgress, and the pending order is left alone. Passing
	/// externalConfirmation as true skips the confirmation popup.
	/// </summary>
	public void BuyItem(StoreData storeData, bool externalConfirmation)
	{
		if (_storeData == null)
		{
			_storeData = storeData;
			BuyItemInternal(externalConfirmation);
		}
		else
		{
			if (EventBuyProcessCompleted != null)
				EventBuyProcessCompleted(storeData, BuyResult.FailedAnotherOrderInProgress);

			FlurryManager.Instance.BuyProcessCompleted(storeData, BuyResult.FailedAnotherOrderInProgress, _screenId);
		}
	}
	
	/// <summary>
	/// Requirement failures are checked in a fixed order (level, required tags, excluded tags), and
	/// only the first one found is reported.
	/// </summary>
	private void BuyItemInternal(bool externalConfirmation)
	{
		_sugested = false;

		Requirement.CheckResult reqChkResult = CheckRequirements(_storeData.Requirement);
		
		if (reqChkResult != Requirement.CheckResult.Success)
		{
			
			if ((reqChkResult & Requirement.CheckResult.FailedMinimumLevel) != 0)
			{
				BuyFailed(BuyResult.FailedMinimumLevel);
				
				return;
			}

			if ((reqChkResult & Requirement.CheckResult.FailedRequiredTags) != 0)
			{
				BuyFailed(BuyResult.FailedRequiredTags);
				
				return;
			}

			if ((reqChkResult & Requirement.CheckResult.FailedExcludedTags) != 0)
			{
				BuyFailed(BuyResult.FailedExcludedTags);

				return;
			}			
		}	
		
		// Items with a valid IAP cost skip the currency check and the confirmation popup.
		if (_storeData.IapCost.IsValid())
		{
			ProcessRemotePurchase();
		}
		else
		{
			Cost.CheckResult costResult =  CheckCost(_storeData.BuyCost);
			
			// Hard currency is checked first, so when both currencies are short, only
			// FailedCostHardCurrency is reported.
			if ((costResult & Cost.CheckResult.FailedHardCurrency) != 0)
			{
				BuyFailed(BuyResult.FailedCostHardCurrency);
			}
			else if ((costResult & Cost.CheckResult.FailedSoftCurrency) != 0)
			{
				BuyFailed(BuyResult.FailedCostSoftCurrency);
			}
			else if (SettingsManager.Instance.BuyingConfirmation == true && !externalConfirmation)
			{
				// Handlers are subscribed before the popup opens. PopupConfirmed and
				// PopupNotConfirmed both unsubscribe them, so a later popup does not reach this
				// order.
				PopupManager.Instance.EventPopupConfirmed += PopupConfirmed;
						
				PopupManager.Instance.EventPopupNotConfirmed += PopupNotConfirmed;
				
				// Uses the item's localized name in the text when there is one, and the generic
				// text otherwise.
				if (_storeData.ItemData != null)
				{
					PopupManager.Instance.ShowConfirmationPopup(_buyConfirmationTitleTextId, string.Format(LocaleManager.GetString(_buyConfirmationTextId), LocaleManager.GetString(_storeData.ItemData.Name)),
				                                            PopupManager.PopupType.Small, _yes, _no);
				}
				else
				{
					PopupManager.Instance.ShowConfirmationPopup(_buyConfirmationTitleTextId, _buyConfirmationGenericTextId,
					                                            PopupManager.PopupType.Small, _yes, _no);
				}
			}
			else
			{
				BuySuccessed();
			}
		}
	}

	/// <summary>
	/// Called once _storeData already holds the pack, so the name in the message is the pack's name
	/// and needed is the shortfall. Confirming goes straight to ProcessRemotePurchase and skips
	/// requirement checks.
	/// </summary>
	private void StartSugestionMode(BuyResult result, int needed)
	{
		FlurryManager.Instance.BuyStartSuggestionMode();
		_sugested = true;
		string message = string.Empty;
		if (result == BuyResult.FailedCostSoftCurrency)
		{
			message = string.Format(LocaleManager.GetString(_softCurrencySugestionTextId), needed, LocaleManager.GetString(_storeData.ItemData.Name));
		}
		else
		{
			message = string.Format(LocaleManager.GetString(_hardCurrencySugestionTextId), needed, LocaleManager.GetString(_storeData.ItemData.Name));
		}
		PopupManager.Instance.EventPopupConfirmed += SugestionPopupConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed += SugestionPopupNotConfirmed;
		PopupManager.Instance.ShowConfirmationPopup(_buyConfirmationTitleTextId, message, PopupManager.PopupType.Small, _yes, _no);
	}

	/// <summary>
	/// Ignores any popup type other than Info. It unsubscribes and starts the remote purchase only
	/// when an info popup closes.
	/// </summary>
	private void PopupClosed(PopupManager.PopupType type)
	{
		if (type == PopupManager.PopupType.Info)
		{
			PopupManager.Instance.EventPopupClosed -= PopupClosed;

			ProcessRemotePurchase();
		}
	}

	private void SugestionPopupConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= SugestionPopupConfirmed;		
		PopupManager.Instance.EventPopupNotConfirmed -= SugestionPopupNotConfirmed;

		ProcessRemotePurchase();
	}
	
	private void SugestionPopupNotConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= SugestionPopupConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= SugestionPopupNotConfirmed;

		BuyFailed(BuyResult.FailedSugestedItemCancel);
	}

	private void PopupConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= PopupConfirmed;

		PopupManager.Instance.EventPopupNotConfirmed -= PopupNotConfirmed;

		BuySuccessed();
	}
	
	private void PopupNotConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= PopupConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= PopupNotConfirmed;
		BuyFailed(BuyResult.FailedCancel);
	}
	
	/// <summary>
	/// On iPhone or Android this starts the chain RemoteCanMakePaiments → RequestProductData →
	/// RemoteProductDataReceived → PurchaseProduct → RemotePurchaseSucessfull or
	/// RemotePurchaseFail, with a loading popup open. On any other platform, such as the editor,
	/// the order succeeds at once with no payment.
	/// </summary>
	private void ProcessRemotePurchase()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android)
		{
			PopupManager.Instance.ShowLoadingPopup();
			RemotePurchase.Instance.CanMakePaiments();
		}
		else
		{
			BuySuccessed();
		}
	}

	/// <summary>
	/// Picks the smallest qualifying pack that covers the shortfall. If needed is 150 and the packs
	/// give 100, 200 and 500, it returns the 200 pack. The comparison is strict, so on a tie the
	/// first one found is kept. It returns null when no pack is large enough.
	/// </summary>
	private StoreData FindPackNeeded(BuyResult result, float needed)
	{
		var itemList = new List<StoreData>();
		foreach (var item in _currencyItemList)
		{
			if (ItemData.GetItemType(item.ItemData) == ItemData.ItemType.Currency
				&& item.IapCost.IsValid()
				&& item.SugestedItem == true)
			{
				ItemCurrency itemCurrency = (ItemCurrency)item.ItemData;
				
				float amount = 0;
				if (result == BuyResult.FailedCostSoftCurrency)
				{
					amount = itemCurrency.SoftCurrency;
				}
				else
				{
					amount = itemCurrency.HardCurrency;
				}
				
				if (amount >= needed)
				{
					itemList.Add(item);
				}
			}
		}
		
		float smallestAmount = float.MaxValue;
		StoreData smallestPack = null;
		foreach (var item in itemList)
		{
			ItemCurrency itemCurrency = (ItemCurrency)item.ItemData;
			
			float amount = 0;
			if (result == BuyResult.FailedCostSoftCurrency)
			{
				amount = itemCurrency.SoftCurrency;
			}
			else
			{
				amount = itemCurrency.HardCurrency;
			}
			
			if (amount >= needed)
			{
				if (amount < smallestAmount)
				{
					smallestAmount = amount;
					smallestPack = item;
				}
			}
		}
		
		return smallestPack;
	}

	/// <summary>
	/// Public, so callers can complete the pending order directly. Currency cost is deducted only
	/// for non-IAP items. With no ItemData, nothing is granted, but the order is still saved and
	/// reported.
	/// </summary>
	public void BuySuccessed()
	{
		if (!_storeData.IapCost.IsValid())
		{
			_playerProfile.ApplyCost(_storeData.BuyCost);
		}
		if (_storeData.ItemData != null)
		{
			switch (ItemData.GetItemType(_storeData.ItemData))
			{
			case ItemData.ItemType.Equippable:
				// Equippable items are added to the profile and equipped right away.
				_playerProfile.AddItem(_storeData);
				_playerProfile.EquipItem((ItemEquippable)_storeData.ItemData);
				break;
			case ItemData.ItemType.StatsModifier:
                ItemStatsModifier itemStatsModifier = (ItemStatsModifier)_storeData.ItemData;
				_playerProfile.AddPointsStamina(itemStatsModifier.Stamina);
                _playerProfile.AddPointsHP(itemStatsModifier.HitPoints);
				_playerProfile.AddPointsAttack(itemStatsModifier.Attack);
				_playerProfile.AddPointsStatPoints(itemStatsModifier.SkillPoints);
				if (itemStatsModifier.RespecPoints) 
				{
					_playerProfile.RespecStatPoints();
				}
				break;
			case ItemData.ItemType.Potion:
				_playerProfile.AddItem(_storeData);
				break;
			case ItemData.ItemType.Currency:
				ItemCurrency itemCurrency = (ItemCurrency)_storeData.ItemData;
				_playerProfile.AddSoftCurrency(itemCurrency.SoftCurrency);
				_playerProfile.AddHardCurrency(itemCurrency.HardCurrency);
				Debug.Log("Add soft currency: " + itemCurrency.SoftCurrency);
				Debug.Log("Add hard currency: " + itemCurrency.HardCurrency);
				break;
			case ItemData.ItemType.Subscription:
				ItemSubscription itemSubscription = (ItemSubscription)_storeData.ItemData;
				_playerProfile.Subscribe(itemSubscription.SubscriptionID);
				_playerProfile.AddHardCurrency(itemSubscription.HardCurrency);
				Debug.Log("subscribe:" + itemSubscription.SubscriptionID);
				break;
			}
		}

		// Saves at once, so a purchase made is not lost if the game closes before a later save.
		if (GameManager.Instance != null)
		{
			GameManager.Instance.SaveImmediately();
		}
	
		if (_storeData.IapCost.IsValid())
		{
			// On mobile the loading popup from ProcessRemotePurchase is closed and the
			// transactions are ended before the success popup shows.
			if (Application.platform == RuntimePlatform.IPhonePlayer
				|| Application.platform == RuntimePlatform.Android)
			{
				PopupManager.Instance.ClosePopup();
				
				RemotePurchase.Instance.EndTransactions();
			}
			PopupManager.Instance.ShowSimplePopup(_remotePurchaseSuccessfulTitleTextId, _remotePurchaseSuccessfulTextId, PopupManager.PopupType.Small);			
		}
		
		if (_sugested)
		{
			if (EventBuyProcessCompleted != null)
				EventBuyProcessCompleted(_storeData, BuyResult.SugestedItemSuccess);
			FlurryManager.Instance.BuyProcessCompleted(_storeData, BuyResult.SugestedItemSuccess, _screenId);
			// Clearing the order here is what lets BuyItem accept the next purchase.
			_storeData = null;
		}
		else
		{
			if (EventBuyProcessCompleted != null)
				EventBuyProcessCompleted(_storeData, BuyResult.Success);
			FlurryManager.Instance.BuyProcessCompleted(_storeData, BuyResult.Success, _screenId);
			_storeData = null;
		}
	}

	/// <summary>
	/// Public, so callers can abort the pending order. FlurryManager.BuyFailed records the item
	/// that failed, even if a suggestion then replaces it.
	/// </summary>
	public void BuyFailed(BuyResult result)
	{
		if (_storeData != null)
			FlurryManager.Instance.BuyFailed(_storeData, result, _screenId);

		if (result == BuyResult.FailedCostSoftCurrency)
		{
			// Shortfall example: a cost of 300 with 120 held gives needed 180, and any suggested
			// pack giving at least 180 qualifies.
			int needed = _storeData.BuyCost.SoftCurrency - _playerProfile.CurrentSoftCurrency;
			StoreData pack = FindPackNeeded(result, needed);
			// When a pack is found, the order is neither reported nor cleared. It continues as the
			// pack purchase through StartSugestionMode.
			if (pack != null)
			{
				_storeData = pack;
				StartSugestionMode(result, needed);
			}
			else
			{
				PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, 
				                                      string.Format(LocaleManager.GetString(_softCurrencyNeededTextId), needed), PopupManager.PopupType.Small);
				if (EventBuyProcessCompleted != null)
					EventBuyProcessCompleted(_storeData, result);
				FlurryManager.Instance.BuyProcessCompleted(_storeData, result, _screenId);
				_storeData = null;
			}			
		}
		else if (result == BuyResult.FailedCostHardCurrency)
		{
			int needed = _storeData.BuyCost.HardCurrency - _playerProfile.CurrentHardCurrency;
			StoreData pack = FindPackNeeded(result, needed);
			if (pack != null)
			{
				_storeData = pack;
				StartSugestionMode(result, needed);
			}
			else
			{
				PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, string.Format(LocaleManager.GetString(_hardCurrencyNeededTextId), needed), PopupManager.PopupType.Small);
				if (EventBuyProcessCompleted != null)
					EventBuyProcessCompleted(_storeData, result);
				if (_storeData != null)
					FlurryManager.Instance.BuyProcessCompleted(_storeData, result, _screenId);
				_storeData = null;
			}			
		}
		else 
		{
			// IAP failures close the loading popup and end transactions. A cancelled purchase
			// shows no popup at all. Requirement failures and confirmation cancels skip this block
			// and go straight to the report.
			if (result == BuyResult.FailedIAP ||
            	result == BuyResult.FailedIAPCancelled ||
				result == BuyResult.FailedIAPNotSupport ||
				result == BuyResult.FailedIAPNoNetwork ||
				result == BuyResult.FailedIAPTimeout)
			{
				PopupManager.Instance.ClosePopup();
				
				RemotePurchase.Instance.EndTransactions();

	            if (result == BuyResult.FailedIAPNotSupport)
				{
	                PopupManager.Instance.ShowSimplePopup("Not Support", "The shop is not available now.",
	                                                      PopupManager.PopupType.Small);
				}
	            else if (result == BuyResult.FailedIAPNoNetwork)
				{
	                PopupManager.Instance.ShowSimplePopup("No Network", "Unable to connect to the billing service.",
	                                                      PopupManager.PopupType.Small);
				}
	            else if (result == BuyResult.FailedIAPTimeout)
				{
	                PopupManager.Instance.ShowSimplePopup("Time Out", "Your purchase is timed out.",
	                                                      PopupManager.PopupType.Small);
				}
	            else if (result != BuyResult.FailedIAPCancelled)
				{
					PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, _remotePurchaseFailTextId, PopupManager.PopupType.Small);	
				}
			}
			if (EventBuyProcessCompleted != null)
				EventBuyProcessCompleted(_storeData, result);
			if (_storeData != null)
				FlurryManager.Instance.BuyProcessCompleted(_storeData, result, _screenId);						
			// Clearing the order ends it, so the next BuyItem call is accepted.
			_storeData = null;
		}
	}
	
	/// <summary>
	/// Sellable only when the item has data and the inventory holds at least one of it.
	/// </summary>
	public bool CanSellItem(StoreData storeData)
	{
		if (storeData.ItemData != null)
		{
			if (_playerProfile.PlayerInventory.GetItemAmount(storeData.ItemData) <= 0) 
			{
				return false;
			}
		}
		else
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Repeats the CanSellItem test, then removes the item and returns true. Returns false without
	/// changing anything otherwise.
	/// </summary>
	public bool SellItem(StoreData storeData)
	{
		if (storeData.ItemData != null)
		{
			if (_playerProfile.PlayerInventory.GetItemAmount(storeData.ItemData) <= 0) 
			{
				return false;
			}
		}
		else
		{
			return false;
		}
		
		_playerProfile.RemoveItem(storeData, true);
		
		return true;
	}

	/// <summary>
	/// Does nothing when no order is pending or the product id differs from the pending item's id,
	/// so a mismatch leaves the order open. The Android id is lowercased and trimmed, the same way
	/// as when it was requested.
	/// </summary>
	private void RemotePurchaseSucessfull(string productId, int quantity)
	{
		Debug.Log("RemotePurchaseSucessfull " + productId);

		Debug.Log("store data:" + _storeData);

		if (_storeData != null)
		{								
			string iapId = string.Empty;
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				iapId = _storeData.IapCost.IapId;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				iapId = _storeData.IapCost.IapIdAndroid.ToLower().Trim();						
			}
			
			Debug.Log("product id:" + iapId + "," + productId);
			
			if (iapId == productId)
			{
				BuySuccessed();			
			}
		}
	}

	/// <summary>
	/// Maps error strings to BuyResult values. Any string not listed, including the
	/// request.datalist errors raised inside this class, becomes FailedIAP.
	/// </summary>
	private void RemotePurchaseFail(string error)
	{
		FlurryManager.Instance.BuyIapFailedError(error);
		if ("purchase.cancelled" == error)
		{
			BuyFailed(BuyResult.FailedIAPCancelled);
		}
		else if ("purchase.timeout" == error)
		{
			BuyFailed(BuyResult.FailedIAPTimeout);
		}
		else if ("paiment.supported.no" == error)
		{
			BuyFailed(BuyResult.FailedIAPNotSupport);
		}
		else if ("purchase.nonetwork" == error)
		{
			BuyFailed(BuyResult.FailedIAPNoNetwork);
		}
		else
		{
			BuyFailed(BuyResult.FailedIAP);
		}
	}

	/// <summary>
	/// An empty list counts as a failure. Otherwise only the first product is used, and it is
	/// bought with quantity 1.
	/// </summary>
	private void RemoteProductDataReceived(List<RemotePurchase.ProductData> list)
	{
		if (list.Count == 0)
		{
			RemotePurchaseFail("request.datalist.invalidIdentifier");
			
		}
		else
		{
			RemotePurchase.ProductData productData = list[0];
			FlurryManager.Instance.OpenIAPBuyPopup(_storeData, productData.CurrencySymbol + " " + productData.Price);
			Debug.Log("product data sucessfull retrived. purchasing: " + productData.Identifier + " " + productData.Title + " " + productData.Price);
			RemotePurchase.Instance.PurchaseProduct(productData.Identifier, 1);
		}
	}
	
	private void RemoteProductDataFail(string error)
	{
		RemotePurchaseFail("request.datalist.fail");
	}

	/// <summary>
	/// When payments are supported, it requests product data under the platform's id. When they are
	/// not, it reports FailedIAPNotSupport through RemotePurchaseFail.
	/// </summary>
	private void RemoteCanMakePaiments(bool supported)
	{
		if (supported)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				RemotePurchase.Instance.RequestProductData(_storeData.IapCost.IapId);
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				RemotePurchase.Instance.RequestProductData(_storeData.IapCost.IapIdAndroid.ToLower().Trim());
			}
		}
		else
		{
			RemotePurchaseFail("paiment.supported.no");
		}
	}
}
