/*
 * Scene singleton that builds BuyHelper objects. It holds inspector-set localization text ids,
 * plus the player profile and suggested packs given by Init. Init must run before Create, or
 * Create returns null. Each Create call passes the same settings, varying only the screen id.
 */
using UnityEngine;

using System.Collections.Generic;

using System.Linq;

using System.Collections;

public class BuyHelperFactory : MonoBehaviour
{		
	private static BuyHelperFactory _instance = null;
	
	public static BuyHelperFactory Instance
	{
		get
		{
			// The second test uses Unity's object truthiness, which also catches a destroyed
			// component. The search can still return null if the scene has no BuyHelperFactory.
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(BuyHelperFactory)) as BuyHelperFactory;
			}			
			return _instance;
		}
	}

	[TextId]
	public string _buyConfirmationTextId;

	[TextId]
	public string _buyConfirmationGenericTextId;

	[TextId]
	public string _buyConfirmationTitleTextId;
	
	[TextId]
	public string _remotePurchaseSuccessfulTextId;	
	
	[TextId]
	public string _remotePurchaseSuccessfulTitleTextId;	
	
	[TextId]
	public string _remotePurchaseFailTextId;	
	
	[TextId]
	public string _remotePurchaseFailTitleTextId;

	[TextId]
	public string _softCurrencyNeededTextId;

	[TextId]
	public string _hardCurrencyNeededTextId;
	
	[TextId]
	public string _softCurrencySugestionTextId;

	[TextId]
	public string _hardCurrencySugestionTextId;

	[TextId]
	public string _yes;
	
	[TextId]
	public string _no;	
	
	public float _infoPopupTime;

	private PlayerProfile _playerProfile;

	private IEnumerable<StoreData> _currencyItemList;

	public void Init(PlayerProfile playerProfile, 
                     IEnumerable<StoreData> storeDataList)
	{
		_playerProfile = playerProfile;
		// Where is lazy, so the SugestedItem filter runs each time the list is enumerated, and
		// later changes to the source collection show through.
		_currencyItemList = storeDataList.Where(i => i.SugestedItem == true);
	}
	
	public BuyHelper Create(BuyHelper.ScreenID screenID)
	{
		BuyHelper buyHelper = null;
		
		if (_playerProfile != null)
		{
			buyHelper = new BuyHelper(screenID, _playerProfile, _currencyItemList, _buyConfirmationTextId, 
			                          _buyConfirmationGenericTextId, _buyConfirmationTitleTextId,
			                          _remotePurchaseSuccessfulTextId, _remotePurchaseSuccessfulTitleTextId,
			                          _remotePurchaseFailTextId, _remotePurchaseFailTitleTextId, 
			                          _softCurrencyNeededTextId, _hardCurrencyNeededTextId, _softCurrencySugestionTextId, _hardCurrencySugestionTextId,
			                          _yes, _no, _infoPopupTime);
		}
		
		return buyHelper;
	}
}
