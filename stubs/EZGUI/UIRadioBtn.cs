// Stands in for EZGUI's UIRadioBtn: a control whose value toggles on tap.
public class UIRadioBtn : UIControl
{
	public bool Value { get; set; }

	protected override void OnTap()
	{
		Value = !Value;
	}
}
