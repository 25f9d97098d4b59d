using SparkCore;

/// <summary>
/// Switches the device's push notifications on and off through the push plugin.
/// </summary>
public class PushNotificationManager
{
	static private PushNotificationManager _instance;
	static public PushNotificationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PushNotificationManager();
			}
			return _instance;
		}
	}

	public void RegisterForPushNotification()
	{
		CPushNotification.Init();
		CPushNotification.ToggleEnable(true);
	}

	public void UnRegisterForPushNotification()
	{
		CPushNotification.ToggleEnable(false);
	}
}
