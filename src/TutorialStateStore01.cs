/*
 * Leaves only the store button usable on the enemy selection screen and shows screen Store[0]
 * until the player goes to an item in the store. That event destroys the screen and clears
 * _waitOpenStore. Exit unhooks the event and destroys the screen if its field is still set.
 */
using UnityEngine;


using Flurry;

public class TutorialStateStore01 : TutorialManager.TutorialState {
	public TutorialStateStore01() {
	}
	
	public override void OnEnterState() {
		InitTutorial();
	}
	
	public override void OnExitState() {
		FinishTutorial();
	}
	
	public override void Update() {
	}
	
	public void EnemySelectionControllerGoToStore(string itemId) {
		if(_waitOpenStore) {
			ProcessEnemySelectionControllerGoToStore(itemId);
		}
	}
	
	public void InitTutorial() {
		_owner.EnemySelectionControllerWrapper.DisableAllButtonsExceptStore();
		// Subscribes the Process method directly, so _waitOpenStore is not checked; FinishTutorial
		// unsubscribes it.
		_owner.EnemySelectionControllerWrapper.EventGoToItemInStore += ProcessEnemySelectionControllerGoToStore;
		
		_currentTutorialScreen = GameObject.Instantiate(_owner.TutorialData.Store[0]);
		
		_waitOpenStore = true;
	}
	
	public void FinishTutorial() {
		_waitOpenStore = false;
		_owner.EnemySelectionControllerWrapper.EventGoToItemInStore -= ProcessEnemySelectionControllerGoToStore;
		
		if(_currentTutorialScreen != null) {
			GameObject.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	public void ProcessEnemySelectionControllerGoToStore(string itemId) {					
		GameObject.Destroy(_currentTutorialScreen);
		
		_waitOpenStore = false;
	}
	
	/// <summary>
	/// Set on entry and cleared by the store event or on exit.
	/// </summary>
	private bool _waitOpenStore;
	private Object _currentTutorialScreen;
}
