/*
 * Wraps Android in-app billing behind a lazily created singleton that turns billing callbacks into
 * its own events. The first purchase request runs a transaction restore, and while it runs each
 * success callback is recorded as a restored product instead of a purchase. When the restore ends,
 * the pending product is either granted from the restored set or sent to a real purchase, and
 * later requests check that set before purchasing. Failures reset a running restore so the next
 * request restores again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class RemotePurchase
{	
	public class ProductData
	{
		public string Identifier { get; set; }	
		public string Title { get; set; }	
		public string Description { get; set; }		
		public string Price { get; set; }		
		public string CurrencySymbol { get; set; }
	}
	
	//Singleton Handler
	private static RemotePurchase _instance = null;
	public static RemotePurchase Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RemotePurchase();			
			}
			return _instance;
		}
	}	
	
	private enum RestoreState
	{
		PurchaseNotRestored,
		PurchasedRestoring,
		PurchasedRestored
	};
	
	public Action<string, int> EventPurchaseSucessfull;
	public Action<string> EventPurchaseFail;
	public Action<bool> EventCanMakePaiments;	
	
	public Action<List<ProductData>> EventProductDataReceived;
	public Action<string> EventProductDataFail;
	

	
	private bool billingSupported;
	private bool billingChecked = false;
	/// <summary>
	/// Product ids reported during a restore; each is removed when granted, so a restored product
	/// yields one success.
	/// </summary>
	private HashSet<string> restoredProducts = new HashSet<string>();
	/// <summary>
	/// Starts at PurchaseNotRestored, the enum's default value.
	/// </summary>
	private RestoreState restoreState;
	public string purchasingProduct;
	
	public RemotePurchase()
	{
		IABAndroidManager.purchaseSucceededEvent += 		IABAndroidPurchaseSuccessful;
		IABAndroidManager.purchaseCancelledEvent += 		IABAndroidPurchaseCancelled;
		IABAndroidManager.purchaseFailedEvent += 			IABAndroidPurchaseFail;
		IABAndroidManager.billingSupportedEvent += 			IABAndroidEventCanMakePaiments;
		IABAndroidManager.pendingRequestEvent +=			IABAndroidEventPendingRequest;		
		IABAndroidManager.transactionsRestoredEvent += 	IABAndroidPurchaseRestored;
		IABAndroidManager.transactionRestoreFailedEvent += IABAndroidPurchaseFail;
		
		//Will Restart
		if(AppManager.Instance != null)
			AppManager.Instance.AppWillRestart += AppWillRestart;
	}
	
	/// <summary>
	/// Removes its own handler before Dispose, so a later restart does not call into this disposed
	/// object.
	/// </summary>
	public void AppWillRestart()
	{
		AppManager.Instance.AppWillRestart -= AppWillRestart;
		Dispose();
	}
	
	public void Dispose()
	{
		// Clearing the singleton makes the next Instance access build a fresh object.
		_instance = null;
		IABAndroidManager.purchaseSucceededEvent -= 		IABAndroidPurchaseSuccessful;
		IABAndroidManager.purchaseCancelledEvent -= 		IABAndroidPurchaseCancelled;
		IABAndroidManager.purchaseFailedEvent -= 			IABAndroidPurchaseFail;
		IABAndroidManager.billingSupportedEvent -= 			IABAndroidEventCanMakePaiments;		
		IABAndroidManager.transactionsRestoredEvent -= 	IABAndroidPurchaseRestored;
		IABAndroidManager.transactionRestoreFailedEvent -= IABAndroidPurchaseFail;
	}

	public void EndTransactions()
	{
		Debug.Log("EndTransactions");
	}
	
	public void Timeout()
	{
		if (EventPurchaseFail != null)
		{
			EventPurchaseFail("purchase.timeout");
		}
	}

	public void CanMakePaiments()
	{	
		// A cached result is reused only when billing was found supported; otherwise the plugin is
		// asked again and the answer arrives through IABAndroidEventCanMakePaiments.
		if (billingChecked && billingSupported)
		{
			EventCanMakePaiments(billingSupported);
		}
		else
		{
			IABAndroid.startCheckBillingAvailableRequest();
		}
	}
	
	public void PurchaseProduct( string productIdentifier, int quantity )
	{		
		Debug.Log("PurchaseProduct " + productIdentifier );
		Debug.Log("restore state:" + restoreState);
		// Three cases: a product found by a finished restore is granted from the set without a new
		// purchase; before any restore, the product is remembered and a restore starts, which
		// IABAndroidPurchaseRestored completes; in any other state, including a restore still
		// running, a purchase is sent directly.
		if (restoreState == RestoreState.PurchasedRestored && restoredProducts.Contains(productIdentifier))
		{
			restoredProducts.Remove(productIdentifier);
			if (EventPurchaseSucessfull != null)
			{
				EventPurchaseSucessfull( productIdentifier, 1 );
			}
		}
		else if (restoreState == RestoreState.PurchaseNotRestored)
		{
			purchasingProduct = productIdentifier;
			restoreState = RestoreState.PurchasedRestoring;
			IABAndroid.restoreTransactions();
		}
		else
		{
			purchasingProduct = productIdentifier;
			IABAndroid.purchaseProduct(productIdentifier);
		}
	}
	
	/// <summary>
	/// Answers synchronously without asking the store: the single ProductData carries only the
	/// identifier, and its title, description, price and currency stay null.
	/// </summary>
	public void RequestProductData( string productIdentifier )
	{
		Debug.Log("RequestProductData " + productIdentifier );
		List<ProductData> products = new List<ProductData>();
		ProductData product = new ProductData();
		product.Identifier = productIdentifier;
		products.Add(product);
		if (EventProductDataReceived != null)
		{		
			EventProductDataReceived(products);
		}
	}
	
	public void RestoreTransactions()
	{
		IABAndroid.restoreTransactions();
	}
	
	private void IABAndroidPurchaseRestored()
	{
		Debug.Log("Restored: "+restoredProducts);
		// Marking the restore done first means later success callbacks count as real purchases,
		// not restored ones.
		restoreState = RestoreState.PurchasedRestored;
		if (restoredProducts.Contains(purchasingProduct))
		{
			restoredProducts.Remove(purchasingProduct);
			if (EventPurchaseSucessfull != null)
			{
				EventPurchaseSucessfull( purchasingProduct, 1 );
			}
		}
		else
		{
			IABAndroid.purchaseProduct(purchasingProduct);
		}
	}
	
	private void IABAndroidPurchaseSuccessful( string productIdentifier )
	{		
		// During a restore, success callbacks only record the product; EventPurchaseSucessfull
		// fires later from IABAndroidPurchaseRestored or PurchaseProduct.
		if (restoreState == RestoreState.PurchasedRestoring)
		{
			Debug.Log("Restoring: "+productIdentifier);
			restoredProducts.Add(productIdentifier);
		}
		else
		{
			// called for valid purchases
			if (EventPurchaseSucessfull != null)
			{
				purchasingProduct = null;
				EventPurchaseSucessfull( productIdentifier, 1 );		
			}
		}
	}
	
	private void IABAndroidPurchaseFail( string error )
	{		
		// called when there is a general error
		purchasingProduct = null;
		if (restoreState == RestoreState.PurchasedRestoring)
		{
			// Returning to PurchaseNotRestored makes the next PurchaseProduct start a fresh
			// restore.
			restoreState = RestoreState.PurchaseNotRestored;
		}
		if (EventPurchaseFail != null)
		{
			//workaround for no internet connection on purchasing
			if(error == "RESULT_SERVICE_UNAVAILABLE")
			{
				EventPurchaseFail("purchase.nonetwork");		
			}
			else
			{
				EventPurchaseFail(error);		
			}
		}
	}
	
	private void IABAndroidPurchaseCancelled( string error )
	{
		purchasingProduct = null;
		if (EventPurchaseFail != null)
		{
			EventPurchaseFail("purchase.cancelled");		
		}
	}
	
	private void IABAndroidEventCanMakePaiments( bool isSupported )
	{		
		// called with the result of the billing support check
		billingSupported = isSupported;
		billingChecked = true;
		if (EventCanMakePaiments != null)
		{
			EventCanMakePaiments(isSupported);
		}
	}
	
	private void IABAndroidEventPendingRequest( bool isPending )
	{		
		Debug.Log("pending:"+isPending);
	}
}
