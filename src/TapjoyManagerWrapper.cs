/*
 * Connects the Tapjoy Android plugin to the player's hard currency. Awake initializes the plugin
 * and requests the point balance, Start subscribes the two handlers, and OnDestroy unsubscribes
 * them. Earned points are added to the profile and saved, and are spent on the Tapjoy side only
 * after that save succeeds. The last amount, the repeat count and the two timestamps are shared by
 * both handlers, which use them to take back repeated grants and grants whose spend request
 * failed.
 */
using UnityEngine;

public class TapjoyManagerWrapper : MonoBehaviour 
{
	const string	_applicationID  =	"YOUR_TAPJOY_APP_ID";
	const string 	_secretKey 		=	"YOUR_TAPJOY_SECRET_KEY";
		
	int 	_receivedPoints;
	int 	_numberOfTimesReceived;
	float 	_lastTimeSpendFailed;
	float 	_lastTimeReceived;

	public static	bool 	tapjoyInit =	false;
	
	void Awake() 
	{
		TapjoyAndroid.init(_applicationID, _secretKey, false);
		TapjoyAndroid.getTapPoints();
		TapjoyManagerWrapper.tapjoyInit = true;
		
		
		_receivedPoints = 0;
		_numberOfTimesReceived = 0;
		_lastTimeSpendFailed = 0;
		_lastTimeReceived = 0;
	}
	
	void Start () 
	{
		TapjoyAndroidManager.earnedTapPointsEvent += TapPointsReceived;
		TapjoyAndroidManager.getSpendPointsResponseFailedEvent += SpendTapPointsFailed;
	}
	
	void OnDestroy()
	{
		TapjoyAndroidManager.earnedTapPointsEvent -= TapPointsReceived;
		TapjoyAndroidManager.getSpendPointsResponseFailedEvent -= SpendTapPointsFailed;
	}
	
	public void ShowOffers() 
	{ 
		TapjoyAndroid.showOffers();
	}
	
	///! Event receives the points from a single offer and sends the response to spend points.
	public void TapPointsReceived(string strPoints)
	{
		int points = int.Parse(strPoints);
		// Zero or negative amounts are ignored; int.Parse throws if the string is not a number.
		if( points <= 0 )
			return;
		
		System.Console.WriteLine("[Tapjoy] Received points:" + points);
		if(GameManager.Instance != null)
		{
			GameManager.Instance.PlayerProfile.AddHardCurrency(points);
			if (GameManager.Instance.SaveImmediately() == true)
			{
				TapjoyAndroid.spendTapPoints(points);

				Debug.Log("[TJ] Tapjoy Spend points:" + points);
				// A repeat of the same amount within half a second is subtracted again: for
				// example, 50 points at 10.0s and 50 more at 10.3s leave one grant of 50 and a
				// count of 1.
				if (points == _receivedPoints)
				{
					if ((Time.time - _lastTimeReceived) < 0.5f)
					{
						GameManager.Instance.PlayerProfile.AddHardCurrency(-points);
						GameManager.Instance.SaveImmediately();
						_numberOfTimesReceived++;
					}
					else
						_numberOfTimesReceived = 0;
				}
				else
					_numberOfTimesReceived = 0;

				_lastTimeReceived = Time.time;
				System.Console.WriteLine("[TJ] Multiple times received:" + _numberOfTimesReceived);

				_receivedPoints = points;

				// Refreshes the store's currency labels only if an object named StoreController
				// with that component is in the scene.
				GameObject storeController		=	GameObject.Find("StoreController");

				if(storeController != null && storeController.GetComponent<StoreController>())
				{
					storeController.GetComponent<StoreController>().PlayerStatsChanged();
				}
			}
		}
	}
	
	public void AwardPoints()
	{
		TapjoyAndroid.awardTapPoints(20);
	}
	
	public void SpendTapPointsFailed(string points)
	{
		_receivedPoints = int.Parse(points);

		Debug.Log("[TJ] Tapjoy Spend points failed:" + _receivedPoints);

		if (GameManager.Instance != null)
		{
			// A failed spend takes its points back while the count is at most 3, unless the
			// previous failure was under half a second ago, which resets the count instead.
			if ((_receivedPoints > 0) && (_numberOfTimesReceived <= 3))
			{
				if ((Time.time - _lastTimeSpendFailed) > 0.5f)
				{
					GameManager.Instance.PlayerProfile.AddHardCurrency(-_receivedPoints);
					GameManager.Instance.SaveImmediately();
					_numberOfTimesReceived++;
				}
				else
					_numberOfTimesReceived = 0;
			}
			else
			{
				if ((Time.time - _lastTimeSpendFailed) > 0.5f)
					_numberOfTimesReceived = 0;
			}
		}
		
		System.Console.WriteLine("[TP]SP:" + _receivedPoints + " NT: " + _numberOfTimesReceived + " DT: " + (Time.time - _lastTimeSpendFailed));
		_lastTimeSpendFailed = Time.time;
	}
}
