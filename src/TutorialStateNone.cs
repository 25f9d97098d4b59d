/*
 * Tutorial state that adds nothing to TutorialState beyond a constructor.
 */
using UnityEngine;


public class TutorialStateNone : TutorialManager.TutorialState {
	public TutorialStateNone() {
	}
}
