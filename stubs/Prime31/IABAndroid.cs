// Stands in for the Android in-app billing plugin's calls (IABAndroid): no store is reached, so every purchase ends cancelled.
using UnityEngine;

public static class IABAndroid
{
	public static void init(string publicKey)
	{
		Debug.Log("IABAndroid.init: " + publicKey);
	}

	public static void startCheckBillingAvailableRequest()
	{
		Debug.Log("IABAndroid.startCheckBillingAvailableRequest");
		IABAndroidManager.BillingChecked();
	}

	// The store holds no earlier purchases of this player.
	public static void restoreTransactions()
	{
		Debug.Log("IABAndroid.restoreTransactions");
		IABAndroidManager.TransactionsRestored();
	}

	public static void purchaseProduct(string productId)
	{
		Debug.Log("IABAndroid.purchaseProduct: " + productId);
		IABAndroidManager.PurchaseEnded(productId);
	}
}
