using System;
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
}
