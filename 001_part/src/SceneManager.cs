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
		StartCoroutine(LoadScenes(indication == LoadingIndication.FULL_LOAD ? _fullLoading : _quickLoading, mode, scene, additionalScenes));
	}

	private IEnumerator LoadScenes(GameObject loading, LoadingMode mode, string scene, string[] additionalScenes)
	{
		loading.SetActiveRecursively(true);
		if (EventPrepareLoading != null)
		{
			EventPrepareLoading(loading);
		}
		// One frame for the indication to show
		yield return null;

		_scenesToRequest--;
		if (mode == LoadingMode.UNLOAD_CURRENT)
		{
			Application.LoadLevel(scene);
		}
		else
		{
			Application.LoadLevelAdditive(scene);
		}

		foreach (string additional in additionalScenes)
		{
			do
			{
				yield return null;
			}
			while (Application.isLoadingLevel);
			_scenesToRequest--;
			Application.LoadLevelAdditive(additional);
		}

		do
		{
			yield return null;
		}
		while (Application.isLoadingLevel);
		loading.SetActiveRecursively(false);
		_loading = false;
	}
}
