// Stands in for EZGUI's UIButton: a tappable control with a shown state (normal, or active while pressed).
public class UIButton : UIControl
{
	public enum CONTROL_STATE
	{
		NORMAL,
		ACTIVE
	}

	CONTROL_STATE _state;

	public void SetControlState(CONTROL_STATE state)
	{
		_state = state;
	}

	protected override void OnPress(bool down)
	{
		SetControlState(down ? CONTROL_STATE.ACTIVE : CONTROL_STATE.NORMAL);
	}
}
