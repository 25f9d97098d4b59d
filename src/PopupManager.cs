/*
 * Every public Show method goes through Show, which closes any open popup, localizes the texts,
 * packs them into a PopupInfo and hands it to the PopupControl of a window made by WindowManager.
 * Buttons are wired by method name, and the names ClosePopup, OnConfirmed and OnNotConfirmed point
 * back at this manager. _popup, _popupType and _confirmation describe the one open popup and are
 * shared by every method here. A confirmation sets its flag after Show, because Show clears it.
 */
using System;
using UnityEngine;

/// <summary>
/// Shows one popup at a time, as a window. Titles, texts and labels are text ids or plain text. A
/// button either answers a confirmation, closes the popup, or calls a method by name on its
/// target, which then closes the popup itself.
/// </summary>
public class PopupManager : MonoBehaviour
{
	public enum PopupType
	{
		Small,
		Big,
		BigIcon,
		Info,
	}

	public enum WindowIconType
	{
		StatsReset,
	}

	[SerializeField] private GameObject _smallPopupPrefab;
	[SerializeField] private GameObject _bigPopupPrefab;
	[SerializeField] private GameObject _bigIconPopupPrefab;
	[SerializeField] private GameObject _infoPopupPrefab;
	[SerializeField] private GameObject _loadingPopupPrefab;
	[TextId] [SerializeField] private string _okTextId = "OK";
	[TextId] [SerializeField] private string _loadingTitleTextId;
	[TextId] [SerializeField] private string _loadingTextId;
	[SerializeField] private float _topDepth = 1f;

	public Action EventPopupConfirmed;
	public Action EventPopupNotConfirmed;
	public Action<PopupType> EventPopupClosed;

	private GameObject _popup;
	private PopupType _popupType;
	private bool _confirmation;

	static private PopupManager _instance;
	static public PopupManager Instance
	{
		get
		{
			// The second test uses Unity's overloaded bool, which also catches a destroyed
			// instance, so the manager is looked up again in the scene.
			if ((_instance == null) || (!_instance))
			{
				_instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
			}
			return _instance;
		}
	}

	public void ShowSimplePopup(string title, string text, PopupType type)
	{
		// Only button one is set; button two has no action, so PopupControl hides it.
		Show(PrefabFor(type), type, title, text, _okTextId, "ClosePopup", this, null, null, null);
	}

	public void ShowSingleButtonPopup(string title, string text, PopupType type, string buttonLabel, string buttonMethod, MonoBehaviour buttonTarget)
	{
		Show(PrefabFor(type), type, title, text, buttonLabel, buttonMethod, buttonTarget, null, null, null);
	}

	public void ShowTwoButtonPopup(string title, string text, PopupType type, string buttonOneLabel, string buttonOneMethod, MonoBehaviour buttonOneTarget, string buttonTwoLabel)
	{
		// The second button always just closes the popup, so only the first one can run caller
		// code.
		Show(PrefabFor(type), type, title, text, buttonOneLabel, buttonOneMethod, buttonOneTarget, buttonTwoLabel, "ClosePopup", this);
	}

	public void ShowTwoButtonIconPopup(string title, string text, PopupType type, string buttonOneLabel, string buttonOneMethod, MonoBehaviour buttonOneTarget,
		string buttonTwoLabel, string buttonTwoMethod, MonoBehaviour buttonTwoTarget, WindowIconType icon)
	{
		Show(PrefabFor(type), type, title, text, buttonOneLabel, buttonOneMethod, buttonOneTarget, buttonTwoLabel, buttonTwoMethod, buttonTwoTarget);
		// Must follow Show, which sets _popup; the animation played is the one named after the
		// enum value, for example "StatsReset".
		_popup.GetComponentInChildren<PackedSprite>().PlayAnim(icon.ToString());
	}

	/// <summary>
	/// The answer comes through EventPopupConfirmed or EventPopupNotConfirmed.
	/// </summary>
	public void ShowConfirmationPopup(string title, string text, PopupType type, string yesLabel, string noLabel)
	{
		Show(PrefabFor(type), type, title, text, yesLabel, "OnConfirmed", this, noLabel, "OnNotConfirmed", this);
		// Set after Show because Show resets _confirmation to false.
		_confirmation = true;
	}

	public void ShowLoadingPopup()
	{
		// With no button actions both buttons are hidden, so only ClosePopup or TryCloseCurrent
		// can remove this popup.
		Show(_loadingPopupPrefab, PopupType.Small, _loadingTitleTextId, _loadingTextId, null, null, null, null, null, null);
	}

	public void ClosePopup()
	{
		if (_popup != null)
		{
			WindowManager.Instance.CloseWindow(_popup);
			// Cleared before the event, so a handler that opens a new popup is not closed along
			// with the old one.
			_popup = null;
			if (EventPopupClosed != null)
			{
				// _popupType still holds the closed popup's type here, because Show overwrites it
				// only after calling this method.
				EventPopupClosed(_popupType);
			}
		}
	}

	/// <summary>
	/// For the back key: closes the open popup, a confirmation as its "no", and tells whether there
	/// was one.
	/// </summary>
	public bool TryCloseCurrent()
	{
		if (_popup == null)
		{
			return false;
		}
		if (_confirmation)
		{
			// A confirmation closed with the back key counts as "no" and raises
			// EventPopupNotConfirmed.
			OnNotConfirmed();
		}
		else
		{
			ClosePopup();
		}
		return true;
	}

	public void BringToTop()
	{
		if (_popup != null)
		{
			Vector3 position = _popup.transform.position;
			// Only depth changes; x and y keep the window's position.
			position.z = _topDepth;
			_popup.transform.position = position;
		}
	}

	private void OnConfirmed()
	{
		// Closing first lets a listener open the next popup without it being closed right away.
		ClosePopup();
		if (EventPopupConfirmed != null)
		{
			EventPopupConfirmed();
		}
	}

	private void OnNotConfirmed()
	{
		ClosePopup();
		if (EventPopupNotConfirmed != null)
		{
			EventPopupNotConfirmed();
		}
	}

	private GameObject PrefabFor(PopupType type)
	{
		switch (type)
		{
			case PopupType.Big:
				return _bigPopupPrefab;
			case PopupType.BigIcon:
				return _bigIconPopupPrefab;
			case PopupType.Info:
				return _infoPopupPrefab;
			default:
				// Small and any unlisted value both use the small prefab.
				return _smallPopupPrefab;
		}
	}

	private void Show(GameObject prefab, PopupType type, string title, string text, string buttonOneLabel, string buttonOneMethod, MonoBehaviour buttonOneTarget,
		string buttonTwoLabel, string buttonTwoMethod, MonoBehaviour buttonTwoTarget)
	{
		// Any previous popup is closed first, which raises EventPopupClosed with its type.
		ClosePopup();
		PopupInfo info = new PopupInfo();
		info.SetTexts(Localize(title), Localize(text));
		info.SetButtonOne(Localize(buttonOneLabel), buttonOneMethod, buttonOneTarget);
		info.SetButtonTwo(Localize(buttonTwoLabel), buttonTwoMethod, buttonTwoTarget);
		_popup = WindowManager.Instance.CreateWindow(prefab);
		_popup.GetComponent<PopupControl>().SetInfo(info);
		_popupType = type;
		_confirmation = false;
	}

	private static string Localize(string textOrId)
	{
		// When LocaleManager has no string for the argument, the argument itself is shown, so
		// plain text passes through unchanged.
		return LocaleManager.GetString(textOrId) ?? textOrId;
	}
}
