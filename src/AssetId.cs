using UnityEngine;

/// <summary>
/// Resolves a late asset reference: the direct reference when it is set, otherwise the asset with
/// that id from the loaded content, else from the shipped assets.
/// </summary>
public static class AssetId
{
	public static T Resolve<T>(T asset, string id) where T : Object
	{
		return (asset != null) ? asset : FromId<T>(id);
	}

	/// <summary>
	/// Returns null for an empty id.
	/// </summary>
	public static T FromId<T>(string id) where T : Object
	{
		if (string.IsNullOrEmpty(id))
			return null;
		T asset = (AppManager.Instance != null) ? AppManager.Instance.LoadAsset(id, typeof(T)) as T : null;
		return (asset != null) ? asset : Resources.Load(id, typeof(T)) as T;
	}
}
