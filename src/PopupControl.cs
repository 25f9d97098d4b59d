using UnityEngine;

/// <summary>
/// The download screen's popup: a title, a message and one or two buttons that invoke their
/// method by name.
/// </summary>
public class PopupControl : MonoBehaviour
{
	public SpriteText _title;
	public SpriteText _text;
	public UIButton _buttonOne;
	public UIButton _buttonTwo;

	public void SetInfo(PopupInfo info)
	{
		_title.Text = info.Title;
		_text.Text = info.Message;
		SetButton(_buttonOne, info.ButtonOneLabel, info.ButtonOneAction, info.ButtonOneTarget);
		SetButton(_buttonTwo, info.ButtonTwoLabel, info.ButtonTwoAction, info.ButtonTwoTarget);
	}

	private void SetButton(UIButton button, string label, string action, MonoBehaviour target)
	{
		bool shown = !string.IsNullOrEmpty(action);
		button.Hide(!shown);
		if (shown)
		{
			button.Text = label;
			button.scriptWithMethodToInvoke = target;
			button.methodToInvoke = action;
		}
	}
}
