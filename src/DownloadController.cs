/*
 * Shows the startup screen for the version check, download and load steps. It subscribes to
 * AppManager events in Start and unsubscribes in OnDestroy. Each blocking event calls
 * RequestConfirmation and then opens a popup whose buttons name methods on this component as
 * strings. OnOK, OnCancel and OnDownloadCancelReject close the popup and answer Confirm only while
 * the manager is still waiting. OnCancelAndQuit and OnDownloadCancelConfirm quit the application.
 * The progress bar follows downloaded bytes during the download and loaded bundles during the
 * load.
 */
using System.Collections.Generic;
using UnityEngine;
using SparkCore;

public class DownloadController : MonoBehaviour {
	public UIProgressBar _progress;

	public SpriteText _text;
	public SpriteText _title;
	
	public UIButton _cancelButton;

	public PopupControl _popupPrefab;
	/// <summary>
	/// Holds at most one popup, because ShowPopup destroys the old one before it creates another.
	/// </summary>
	private PopupControl _popup;
	
	/// <summary>
	/// Set by DownloadStart. While it is zero, DownloadProgress leaves the bar unchanged.
	/// </summary>
	private int _totalDownloadSize;
	/// <summary>
	/// Set by LoadStart. While it is zero, LoadProgress leaves the bar unchanged.
	/// </summary>
	private int _totalBundlesToLoad;

	public void Awake() {
		
		// A mask of 0 makes the UI camera render nothing until Start restores its own layer.
		UIManager.mainCamera.cullingMask = 0;
		
		_cancelButton.Hide(true);
		_cancelButton.scriptWithMethodToInvoke = this;
		// The cancel button calls this method by its name string, so renaming OnDownloadCancel
		// would disconnect the button.
		_cancelButton.methodToInvoke = "OnDownloadCancel";
		
		// Without a loaded database, the GetString calls in the handlers would have no strings to
		// look up.
		if (!LocaleManager.Initialized) {
			//Hack for debug
			LocaleManager.LoadDatabase("EN");
		}
	}

	public void Start() {
		AppManager.Instance.CheckingVersion += CheckingVersion;
		AppManager.Instance.MissingFiles += MissingFiles;
		AppManager.Instance.InternetOn3G += InternetOn3G;
		AppManager.Instance.NotEnoughSpace += NotEnoughSpace;
		AppManager.Instance.NoInternetConnection += NoInternetConnection;
		AppManager.Instance.ServerConnectionError += ServerConnectionError;
		AppManager.Instance.AppUpdate += AppUpdate;
		AppManager.Instance.DownloadingDatabase += DownloadingDatabase;
		AppManager.Instance.DownloadStart += DownloadStart;
		AppManager.Instance.DownloadProgress += DownloadProgress;
		AppManager.Instance.LoadStart += LoadStart;
		AppManager.Instance.LoadProgress += LoadProgress;

		// The mask contains only the camera's own layer bit. For example, layer 5 gives 1 << 5 =
		// 32.
		UIManager.mainCamera.cullingMask = 1 << UIManager.mainCamera.gameObject.layer;
	}

	public void OnDestroy() {
		// Skips the unsubscribe when there is no AppManager instance.
		if (AppManager.Instance != null) {
			AppManager.Instance.CheckingVersion -= CheckingVersion;
			AppManager.Instance.MissingFiles -= MissingFiles;
			AppManager.Instance.InternetOn3G -= InternetOn3G;
			AppManager.Instance.NotEnoughSpace -= NotEnoughSpace;
			AppManager.Instance.NoInternetConnection -= NoInternetConnection;
			AppManager.Instance.ServerConnectionError -= ServerConnectionError;
			AppManager.Instance.AppUpdate -= AppUpdate;
			AppManager.Instance.DownloadingDatabase -= DownloadingDatabase;
			AppManager.Instance.DownloadStart -= DownloadStart;
			AppManager.Instance.DownloadProgress -= DownloadProgress;
			AppManager.Instance.LoadStart -= LoadStart;
			AppManager.Instance.LoadProgress -= LoadProgress;
		}
	}

	/// <summary>
	/// The button actions are method names on this component, passed with this as the target.
	/// NotEnoughSpace and the other single-button popups pass null for the second label and action.
	/// </summary>
	private void ShowPopup(string title, string message, string buttonOneLabel, string buttonOneAction, string buttonTwoLabel, string buttonTwoAction) {
		
		var info = new PopupInfo();

		info.SetTexts(title, message);
		info.SetButtonOne(buttonOneLabel, buttonOneAction, this);
		info.SetButtonTwo(buttonTwoLabel, buttonTwoAction, this);

		// Closing first keeps _popup pointing at the only live popup.
		ClosePopup();
		_popup = Instantiate(_popupPrefab) as PopupControl;
		_popup.gameObject.transform.position = new Vector3(0, 0, 5);
		_popup.SetInfo(info);
	}

	private void ClosePopup() {
		if (_popup != null) {
			Destroy(_popup.gameObject);
			_popup = null;
		}
	}
	
	private void OnCancelAndQuit() {
		Application.Quit();
	}

	private void OnOK() {
		
		ClosePopup();

		// Confirm is sent only while the manager is waiting, so a click on a popup with no pending
		// request closes it and sends nothing.
		if (AppManager.Instance.IsWaitingUserConfirmation) {
			AppManager.Instance.Confirm(AppManager.UserConfirmation.Ok);
		}
	}

	private void OnCancel () {
		
		ClosePopup();

		if (AppManager.Instance.IsWaitingUserConfirmation) {
			AppManager.Instance.Confirm(AppManager.UserConfirmation.Cancel);
		}
	}
	
	private void OnDownloadCancelConfirm() {
		Application.Quit();
	}
	
	/// <summary>
	/// Turning down the cancel resumes the flow with Ok, the same answer OnOK gives.
	/// </summary>
	private void OnDownloadCancelReject() {
		
		ClosePopup();

		if (AppManager.Instance.IsWaitingUserConfirmation) {
			AppManager.Instance.Confirm(AppManager.UserConfirmation.Ok);
		}
	}
	
	public bool popupShowing
	{
		get { return (_popup != null);}
	}
	
    /// <summary>
    /// Puts the manager into waiting first. Confirming quits, and rejecting sends Ok through
    /// OnDownloadCancelReject.
    /// </summary>
    private void OnDownloadCancel() {
        AppManager.Instance.RequestConfirmation();

		ShowPopup(LocaleManager.GetString(popupDownloadCancelConfirmTitle), LocaleManager.GetString(popupDownloadCancelConfirmText),
			LocaleManager.GetString(popupDownloadCancelConfirmButtonOne), "OnDownloadCancelConfirm",
			LocaleManager.GetString(popupDownloadCancelConfirmButtonTwo), "OnDownloadCancelReject");
	}

	[TextId]
	public string popupDownloadCancelConfirmTitle;
	[TextId]
	public string popupDownloadCancelConfirmText;
	[TextId]
	public string popupDownloadCancelConfirmButtonOne;
	[TextId]
	public string popupDownloadCancelConfirmButtonTwo;
	
	[TextId]
	public string checkingVersionText;

	private void CheckingVersion() {
		_title.Text = LocaleManager.GetString(checkingVersionText);
		_text.Text = string.Empty;
		
		// The cancel button appears only when the manager allows cancelling, and LoadStart hides
		// it again.
		if (AppManager.Instance.CanCancelDownload) {
			_cancelButton.Hide(false);
		}
	}

	[TextId]
	public string popupMissingFilesTitle;
	[TextId]
	public string popupMissingFilesText;
	[TextId]
	public string popupMissingFilesButtonOne;

	private void MissingFiles() {
		AppManager.Instance.RequestConfirmation();
		// The second button's label is the literal "Exit", not a localized text id.
		ShowPopup(LocaleManager.GetString(popupMissingFilesTitle), LocaleManager.GetString(popupMissingFilesText), LocaleManager.GetString(popupMissingFilesButtonOne), "OnOK", "Exit", "OnCancelAndQuit");
	}

	[TextId]
	public string popupNotEnoughTitle;
	[TextId]
	public string popupNotEnoughText;
	[TextId]
	public string popupNotEnoughButtonOne;

	private void NotEnoughSpace() {	
		AppManager.Instance.RequestConfirmation();
		ShowPopup(LocaleManager.GetString(popupNotEnoughTitle), LocaleManager.GetString(popupNotEnoughText), LocaleManager.GetString(popupNotEnoughButtonOne), "OnOK", null, null);
	}

	[TextId]
	public string popupOn3GTitle;
	[TextId]
	public string popupOn3GText;
	[TextId]
	public string popupOn3GButtonOne;

	private void InternetOn3G() {
		AppManager.Instance.RequestConfirmation();
		ShowPopup(LocaleManager.GetString(popupOn3GTitle), LocaleManager.GetString(popupOn3GText), LocaleManager.GetString(popupOn3GButtonOne), "OnOK", null, null);
	}

	[TextId]
	public string popupNoInternetConnectionTitle;
	[TextId]
	public string popupNoInternetConnectionText;
	[TextId]
	public string popupNoInternetConnectionButtonOne;

	private void NoInternetConnection() {
		AppManager.Instance.RequestConfirmation();
		ShowPopup(LocaleManager.GetString(popupNoInternetConnectionTitle), LocaleManager.GetString(popupNoInternetConnectionText), LocaleManager.GetString(popupNoInternetConnectionButtonOne), "OnOK", "Exit", "OnCancelAndQuit");
	}

	[TextId]
	public string popupServerConnectionErrorTitle; 
	[TextId]
	public string popupServerConnectionErrorText;
	[TextId]
	public string popupServerConnectionButtonOne;

	private void ServerConnectionError() {	
		AppManager.Instance.RequestConfirmation();
		ShowPopup(LocaleManager.GetString(popupServerConnectionErrorTitle), LocaleManager.GetString(popupServerConnectionErrorText), LocaleManager.GetString(popupServerConnectionButtonOne), "OnOK", "Exit", "OnCancelAndQuit");
	}

	[TextId]
	public string popupAppUpdateRequiredTitle;
	[TextId]
	public string popupAppUpdateRequiredText;
	[TextId]
	public string popupAppUpdateRequiredButtonOne;

	[TextId]
	public string popupAppUpdateAvailableTitle;
	[TextId]
	public string popupAppUpdateAvailableText;
	[TextId]
	public string popupAppUpdateAvailableButtonOne;
	[TextId]
	public string popupAppUpdateAvailableButtonTwo;

	/// <summary>
	/// Both branches request confirmation. Only the optional update has a second button, and it
	/// maps to OnCancel, which answers Cancel.
	/// </summary>
	private void AppUpdate(string newVersion, bool required) {	
		if (required) {
			AppManager.Instance.RequestConfirmation();
			ShowPopup(LocaleManager.GetString(popupAppUpdateRequiredTitle), LocaleManager.GetString(popupAppUpdateRequiredText), LocaleManager.GetString(popupAppUpdateRequiredButtonOne), "OnOK", null, null);
		}
		else {
			AppManager.Instance.RequestConfirmation();
			ShowPopup(LocaleManager.GetString(popupAppUpdateAvailableTitle), LocaleManager.GetString(popupAppUpdateAvailableText),
				LocaleManager.GetString(popupAppUpdateAvailableButtonOne), "OnOK",
				LocaleManager.GetString(popupAppUpdateAvailableButtonTwo), "OnCancel");
		}
	}

	[TextId]
	public string downloadingText;

	private void DownloadingDatabase(string databaseId) {
		_title.Text = LocaleManager.GetString(downloadingText);

		if (AppManager.Instance.CanCancelDownload) {
			_cancelButton.Hide(false);
		}
	}
	
	private void DownloadStart(AssetBundlesDatabase database, List<AssetBundlesDatabase.BundleData> bundlesToDownload, int totalDownloadSize) {
		// For example, 3,000,000 bytes are shown as "2.9 MB".
		_text.Text = FormatBytes(totalDownloadSize);
		_totalDownloadSize = totalDownloadSize;
	}

	private void DownloadProgress(int bundleCounter, int totalDownloadedBytes) {

		if (_totalDownloadSize > 0) {
			// Example: 1,500,000 of 3,000,000 bytes sets the bar to 0.5.
			_progress.Value = (float)totalDownloadedBytes / (float)_totalDownloadSize;
		}
	}

	[TextId]
	public string loadingText;

	private void LoadStart(AssetBundlesDatabase database) {
		_title.Text = LocaleManager.GetString(loadingText);
		_text.Text = string.Empty;
		// From here on, progress counts bundles, so the value reaches 1 when bundleCounter equals
		// this count.
		_totalBundlesToLoad = database.Bundles.Count;

		// Loading cannot be cancelled, so the button is hidden for the rest of the flow.
		_cancelButton.Hide(true);
	}

	private void LoadProgress(int bundleCounter) {

		if (_totalBundlesToLoad > 0) {
			_progress.Value = (float)bundleCounter / (float)_totalBundlesToLoad;
		}
	}

	/// <summary>
	/// Negative sizes give an empty string. Each unit switches to the next at 512 of itself: bytes
	/// below 512, then KB below 512 KB (1 &lt;&lt; 19 = 524288). Above that, 10 bits are shifted
	/// off and the same limit is tested for MB, then for GB.
	/// </summary>
	private string FormatBytes(int b) {
		if (b < 0)
			return string.Empty;

		if (b < (1 << 9))	// b < 512
			return string.Format("{0} B", b);

		if (b < (1 << 19)) {
			// Example: 600 bytes gives 600 / 1024 = 0.586, shown as "0.6 KB".
			return string.Format("{0:0.0} KB", b / 1024.0);
		}

		// The shift drops the bytes left under a whole KB. Example: 3,000,000 >> 10 = 2929, and
		// 2929 / 1024 = 2.86, shown as "2.9 MB".
		b >>= 10;
		
		if (b < (1 << 19)) {
			return string.Format("{0:0.0} MB", b / 1024.0);
		}

		b >>= 10;

		// After the second shift b is in MB. An int can hold at most about 2 GB, so this shows
		// values up to about 2.00 GB.
		return string.Format("{0:0.00} GB", b / 1024.0);
	}
}
