// Stands in for the Tapjoy offer-wall plugin's calls (TapjoyAndroid): it shows nothing and earns no points.
using UnityEngine;

public static class TapjoyAndroid
{
	public static void init(string appId, string secretKey, bool debug)
	{
		Debug.Log("TapjoyAndroid.init: " + appId);
	}

	public static void getTapPoints()
	{
		Debug.Log("TapjoyAndroid.getTapPoints");
	}

	public static void spendTapPoints(int points)
	{
		Debug.Log("TapjoyAndroid.spendTapPoints: " + points);
	}

	public static void awardTapPoints(int points)
	{
		Debug.Log("TapjoyAndroid.awardTapPoints: " + points);
	}

	public static void showOffers()
	{
		Debug.Log("TapjoyAndroid.showOffers");
	}

	public static void getFeaturedApp()
	{
		Debug.Log("TapjoyAndroid.getFeaturedApp");
	}

	public static void showFeaturedApp()
	{
		Debug.Log("TapjoyAndroid.showFeaturedApp");
	}
}
