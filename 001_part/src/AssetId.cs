using UnityEngine;

/// <summary>
/// Resolves a late asset reference: the direct reference when it is set, otherwise the asset
/// loaded by its id.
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
		return Resources.Load(id, typeof(T)) as T;
	}
}
