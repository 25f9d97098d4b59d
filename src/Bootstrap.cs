/*
 * Calls IABAndroid.init with the stored key, logs device name, model and OS, and keeps this object
 * across scene loads.
 */
using UnityEngine;

public class Bootstrap : MonoBehaviour
{
	private string _androidKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";


    private void Awake()
    {
        IABAndroid.init(_androidKey);	
        Debug.Log("system:" + SystemInfo.deviceName + "," + SystemInfo.deviceModel + "," + SystemInfo.operatingSystem);
        DontDestroyOnLoad(transform.gameObject);
    }
}
