using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a screen's scene and then its extra scenes additively, one after the other, behind a
/// quick or a full loading indication.
/// </summary>
public class SceneManager : MonoBehaviour
{
	public enum LoadingIndication
	{
		QUICK_LOAD,
		FULL_LOAD,
	}

	public enum LoadingMode
	{
		UNLOAD_CURRENT,
		DONT_UNLOAD_CURRENT,
	}

	[SerializeField] private GameObject _quickLoading;
	[SerializeField] private GameObject _fullLoading;

	/// <summary>
	/// Raised with the loading indication before anything is loaded.
	/// </summary>
	public Action<GameObject> EventPrepareLoading;

	private bool _loading;
	private int _scenesToRequest;
	private GameObject _loadingIndication;
	private string[] _additionalScenes;

	// The main scene's managers, loading indications included, live as long as the game.
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// True until the last scene of the chain has loaded, so that OnLevelWasLoaded of an earlier
	/// scene of the chain can be told apart.
	/// </summary>
	public bool IsLoadingScene()
	{
		return _scenesToRequest > 0 || Application.isLoadingLevel;
	}

	public bool ReadyToLoadScene()
	{
		return !_loading;
	}

	public void GotoScene(LoadingIndication indication, LoadingMode mode, string scene, string[] additionalScenes)
	{
		_loading = true;
		_scenesToRequest = 1 + additionalScenes.Length;
		_additionalScenes = additionalScenes;
		_loadingIndication = indication == LoadingIndication.FULL_LOAD ? _fullLoading : _quickLoading;
		_loadingIndication.SetActiveRecursively(true);
		if (EventPrepareLoading != null)
		{
			EventPrepareLoading(_loadingIndication);
		}
		StartCoroutine(LoadScene(scene));
	}

	private IEnumerator LoadScene(string scene)
	{
		// One frame for the indication to show
		yield return null;
		_scenesToRequest--;
		// Either mode replaces the screen before; the managers that must stay are kept by DontDestroyOnLoad.
		Application.LoadLevel(scene);
	}

	// Each extra scene is requested as the one before it arrives, so all of them are in before any
	// of their objects starts.
	private void OnLevelWasLoaded(int level)
	{
		if (!_loading || _scenesToRequest == 1 + _additionalScenes.Length)
		{
			return;
		}
		if (_scenesToRequest > 0)
		{
			Application.LoadLevelAdditive(_additionalScenes[_additionalScenes.Length - _scenesToRequest--]);
		}
		else
		{
			_loadingIndication.SetActiveRecursively(false);
			_loading = false;
		}
	}
}
