/*
 * Tutorial state that overrides only Update, with an empty body.
 */
using UnityEngine;


public class TutorialStateStore : TutorialManager.TutorialState {
	public TutorialStateStore() {
	}
	
	public override void Update() {
	}
}
