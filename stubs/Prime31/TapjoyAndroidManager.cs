// Stands in for the Tapjoy plugin's event manager (TapjoyAndroidManager): no offer is ever earned or loaded, so its events never fire.
using System;
using System.Collections;

public static class TapjoyAndroidManager
{
	public static event Action<string> earnedTapPointsEvent;
	public static event Action<string> getSpendPointsResponseFailedEvent;
	public static event Action<Hashtable> featuredAppDidLoadEvent;
}
