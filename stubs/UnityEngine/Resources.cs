// Engine stand-in: Resources, loading assets by id from data/assets.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path, Type type)
		{
			return Assets.Load(path, type);
		}
	}
}
