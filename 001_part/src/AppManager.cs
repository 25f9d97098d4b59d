using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start-up content check: compares the app version with the content server's, downloads and
/// loads the content bundles, then starts the game. It pauses in RequestConfirmation until the
/// user answers through Confirm.
/// </summary>
public class AppManager : MonoBehaviour
{
	public enum UserConfirmation { Ok, Cancel }

	[Serializable]
	public class AppBuildInfo
	{
		public string _appVersion;
		public int _buildNumber;
		public string _buildTag;

		public string AppVersion { get { return _appVersion; } }
		public int BuildNumber { get { return _buildNumber; } }
		public string BuildTag { get { return _buildTag; } }
	}

	public AppBuildInfo _buildInfo;
	public bool _canCancelDownload;

	public Action CheckingVersion;
	public Action MissingFiles;
	public Action InternetOn3G;
	public Action NotEnoughSpace;
	public Action NoInternetConnection;
	public Action ServerConnectionError;
	public Action<string, bool> AppUpdate;
	public Action<string> DownloadingDatabase;
	public Action<AssetBundlesDatabase, List<AssetBundlesDatabase.BundleData>, int> DownloadStart;
	public Action<int, int> DownloadProgress;
	public Action<AssetBundlesDatabase> LoadStart;
	public Action<int> LoadProgress;
	public Action AppWillRestart;

	private bool _isWaitingUserConfirmation;
	private UserConfirmation _userConfirmation;
	private string _loadedAssetBundlesId = string.Empty;

	static private AppManager _instance;
	static public AppManager Instance
	{
		get
		{
			if ((_instance == null) || (!_instance))
			{
				_instance = FindObjectOfType(typeof(AppManager)) as AppManager;
			}
			return _instance;
		}
	}

	public AppBuildInfo BuildInfo
	{
		get { return _buildInfo; }
	}

	public string LoadedAssetBundlesId
	{
		get { return _loadedAssetBundlesId; }
	}

	public bool CanCancelDownload
	{
		get { return _canCancelDownload; }
	}

	public bool IsWaitingUserConfirmation
	{
		get { return _isWaitingUserConfirmation; }
	}

	private void Start()
	{
		// The version check, download and load flow (issue 6).
		throw new NotImplementedException();
	}

	public void RequestConfirmation()
	{
		_isWaitingUserConfirmation = true;
	}

	public void Confirm(UserConfirmation confirmation)
	{
		_userConfirmation = confirmation;
		_isWaitingUserConfirmation = false;
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void Restart()
	{
		throw new NotImplementedException();
	}

	public void RestartIfNeeded()
	{
		throw new NotImplementedException();
	}
}
