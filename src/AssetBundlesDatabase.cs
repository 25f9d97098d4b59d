using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The content server's list of bundles: each bundle's id, version, size in bytes and the ids of
/// the assets it holds.
/// </summary>
public class AssetBundlesDatabase : ScriptableObject
{
	[Serializable]
	public class BundleData
	{
		public string _id;
		public int _version;
		public int _size;
		public string[] _assetIds;

		public string Id { get { return _id; } }
		public int Version { get { return _version; } }
		public int Size { get { return _size; } }
		public string[] AssetIds { get { return _assetIds; } }
	}

	public string _id;
	public List<BundleData> _bundles;

	public string Id
	{
		get { return _id; }
	}

	public List<BundleData> Bundles
	{
		get { return _bundles; }
	}

	public BundleData Find(string bundleId)
	{
		return _bundles.Find(b => b.Id == bundleId);
	}

	/// <summary>
	/// The database from its JSON text, or null when the text is not a database.
	/// </summary>
	public static AssetBundlesDatabase FromJson(string json)
	{
		Hashtable root = json.hashtableFromJson();
		if (root == null || !(root["_bundles"] is ArrayList))
			return null;
		AssetBundlesDatabase database = new AssetBundlesDatabase();
		database._id = Convert.ToString(root["_id"]);
		database._bundles = new List<BundleData>();
		foreach (Hashtable b in (ArrayList)root["_bundles"])
		{
			BundleData bundle = new BundleData();
			bundle._id = Convert.ToString(b["_id"]);
			bundle._version = Convert.ToInt32(b["_version"]);
			bundle._size = Convert.ToInt32(b["_size"]);
			bundle._assetIds = (string[])((ArrayList)b["_assetIds"]).ToArray(typeof(string));
			database._bundles.Add(bundle);
		}
		return database;
	}
}
