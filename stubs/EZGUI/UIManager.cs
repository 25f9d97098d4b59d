// Stands in for EZGUI's UIManager (the game's copy): the UI camera and the phone-controller (gamepad) cursor.
using UnityEngine;

public static class UIManager
{
	public static bool phoneControllerEnabled;

	static Camera _mainCamera;
	static GameObject _cursor;

	// The camera of the object tagged "UICamera".
	public static Camera mainCamera
	{
		get
		{
			if (_mainCamera == null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("UICamera");
				_mainCamera = go != null ? go.GetComponent<Camera>() : null;
			}
			return _mainCamera;
		}
	}

	public static void UpdateXPeriaButtonCursor(GameObject cursor)
	{
		_cursor = phoneControllerEnabled ? cursor : null;
	}

	public static void ResetCursor()
	{
		_cursor = null;
	}
}
