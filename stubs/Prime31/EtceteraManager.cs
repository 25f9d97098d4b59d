// Stands in for the Etcetera plugin's event manager (EtceteraManager): it shows nothing, and its event fires only when a test raises it.
using System;
using System.Collections;

public static class EtceteraManager
{
	public static event Action<Hashtable> remoteNotificationReceived;

	// Test hook: a remote push arrives with this payload.
	public static void RaiseRemoteNotificationReceived(Hashtable payload)
	{
		if (remoteNotificationReceived != null)
			remoteNotificationReceived(payload);
	}
}
