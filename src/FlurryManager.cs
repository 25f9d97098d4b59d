/*
 * Sends game events to the Flurry SDK. The session starts in Start with the inspector's API key.
 * Plain events go through LogEvent, which turns name/value pairs into a string table. Timed events
 * use the SDK directly: a LogEvent call with true starts the timer and EndTimedEvent with the same
 * name stops it, so each Start method needs its matching End call with an identical name. Item
 * arguments are reduced to their ids, and a null item becomes an empty id.
 */
using System.Collections.Generic;
using System.Globalization;
using Flurry;
using UnityEngine;

/// <summary>
/// The game's analytics: one method per game event, each reported to the Flurry SDK. Start/End
/// pairs are timed events; a tutorial's EndTutorialCombatNSteps ends its StartTutorialCombatN.
/// </summary>
public class FlurryManager : MonoBehaviour
{
	/// <summary>
	/// Set in the inspector and read once, when Start opens the session.
	/// </summary>
	public string _apiKey;

	static private FlurryManager _instance;
	static public FlurryManager Instance
	{
		get
		{
			// The second test also catches a destroyed Unity object, which is not a C# null; in
			// that case the scene is searched again on the next access.
			if ((_instance == null) || (!_instance))
			{
				_instance = FindObjectOfType(typeof(FlurryManager)) as FlurryManager;
			}
			return _instance;
		}
	}

	private void Start()
	{
		// Start runs before any event sent through this object is logged by the session.
		FlurryAgent.StartSession(_apiKey);
	}

	// Parameters are given as name, value pairs.
	private void LogEvent(string eventName, params object[] parameters)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		// Reads pairs; an odd trailing name has no value and is dropped, so ("A", 1, "B") sends
		// only A=1.
		for (int i = 0; i + 1 < parameters.Length; i += 2)
		{
			// Every even slot must be a string or the cast throws; a repeated name keeps its last
			// value. Invariant culture writes 12.5 as "12.5", bools as "True"/"False", enums by
			// name and null as an empty string.
			table[(string)parameters[i]] = System.Convert.ToString(parameters[i + 1], CultureInfo.InvariantCulture);
		}
		FlurryAgent.LogEvent(eventName, table);
	}

	private static string ItemId(ItemData item)
	{
		// A null item is sent as an empty id rather than failing.
		return (item != null) ? item.Id : string.Empty;
	}

	private static string ItemId(StoreData storeData)
	{
		// Null store data and store data without an item both give an empty id.
		return (storeData != null) ? ItemId(storeData.ItemData) : string.Empty;
	}

	public void StartCombat()
	{
		// Timed; EndCombat stops this timer before logging the separate CombatEnd event.
		FlurryAgent.LogEvent("Combat", true);
	}

	public void EndCombat(bool victory, bool invictus, bool quit)
	{
		FlurryAgent.EndTimedEvent("Combat");
		// Three flags, each sent as True or False.
		LogEvent("CombatEnd", "Victory", victory, "Invictus", invictus, "Quit", quit);
	}

	public void PlayerVictory(PlayerVictoryStageData data)
	{
		LogEvent("PlayerVictory");
	}

	public void PlayerLost(PlayerLostStageData data)
	{
		LogEvent("PlayerLost");
	}

	public void PlayerRegularBlockSuccessful()
	{
		LogEvent("PlayerRegularBlockSuccessful");
	}

	public void PlayerRegularBlockFailed()
	{
		LogEvent("PlayerRegularBlockFailed");
	}

	public void PlayerLastAttackBlockSuccessful()
	{
		LogEvent("PlayerLastAttackBlockSuccessful");
	}

	public void PlayerLastAttackBlockFailed()
	{
		LogEvent("PlayerLastAttackBlockFailed");
	}

	public void PlayerRegularDodgeSuccessful()
	{
		LogEvent("PlayerRegularDodgeSuccessful");
	}

	public void PlayerRegularDodgeFailed()
	{
		LogEvent("PlayerRegularDodgeFailed");
	}

	public void PlayerLastAttackDodgeSuccessful()
	{
		LogEvent("PlayerLastAttackDodgeSuccessful");
	}

	public void PlayerLastAttackDodgeFailed()
	{
		LogEvent("PlayerLastAttackDodgeFailed");
	}

	public void PlayerRegularParrySuccessful()
	{
		LogEvent("PlayerRegularParrySuccessful");
	}

	public void PlayerRegularParryFailed()
	{
		LogEvent("PlayerRegularParryFailed");
	}

	public void PlayerLastAttackParrySuccessful()
	{
		LogEvent("PlayerLastAttackParrySuccessful");
	}

	public void PlayerLastAttackParryFailed()
	{
		LogEvent("PlayerLastAttackParryFailed");
	}

	public void PlayerScratch()
	{
		LogEvent("PlayerScratch");
	}

	public void PlayerAttackMissed()
	{
		LogEvent("PlayerAttackMissed");
	}

	public void PlayerAttackBlocked()
	{
		LogEvent("PlayerAttackBlocked");
	}

	public void PlayerHealthPotion()
	{
		LogEvent("PlayerHealthPotion");
	}

	public void PlayerAttackPowerPotion()
	{
		LogEvent("PlayerAttackPowerPotion");
	}

	public void PlayerStaminaPotion()
	{
		LogEvent("PlayerStaminaPotion");
	}

	public void PlayerSkipCutscene()
	{
		LogEvent("PlayerSkipCutscene");
	}

	public void BuyStartSuggestionMode()
	{
		LogEvent("BuyStartSuggestionMode");
	}

	public void ConsumeItemHealthPotion()
	{
		LogEvent("ConsumeItemHealthPotion");
	}

	public void ConsumeItemStaminaPotion()
	{
		LogEvent("ConsumeItemStaminaPotion");
	}

	public void ConsumeItemAttackPotion()
	{
		LogEvent("ConsumeItemAttackPotion");
	}

	public void PlayerRegularAttack(float damage, bool critical)
	{
		// Damage goes out as invariant text, so 7.25 is sent as "7.25".
		LogEvent("PlayerRegularAttack", "Damage", damage, "Critical", critical);
	}

	public void PlayerLastAttack(int first, int second)
	{
		LogEvent("PlayerLastAttack", "First", first, "Second", second);
	}

	public void PlayerSpecialAttack(int value)
	{
		LogEvent("PlayerSpecialAttack", "Value", value);
	}

	public void PlayerReduceHitPoints(ref float amount)
	{
		// The amount is only read here; the ref leaves the caller's value as it was.
		LogEvent("PlayerReduceHitPoints", "Amount", amount);
	}

	public void CombatEndReward(int xp, int softCurrency, bool victory, bool invictus)
	{
		// XP and currency are sent as integer text next to the two outcome flags.
		LogEvent("CombatEndReward", "XP", xp, "SoftCurrency", softCurrency, "Victory", victory, "Invictus", invictus);
	}

	public void TournamentEndReward(TournamentData tournament, int xp, int softCurrency, bool invictus)
	{
		LogEvent("TournamentEndReward", "XP", xp, "SoftCurrency", softCurrency, "Invictus", invictus);
	}

	public void StoreChangeCurrentCategoryName(string categoryName)
	{
		// Logged under the StoreCategory name with one Category parameter.
		LogEvent("StoreCategory", "Category", categoryName);
	}

	public void StoreItemCompare(ItemData equippedItem, StoreData storeItem)
	{
		// Either side may be null; it is then sent as an empty id.
		LogEvent("StoreItemCompare", "Equipped", ItemId(equippedItem), "Item", ItemId(storeItem));
	}

	public void BuyProcessCompleted(StoreData storeData, BuyHelper.BuyResult result, BuyHelper.ScreenID screen)
	{
		// Result and Screen are enums, sent by their names.
		LogEvent("BuyProcessCompleted", "Item", ItemId(storeData), "Result", result, "Screen", screen);
	}

	public void BuyFailed(StoreData storeData, BuyHelper.BuyResult result, BuyHelper.ScreenID screen)
	{
		// Same parameters as BuyProcessCompleted under a different event name.
		LogEvent("BuyFailed", "Item", ItemId(storeData), "Result", result, "Screen", screen);
	}

	public void BuyIapFailedError(string error)
	{
		// The error text is sent exactly as given.
		LogEvent("BuyIapFailedError", "Error", error);
	}

	public void OpenIAPBuyPopup(StoreData storeData, string price)
	{
		// The price is sent as the string given, with no formatting applied here.
		LogEvent("OpenIAPBuyPopup", "Item", ItemId(storeData), "Price", price);
	}

	public void StartTutorialStore()
	{
		// Timed; EndTutorialStore stops it.
		FlurryAgent.LogEvent("TutorialStore", true);
	}

	public void EndTutorialStore()
	{
		FlurryAgent.EndTimedEvent("TutorialStore");
	}

	public void StartTutorialCombat1()
	{
		// Timed; EndTutorialCombat1Steps stops it by the same name.
		FlurryAgent.LogEvent("TutorialCombat1", true);
	}

	public void EndTutorialCombat1Steps()
	{
		// Only the name must match; EndTimedEvent is given no parameters.
		FlurryAgent.EndTimedEvent("TutorialCombat1");
	}

	public void StartTutorialCombat2()
	{
		FlurryAgent.LogEvent("TutorialCombat2", true);
	}

	public void EndTutorialCombat2Steps()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat2");
	}

	public void StartTutorialCombat3()
	{
		FlurryAgent.LogEvent("TutorialCombat3", true);
	}

	public void EndTutorialCombat3Steps()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat3");
	}

	public void StartTutorialCombat4()
	{
		FlurryAgent.LogEvent("TutorialCombat4", true);
	}

	public void EndTutorialCombat4Steps()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat4");
	}

	public void StartTutorialCombat5()
	{
		FlurryAgent.LogEvent("TutorialCombat5", true);
	}

	public void EndTutorialCombat5Steps()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat5");
	}

	/// <summary>
	/// Step events are timed under their own names, so they can run inside the tutorial's combat
	/// event.
	/// </summary>
	public void StartTutorialCombat1Step1()
	{
		FlurryAgent.LogEvent("TutorialCombat1Step1", true);
	}

	public void EndTutorialCombat1Step1()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat1Step1");
	}

	public void StartTutorialCombat1Step2()
	{
		FlurryAgent.LogEvent("TutorialCombat1Step2", true);
	}

	public void EndTutorialCombat1Step2()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat1Step2");
	}

	public void StartTutorialCombat1Step3()
	{
		FlurryAgent.LogEvent("TutorialCombat1Step3", true);
	}

	public void EndTutorialCombat1Step3()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat1Step3");
	}

	public void StartTutorialCombat2Step1()
	{
		FlurryAgent.LogEvent("TutorialCombat2Step1", true);
	}

	public void EndTutorialCombat2Step1()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat2Step1");
	}

	public void StartTutorialCombat2Step2()
	{
		FlurryAgent.LogEvent("TutorialCombat2Step2", true);
	}

	public void EndTutorialCombat2Step2()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat2Step2");
	}

	public void StartTutorialCombat2Step3()
	{
		FlurryAgent.LogEvent("TutorialCombat2Step3", true);
	}

	public void EndTutorialCombat2Step3()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat2Step3");
	}

	public void StartTutorialCombat3Step1()
	{
		FlurryAgent.LogEvent("TutorialCombat3Step1", true);
	}

	public void EndTutorialCombat3Step1()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat3Step1");
	}

	public void StartTutorialCombat3Step2()
	{
		FlurryAgent.LogEvent("TutorialCombat3Step2", true);
	}

	public void EndTutorialCombat3Step2()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat3Step2");
	}

	public void StartTutorialCombat3Step3()
	{
		FlurryAgent.LogEvent("TutorialCombat3Step3", true);
	}

	public void EndTutorialCombat3Step3()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat3Step3");
	}

	public void StartTutorialCombat4Step1()
	{
		FlurryAgent.LogEvent("TutorialCombat4Step1", true);
	}

	public void EndTutorialCombat4Step1()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat4Step1");
	}

	public void StartTutorialCombat4Step2()
	{
		FlurryAgent.LogEvent("TutorialCombat4Step2", true);
	}

	public void EndTutorialCombat4Step2()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat4Step2");
	}

	public void StartTutorialCombat4Step3()
	{
		FlurryAgent.LogEvent("TutorialCombat4Step3", true);
	}

	public void EndTutorialCombat4Step3()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat4Step3");
	}

	public void StartTutorialCombat5Step1()
	{
		FlurryAgent.LogEvent("TutorialCombat5Step1", true);
	}

	public void EndTutorialCombat5Step1()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat5Step1");
	}

	public void StartTutorialCombat5Step2()
	{
		FlurryAgent.LogEvent("TutorialCombat5Step2", true);
	}

	public void EndTutorialCombat5Step2()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat5Step2");
	}

	/// <summary>
	/// The attack-window events are timed separately from the steps they belong to.
	/// </summary>
	public void StartTutorialCombat1Step3AttackWindow()
	{
		FlurryAgent.LogEvent("TutorialCombat1Step3AttackWindow", true);
	}

	public void EndTutorialCombat1Step3AttackWindow()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat1Step3AttackWindow");
	}

	public void StartTutorialCombat2Step3AttackWindow()
	{
		FlurryAgent.LogEvent("TutorialCombat2Step3AttackWindow", true);
	}

	public void EndTutorialCombat2Step3AttackWindow()
	{
		FlurryAgent.EndTimedEvent("TutorialCombat2Step3AttackWindow");
	}
}
