using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stack of modal windows, popups included.
/// </summary>
public class WindowManager : MonoBehaviour
{
	private List<GameObject> _windows = new List<GameObject>();

	static private WindowManager _instance;
	static public WindowManager Instance
	{
		get
		{
			if ((_instance == null) || (!_instance))
			{
				_instance = FindObjectOfType(typeof(WindowManager)) as WindowManager;
			}
			return _instance;
		}
	}

	public GameObject CreateWindow(GameObject prefab)
	{
		GameObject window = Instantiate(prefab) as GameObject;
		_windows.Add(window);
		return window;
	}

	/// <summary>
	/// Closes the top window. Windows already gone with their scene are skipped.
	/// </summary>
	public void CloseWindow()
	{
		_windows.RemoveAll(w => w == null);
		if (_windows.Count > 0)
		{
			CloseWindow(_windows[_windows.Count - 1]);
		}
	}

	public void CloseWindow(GameObject window)
	{
		_windows.Remove(window);
		if (window != null)
		{
			Destroy(window);
		}
	}

	public void CloseAllWindows()
	{
		foreach (GameObject window in _windows)
		{
			if (window != null)
			{
				Destroy(window);
			}
		}
		_windows.Clear();
	}
}
