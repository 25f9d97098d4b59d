/*
 * Walks the player through buying one item in the store across three screens, Store[1] to
 * Store[3]. Entry selects WeaponDrusus and enables the StoreInputBlocker collider. A tap after 2.5
 * seconds hooks the buy-completed event, shifts that item's buy button and locks scrolling. A
 * successful buy of that item undoes both, disables the blocker, sets FinishedStoreTutorial and
 * saves, and a tap one second later removes the last screen. Update polls the two tap steps, and
 * the event handler drives the buy step.
 */
using UnityEngine;


using Flurry;

public class TutorialStateStore02 : TutorialManager.TutorialState {
	public TutorialStateStore02() {
	}
	
	public override void OnEnterState() {
		InitTutorial();
	}
	
	public override void OnExitState() {
		FinishTutorial();
	}
	
	public override void Update() {
		if(_waitTapAfterEnterStore) {
			ProcessWaitTapAfterEnterStore();
		}
		else if(_waitTapAfterBuy) {
			ProcessWaitTapAfterItemBuy();
		}
	}
	
	/// <summary>
	/// Buy results reach the step only while _waitItemBuy is set, and the handler is subscribed
	/// only after the first screen is tapped away.
	/// </summary>
	public void StoreBuyProcessCompleted(StoreData storeData, BuyHelper.BuyResult buyResult) {
		if(_waitItemBuy) {
			ProcessWaitItemBuy(storeData, buyResult);
		}
	}
	
	public void InitTutorial() {
		_owner.StoreControllerWrapper.SetInitialItem(_storeItemId);
		
		(GameObject.Find("StoreInputBlocker").GetComponent(typeof(BoxCollider)) as BoxCollider).enabled = true;
		
		_tapToContinueTimer = _enterStoreTapIgnoreTime;
		
		_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Store[1]);
		
		_waitTapAfterEnterStore = true;
	}
	
	public void FinishTutorial() {
		// This is harmless if the tap step never subscribed, because removing an absent delegate
		// from a C# event does nothing.
		_owner.StoreControllerWrapper.BuyHelperWrapper.EventBuyProcessCompleted -= StoreBuyProcessCompleted;
		_waitTapAfterEnterStore = false;
		_waitItemBuy = false;
		_waitTapAfterBuy = false;
		
		if(_currentTutorialScreen != null) {
			GameObject.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	public void ProcessWaitTapAfterEnterStore() {
		if(Time.timeScale > 0.0f) {
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		
		// Besides the ignore window and a held key or button, the tap is accepted only once the
		// store list has stopped auto-scrolling.
		if(_tapToContinueTimer <= 0.0f && Input.anyKey && !_owner.StoreControllerWrapper.ListWrapper.AutoScrolling) {
			_owner.StoreControllerWrapper.BuyHelperWrapper.EventBuyProcessCompleted += StoreBuyProcessCompleted;
			
			// Shifts the item's buy button by -5.0. The success branch passes the negated offset,
			// +5.0, so the two moves cancel.
			_owner.StoreControllerWrapper.MoveCardBuyButton(_storeItemId, _buyButtonColliderOffset);
			
			_owner.StoreControllerWrapper.ListWrapper.CanScroll = false;
			
			GameObject.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Store[2]);
			
			_waitTapAfterEnterStore = false;
			_waitItemBuy = true;
		}
	}
	
	public void ProcessWaitItemBuy(StoreData storeData, BuyHelper.BuyResult buyResult) {
		// Purchases of other items, or results other than Success, leave the step waiting.
		if(storeData.ItemData.Id == _storeItemId) {
			if(buyResult == BuyHelper.BuyResult.Success) {
				_owner.StoreControllerWrapper.MoveCardBuyButton(_storeItemId, -_buyButtonColliderOffset);
				
				(GameObject.Find("StoreInputBlocker").GetComponent(typeof(BoxCollider)) as BoxCollider).enabled = false;
				
				_owner.StoreControllerWrapper.ListWrapper.CanScroll = true;
	
				GameObject.Destroy(_currentTutorialScreen);
				_currentTutorialScreen = null;
				
				_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Store[3]);
				
				_tapToContinueTimer = _afterBuyTapIgnoreTime;
				
				_waitItemBuy = false;
				_waitTapAfterBuy = true;
				
				// Saving right after setting the flag writes the finished store tutorial at once.
				_owner.FinishedStoreTutorial = true;
				
				_owner.GameManagerWrapper.SaveImmediately();
			}
		}
	}
	
	public void ProcessWaitTapAfterItemBuy() {
		if(Time.timeScale > 0.0f) {
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		
		if(_tapToContinueTimer <= 0.0f && Input.anyKey) {
			GameObject.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitTapAfterBuy = false;
			
			FlurryManager.Instance.EndTutorialStore();
		}
	}
		
	private bool _waitTapAfterEnterStore;
	private bool _waitItemBuy;
	private bool _waitTapAfterBuy;
	private float _tapToContinueTimer;
	private Object _currentTutorialScreen;
	private string _storeItemId = "WeaponDrusus";
	private float _buyButtonColliderOffset = -5.0f;
	private float _enterStoreTapIgnoreTime = 2.5f;
	private float _afterBuyTapIgnoreTime = 1.0f;
}
