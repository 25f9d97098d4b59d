// Stands in for EZGUI's pointer event (POINTER_INFO) and the input delegate controls call with it.
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		RELEASE_OFF,
		TAP
	}

	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
