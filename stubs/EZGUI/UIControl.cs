// Stands in for EZGUI's common control part: label, input delegates, methodToInvoke on tap, hiding, enabling; the player's taps reach it.
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public abstract class UIControl : SpriteRoot, IPlayerControl
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public bool controlIsEnabled = true;
	public string text = "";

	EZInputDelegate _inputDelegate;
	bool _hidden;
	bool _pressed;

	// The label: the SpriteText under the control if it has one, else its own text.
	public string Text
	{
		get
		{
			SpriteText label = GetComponentInChildren<SpriteText>();
			return label != null ? label.Text : text;
		}
		set
		{
			SpriteText label = GetComponentInChildren<SpriteText>();
			if (label != null)
				label.Text = value;
			else
				text = value;
		}
	}

	public string ShownText
	{
		get
		{
			SpriteText label = GetComponentInChildren<SpriteText>();
			return label != null ? label.ShownText : SpriteText.Shown(text);
		}
	}

	public bool Tappable
	{
		get { return controlIsEnabled && !_hidden && gameObject.activeInHierarchy && (collider == null || collider.enabled); }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		_inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		_inputDelegate -= del;
	}

	public void Hide(bool hide)
	{
		_hidden = hide;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = !hide;
	}

	public void Press()
	{
		if (!Tappable)
			return;
		_pressed = true;
		OnPress(true);
		Send(POINTER_INFO.INPUT_EVENT.PRESS);
	}

	// The finger lifted over the control: a release, then, while it still takes input, a tap, which also invokes methodToInvoke.
	public void Release()
	{
		if (!_pressed)
			return;
		_pressed = false;
		OnPress(false);
		Send(POINTER_INFO.INPUT_EVENT.RELEASE);
		if (!Tappable)
			return;
		OnTap();
		Send(POINTER_INFO.INPUT_EVENT.TAP);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
	}

	protected virtual void OnPress(bool down)
	{
	}

	protected virtual void OnTap()
	{
	}

	void Send(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		if (_inputDelegate != null)
			_inputDelegate(ref ptr);
	}
}
