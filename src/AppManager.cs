/*
 * Runs the start-up content check as one coroutine. It reads the local content database, then
 * loops until it has a database to use. When offline, it uses the local database if all its files
 * are on disk. When online, it reads the server's version file, may offer or force an app update,
 * fetches the server database and downloads the bundles that are stale. It then loads every
 * bundle, loads the locale and opens the first scene. Each step raises one of the public Actions
 * and then waits in Paused while a listener holds RequestConfirmation; Restart tears everything
 * down and starts over from the boot scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Start-up content check: compares the app version with the content server's, downloads and
/// loads the content bundles, then starts the game. It pauses in RequestConfirmation until the
/// user answers through Confirm.
/// </summary>
public class AppManager : MonoBehaviour
{
	/// <summary>
	/// Confirm stores this answer, and only the optional app-update branch of Start reads it.
	/// </summary>
	public enum UserConfirmation { Ok, Cancel }

	/// <summary>
	/// AppVersion is compared with the server's versions through System.Version, so it must be a
	/// string that type can parse.
	/// </summary>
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
	public string _versionFile = "contentVersion.json";
	public string _firstScene = "mainScene";

	/// <summary>
	/// Each hook is raised only when it is set. A handler that wants the flow to wait must call
	/// RequestConfirmation before it returns; otherwise Paused ends at once and Start retries or
	/// goes on.
	/// </summary>
	public Action CheckingVersion;
	public Action MissingFiles;
	public Action InternetOn3G;
	public Action NotEnoughSpace;
	public Action NoInternetConnection;
	public Action ServerConnectionError;
	/// <summary>
	/// The arguments are the latest version and whether the update is required; a required update
	/// opens the update URL and quits whatever the answer.
	/// </summary>
	public Action<string, bool> AppUpdate;
	public Action<string> DownloadingDatabase;
	public Action<AssetBundlesDatabase, List<AssetBundlesDatabase.BundleData>, int> DownloadStart;
	/// <summary>
	/// The first argument is the index into the download list of the bundle being fetched; the
	/// second is the bytes received so far across all bundles.
	/// </summary>
	public Action<int, int> DownloadProgress;
	public Action<AssetBundlesDatabase> LoadStart;
	/// <summary>
	/// Counts bundles loaded so far, starting from 1.
	/// </summary>
	public Action<int> LoadProgress;
	public Action AppWillRestart;

	private const string LocalDatabaseFile = "database.json";

	private bool _isWaitingUserConfirmation;
	private UserConfirmation _userConfirmation;
	/// <summary>
	/// Stays empty until Load has finished.
	/// </summary>
	private string _loadedAssetBundlesId = string.Empty;
	/// <summary>
	/// Maps each asset id to the bundle that holds it; a later bundle listing the same id replaces
	/// the earlier one.
	/// </summary>
	private Dictionary<string, AssetBundle> _assets = new Dictionary<string, AssetBundle>();
	private List<AssetBundle> _bundles = new List<AssetBundle>();
	private string _contentFolder;
	/// <summary>
	/// Set by Download only after every file is written; Start reads it after the coroutine to tell
	/// a finished download from one abandoned on a missing file.
	/// </summary>
	private bool _downloaded;
	private bool _started;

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

	/// <summary>
	/// The app's folder for downloaded content.
	/// </summary>
	private string ContentFolder
	{
		get
		{
			if (_contentFolder == null)
			{
				// Android only, through JNI: getDir with mode 0 gives the app's private "content"
				// folder, and the path is cached after the first call.
				using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				using (AndroidJavaObject dir = activity.Call<AndroidJavaObject>("getDir", "content", 0))
				{
					_contentFolder = dir.Call<string>("getPath");
				}
			}
			return _contentFolder;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private IEnumerator Start()
	{
		// The download screen subscribes in its Start.
		yield return null;
		string localFile = Path.Combine(ContentFolder, LocalDatabaseFile);
		// Written only once the loop is done, so one read serves every retry.
		AssetBundlesDatabase local = File.Exists(localFile) ? AssetBundlesDatabase.FromJson(File.ReadAllText(localFile)) : null;
		AssetBundlesDatabase database = null;
		while (database == null)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// Comparing the local database with itself leaves only the check for files on
				// disk. For example, if one asset file is deleted, the bundle is stale and the
				// offline start is refused.
				if (local != null && Stale(local, local).Count == 0)
				{
					database = local;
					break;
				}
				yield return Ask(NoInternetConnection);
				continue;
			}

			Debug.Log("AppManager: checking version at " + ServerUrl(_versionFile));
			if (CheckingVersion != null)
				CheckingVersion();
			yield return Paused();
			WWW www = new WWW(ServerUrl(_versionFile));
			yield return www;
			// A request error and text that is not JSON both give null, which leads to
			// ServerConnectionError and a new pass from the version check.
			Hashtable version = (www.error == null) ? www.text.hashtableFromJson() : null;
			if (version == null)
			{
				Debug.LogWarning("AppManager: no version file at " + www.url);
				yield return Ask(ServerConnectionError);
				continue;
			}

			string latest = (string)version["appVersion"];
			// With app 1.2 and a required version of 1.3 the update is forced. With a required
			// version of 1.0 and a latest version of 1.4 it is only offered, and Cancel goes on to
			// the content check.
			bool required = Newer((string)version["requiredAppVersion"], _buildInfo.AppVersion);
			if (required || Newer(latest, _buildInfo.AppVersion))
			{
				if (AppUpdate != null)
					AppUpdate(latest, required);
				yield return Paused();
				if (required || _userConfirmation == UserConfirmation.Ok)
				{
					Application.OpenURL((string)version["updateUrl"]);
					Quit();
					yield break;
				}
			}

			string databaseId = (string)version["database"];
			if (DownloadingDatabase != null)
				DownloadingDatabase(databaseId);
			yield return Paused();
			www = new WWW(ServerUrl(databaseId + ".json"));
			yield return www;
			AssetBundlesDatabase server = (www.error == null) ? AssetBundlesDatabase.FromJson(www.text) : null;
			if (server == null)
			{
				Debug.LogWarning("AppManager: no content database at " + www.url);
				yield return Ask(ServerConnectionError);
				continue;
			}

			List<AssetBundlesDatabase.BundleData> download = Stale(server, local);
			if (download.Count > 0)
			{
				_downloaded = false;
				yield return Download(server, download);
				// A download that was not finished retries the whole pass, starting again from the
				// version check.
				if (!_downloaded)
					continue;
				// The server database is saved only after all its files are on disk. After a
				// failed pass the old file stays, so the same bundles count as stale again.
				File.WriteAllText(localFile, www.text);
			}
			database = server;
		}

		yield return Load(database);
		LocaleManager.LoadDatabase(LocaleManager.CurrentLang);
		_started = true;
		Debug.Log("AppManager: starting " + _firstScene);
		Application.LoadLevel(_firstScene);
	}

	private IEnumerator Download(AssetBundlesDatabase database, List<AssetBundlesDatabase.BundleData> bundles)
	{
		// Total comes from the sizes the database declares; bytes in the loop counts what was
		// actually received.
		int total = 0;
		foreach (AssetBundlesDatabase.BundleData bundle in bundles)
			total += bundle.Size;
		if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			yield return Ask(InternetOn3G);
		// The free space is checked again after each answer, so the loop goes on until enough
		// space has been freed.
		while (FreeSpace() < total)
			yield return Ask(NotEnoughSpace);

		if (DownloadStart != null)
			DownloadStart(database, bundles, total);
		int bytes = 0;
		for (int i = 0; i < bundles.Count; i++)
		{
			// Files go to ContentFolder/bundleId/assetId.json, the same path that Stale checks.
			string folder = Path.Combine(ContentFolder, bundles[i].Id);
			Directory.CreateDirectory(folder);
			foreach (string assetId in bundles[i].AssetIds)
			{
				yield return Paused();
				WWW www = new WWW(ServerUrl(bundles[i].Id + "/" + assetId + ".json"));
				yield return www;
				if (www.error != null)
				{
					Debug.LogWarning("AppManager: " + www.error);
					yield return Ask(MissingFiles);
					yield break;
				}
				File.WriteAllBytes(Path.Combine(folder, assetId + ".json"), www.bytes);
				bytes += www.bytes.Length;
				Debug.Log("AppManager: downloaded " + bytes + " of " + total + " bytes");
				if (DownloadProgress != null)
					DownloadProgress(i, bytes);
			}
		}
		_downloaded = true;
	}

	private IEnumerator Load(AssetBundlesDatabase database)
	{
		if (LoadStart != null)
			LoadStart(database);
		for (int i = 0; i < database.Bundles.Count; i++)
		{
			// One bundle is loaded per frame, so LoadProgress listeners can redraw between
			// bundles.
			yield return null;
			AssetBundle bundle = AssetBundle.CreateFromFile(Path.Combine(ContentFolder, database.Bundles[i].Id));
			_bundles.Add(bundle);
			foreach (string assetId in database.Bundles[i].AssetIds)
				_assets[assetId] = bundle;
			Debug.Log("AppManager: loaded " + (i + 1) + " of " + database.Bundles.Count + " bundles");
			if (LoadProgress != null)
				LoadProgress(i + 1);
		}
		_loadedAssetBundlesId = database.Id;
	}

	/// <summary>
	/// The bundles of the server's database that the local one lacks, has in an older version, or
	/// whose files are missing from the content folder.
	/// </summary>
	private List<AssetBundlesDatabase.BundleData> Stale(AssetBundlesDatabase server, AssetBundlesDatabase local)
	{
		List<AssetBundlesDatabase.BundleData> stale = new List<AssetBundlesDatabase.BundleData>();
		foreach (AssetBundlesDatabase.BundleData bundle in server.Bundles)
		{
			AssetBundlesDatabase.BundleData have = (local != null) ? local.Find(bundle.Id) : null;
			bool missing = (have == null) || (have.Version < bundle.Version);
			foreach (string assetId in bundle.AssetIds)
				missing = missing || !File.Exists(Path.Combine(Path.Combine(ContentFolder, bundle.Id), assetId + ".json"));
			if (missing)
				stale.Add(bundle);
		}
		return stale;
	}

	private long FreeSpace()
	{
		using (AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", ContentFolder))
		{
			// The first factor is cast to long before multiplying, so a large product such as
			// 2,000,000 blocks of 4096 bytes does not overflow int.
			return (long)stat.Call<int>("getAvailableBlocks") * stat.Call<int>("getBlockSize");
		}
	}

	private string ServerUrl(string file)
	{
		// Trims trailing slashes, so a server address ending in '/' still gives a single slash
		// before the file.
		return EngineSettings.ContentServer.TrimEnd('/') + "/" + file;
	}

	private static bool Newer(string version, string than)
	{
		// Compares versions field by field, so "1.10" is newer than "1.9". A null or empty server
		// value never counts as newer.
		return !string.IsNullOrEmpty(version) && new Version(version) > new Version(than);
	}

	/// <summary>
	/// Raises a warning and waits for the user's answer, if the warning asked for one.
	/// </summary>
	private IEnumerator Ask(Action warning)
	{
		if (warning != null)
			warning();
		yield return Paused();
	}

	private IEnumerator Paused()
	{
		// Polls once a frame until Confirm clears the flag.
		while (_isWaitingUserConfirmation)
			yield return null;
	}

	/// <summary>
	/// The asset with that id from the loaded content, or null when no loaded bundle holds it.
	/// </summary>
	public UnityEngine.Object LoadAsset(string id, Type type)
	{
		AssetBundle bundle;
		return _assets.TryGetValue(id, out bundle) ? bundle.Load(id, type) : null;
	}

	public void RequestConfirmation()
	{
		_isWaitingUserConfirmation = true;
	}

	public void Confirm(UserConfirmation confirmation)
	{
		// The answer is stored before the flag is cleared, so Start reads the new answer as soon
		// as Paused ends.
		_userConfirmation = confirmation;
		_isWaitingUserConfirmation = false;
	}

	public void Quit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Unloads the content, destroys every object and runs the start-up again from the boot scene.
	/// </summary>
	public void Restart()
	{
		Debug.Log("AppManager: restart");
		// Cleared first, so RestartIfNeeded does nothing until the next start-up has finished.
		_started = false;
		if (AppWillRestart != null)
			AppWillRestart();
		// Stops a running Start or Download before its bundles are unloaded.
		StopAllCoroutines();
		foreach (AssetBundle bundle in _bundles)
			bundle.Unload(false);
		// As on an app restart nothing survives, the objects kept across scene loads included.
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
			Destroy(go);
		// This object is destroyed along with the rest, so the boot scene's fresh AppManager runs
		// Start again.
		Application.LoadLevel(0);
	}

	/// <summary>
	/// Restarts once the start-up has finished; during the start-up there is nothing to restart.
	/// </summary>
	public void RestartIfNeeded()
	{
		if (_started)
			Restart();
	}
}
