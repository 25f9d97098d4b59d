// Stands in for the Tapjoy plugin's event manager (TapjoyAndroidManager): no offer is ever earned or loaded, so its events fire only when a test raises them.
using System;
using System.Collections;

public static class TapjoyAndroidManager
{
	public static event Action<string> earnedTapPointsEvent;
	public static event Action<string> getSpendPointsResponseFailedEvent;
	public static event Action<Hashtable> featuredAppDidLoadEvent;

	// For tests only: the wall reports points earned.
	public static void RaiseEarnedTapPoints(string points)
	{
		if (earnedTapPointsEvent != null)
			earnedTapPointsEvent(points);
	}

	// For tests only: the wall refuses to spend points.
	public static void RaiseSpendPointsFailed(string points)
	{
		if (getSpendPointsResponseFailedEvent != null)
			getSpendPointsResponseFailedEvent(points);
	}
}
