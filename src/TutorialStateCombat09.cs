/*
 * Tutorial state whose enter, exit and update overrides contain no code.
 */
using UnityEngine;


public class TutorialStateCombat09 : TutorialManager.TutorialState {
	public TutorialStateCombat09() {
	}
	
	public override void OnEnterState() {
	}
	
	public override void OnExitState() {
	}
	
	public override void Update() {
	}
}
