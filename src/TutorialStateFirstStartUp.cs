/*
 * Tutorial state that overrides only Update, leaving it empty.
 */
using UnityEngine;


public class TutorialStateFirstStartUp : TutorialManager.TutorialState {
	public TutorialStateFirstStartUp() {
	}
	
	public override void Update() {
	}
}
