// Engine stand-in: AssetBundle, downloaded content: here a folder of asset files <id>.json in the data/assets format.
using System;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private string _folder;

		public static AssetBundle CreateFromFile(string path)
		{
			return Directory.Exists(path) ? new AssetBundle { _folder = path, name = Path.GetFileName(path) } : null;
		}

		public Object Load(string name, Type type)
		{
			return Assets.Load(name, type, _folder);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			_folder = null;
		}
	}
}
