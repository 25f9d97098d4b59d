/*
 * Sets the attached SpriteText text on Awake from a localized template. Slot 0 is the app version,
 * 1 the build number, 2 the loaded asset bundles id and 3 the build tag.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class AboutTextChanger : MonoBehaviour {
	
	[TextId]
	public string _aboutTextId;
	
	void Awake () {
		if (!string.IsNullOrEmpty(_aboutTextId) && AppManager.Instance != null) {
			var version = AppManager.Instance.BuildInfo.AppVersion;
			var build = AppManager.Instance.BuildInfo.BuildNumber;
			var tag = AppManager.Instance.BuildInfo.BuildTag;
			
			var bundle = AppManager.Instance.LoadedAssetBundlesId;

			// The APID goes on a new line after the tag, so it also fills slot 3.
			tag += "\nAPID: " + SparkCore.CPushNotification.GetAPID();

            GetComponent<SpriteText>().Text = string.Format(LocaleManager.GetString(_aboutTextId), version, build, bundle, tag);
		}
		else {
			// Without an app manager or text id, placeholder 1s fill slots 0 to 3.
			GetComponent<SpriteText>().Text = string.Format(LocaleManager.GetString(_aboutTextId), 1, 1, 1, 1);
		}
	}
	

}
