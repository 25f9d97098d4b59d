// Stands in for the Android in-app billing plugin's result events (IABAndroidManager); only a test can approve a purchase.
using System;
using UnityEngine;

public static class IABAndroidManager
{
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<bool> billingSupportedEvent;
	public static event Action<bool> pendingRequestEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	static bool _approved;

	// Test hook: the next IABAndroid.purchaseProduct raises purchaseSucceededEvent instead of purchaseCancelledEvent.
	public static void ApproveNextPurchase()
	{
		_approved = true;
	}

	internal static void BillingChecked()
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent(true);
	}

	internal static void TransactionsRestored()
	{
		if (transactionsRestoredEvent != null)
			transactionsRestoredEvent();
	}

	internal static void PurchaseEnded(string productId)
	{
		bool approved = _approved;
		_approved = false;
		Debug.Log("IABAndroidManager: purchase " + (approved ? "succeeded" : "cancelled") + ": " + productId);
		Action<string> handler = approved ? purchaseSucceededEvent : purchaseCancelledEvent;
		if (handler != null)
			handler(productId);
	}
}
