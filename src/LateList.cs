using UnityEngine;

/// <summary>
/// A list of late asset references, paired by index with their ids; an unset entry is loaded by
/// its id.
/// </summary>
public class LateList<T> where T : Object
{
	private T[] _assets;
	private string[] _ids;

	public LateList(T[] assets, string[] ids)
	{
		_assets = assets;
		_ids = ids;
	}

	public int Length
	{
		get { return System.Math.Max(_assets != null ? _assets.Length : 0, _ids != null ? _ids.Length : 0); }
	}

	public T this[int index]
	{
		get
		{
			T asset = (_assets != null && index < _assets.Length) ? _assets[index] : null;
			return AssetId.Resolve(asset, (_ids != null && index < _ids.Length) ? _ids[index] : null);
		}
	}
}
