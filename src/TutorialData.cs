/*
 * Serializable holder for the tutorial screen sets: ten combat entries and one store entry, each a
 * TutorialUI kept in a public field and returned by a read-only property. The tutorial states
 * index these, as Combat6[0] to [4] and Store[0] to [3], to pick the screen to instantiate.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialData {
	
	public TutorialUI Combat1 { get {return this._combat1;} }
	public TutorialUI Combat2 { get {return this._combat2;} }
	public TutorialUI Combat3 { get {return this._combat3;} }
	public TutorialUI Combat4 { get {return this._combat4;} }
	public TutorialUI Combat5 { get {return this._combat5;} }
	public TutorialUI Combat6 { get {return this._combat6;} }
	public TutorialUI Combat7 { get {return this._combat7;} }
	public TutorialUI Combat8 { get {return this._combat8;} }
	public TutorialUI Combat9 { get {return this._combat9;} }
	public TutorialUI Combat10 { get {return this._combat10;} }
	public TutorialUI Store { get {return this._store;} }
		
	public TutorialUI _combat1;
	public TutorialUI _combat2;
	public TutorialUI _combat3;
	public TutorialUI _combat4;
	public TutorialUI _combat5;
	public TutorialUI _combat6;
	public TutorialUI _combat7;
	public TutorialUI _combat8;
	public TutorialUI _combat9;
	public TutorialUI _combat10;
	public TutorialUI _store;
}
