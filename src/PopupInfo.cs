using UnityEngine;

/// <summary>
/// What a popup shows: title, message and up to two buttons, each a label and a method name
/// invoked on its target. A button without an action is not shown.
/// </summary>
public class PopupInfo
{
	private string _title;
	private string _message;
	private string _buttonOneLabel;
	private string _buttonOneAction;
	private MonoBehaviour _buttonOneTarget;
	private string _buttonTwoLabel;
	private string _buttonTwoAction;
	private MonoBehaviour _buttonTwoTarget;

	public string Title { get { return _title; } }
	public string Message { get { return _message; } }
	public string ButtonOneLabel { get { return _buttonOneLabel; } }
	public string ButtonOneAction { get { return _buttonOneAction; } }
	public MonoBehaviour ButtonOneTarget { get { return _buttonOneTarget; } }
	public string ButtonTwoLabel { get { return _buttonTwoLabel; } }
	public string ButtonTwoAction { get { return _buttonTwoAction; } }
	public MonoBehaviour ButtonTwoTarget { get { return _buttonTwoTarget; } }

	public void SetTexts(string title, string message)
	{
		_title = title;
		_message = message;
	}

	public void SetButtonOne(string label, string action, MonoBehaviour target)
	{
		_buttonOneLabel = label;
		_buttonOneAction = action;
		_buttonOneTarget = target;
	}

	public void SetButtonTwo(string label, string action, MonoBehaviour target)
	{
		_buttonTwoLabel = label;
		_buttonTwoAction = action;
		_buttonTwoTarget = target;
	}
}
