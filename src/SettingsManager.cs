/*
 * Keeps six on/off settings in PlayerPrefs as 1 or 0 under fixed keys. Each property reads through
 * Get and writes through Set, and the single instance is made on first use.
 */
using UnityEngine;

/// <summary>
/// The user's settings, kept in PlayerPrefs across starts. Each is on until switched off.
/// </summary>
public class SettingsManager
{
	/// <summary>
	/// These strings are the stored keys; renaming one orphans its saved value, which then reads as
	/// on.
	/// </summary>
	private const string PREF_BGM = "BGMEnabled";
	private const string PREF_CROWD = "CrowdFeedback";
	private const string PREF_SFX = "SFXEnabled";
	private const string PREF_BUYING_CONFIRMATION = "BuyingConfirmation";
	private const string PREF_PUSH_NOTIFICATIONS = "PushNotificationsEnabled";
	private const string PREF_VIOLENCE = "ViolenceEnabled";

	static private SettingsManager _instance;
	static public SettingsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SettingsManager();
			}
			return _instance;
		}
	}

	public bool BGMEnabled { get { return Get(PREF_BGM); } set { Set(PREF_BGM, value); } }
	public bool CrowdFeedback { get { return Get(PREF_CROWD); } set { Set(PREF_CROWD, value); } }
	public bool SFXEnabled { get { return Get(PREF_SFX); } set { Set(PREF_SFX, value); } }
	public bool BuyingConfirmation { get { return Get(PREF_BUYING_CONFIRMATION); } set { Set(PREF_BUYING_CONFIRMATION, value); } }
	public bool PushNotificationsEnabled { get { return Get(PREF_PUSH_NOTIFICATIONS); } set { Set(PREF_PUSH_NOTIFICATIONS, value); } }
	public bool ViolenceEnabled { get { return Get(PREF_VIOLENCE); } set { Set(PREF_VIOLENCE, value); } }

	private static bool Get(string key)
	{
		// A key that was never written returns the default 1, which reads as on; any nonzero int
		// reads as true.
		return PlayerPrefs.GetInt(key, 1) != 0;
	}

	private static void Set(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		// The value is saved at once rather than left for PlayerPrefs to save later.
		PlayerPrefs.Save();
	}
}
