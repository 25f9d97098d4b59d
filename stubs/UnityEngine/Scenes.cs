// Engine stand-in: scenes from data/scenes/<name>.json, in the build order of data/scenes/scenes.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Scenes
	{
		internal static readonly List<KeyValuePair<string, bool>> _pending = new List<KeyValuePair<string, bool>>();
		private static string[] _order;

		private static string[] Order
		{
			get
			{
				if (_order == null)
				{
					List<string> names = new List<string>();
					foreach (string line in File.ReadAllLines(Path.Combine(EngineSettings.DataFolder, "scenes", "scenes.txt")))
					{
						string scene = line.Trim();
						if (scene.Length > 0 && !scene.StartsWith("#", StringComparison.Ordinal))
							names.Add(scene);
					}
					_order = names.ToArray();
				}
				return _order;
			}
		}

		internal static string Name(int index)
		{
			return Order[index];
		}

		internal static void Request(string name, bool additive)
		{
			_pending.Add(new KeyValuePair<string, bool>(name, additive));
		}

		// Loads the requested scenes (at the end of a frame); the first scene gets no OnLevelWasLoaded, as in the engine.
		internal static void LoadPending()
		{
			while (_pending.Count > 0)
			{
				KeyValuePair<string, bool> next = _pending[0];
				_pending.RemoveAt(0);
				bool first = Application.loadedLevelName == null;
				// A scene with a file but no line in scenes.txt still loads here, and
				// OnLevelWasLoaded gets index -1; Unity only loads scenes that are in the build
				// settings.
				int index = Array.IndexOf(Order, next.Key);
				// Engine.Unload runs and loadedLevelName is set before Load checks for the file,
				// so a scene with no file still goes through both; Unity leaves the current level
				// as it is when it can't load a scene.
				if (!next.Value)
				{
					Engine.Unload();
					Application.loadedLevelName = next.Key;
				}
				Load(next.Key);
				if (!first)
					Engine.SendAll("OnLevelWasLoaded", new object[] { index });
			}
		}

		private static void Load(string name)
		{
			string file = Path.Combine(EngineSettings.DataFolder, "scenes", name + ".json");
			if (!File.Exists(file))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: no " + file);
				return;
			}
			using (JsonDocument doc = Assets.Parse(file))
			{
				Engine.Loading = true;
				List<GameObject> made;
				try
				{
					made = Build(doc.RootElement.GetProperty("objects"), name);
				}
				finally
				{
					Engine.Loading = false;
				}
				foreach (GameObject go in made)
					if (go._transform.parent == null)
						Engine.Refresh(go);
			}
		}

		// Builds the objects of a scene or prefab: [{"name": "A/B", "tag", "active", "layer", "position", "rotation", "scale", "components": [{"type": "C", ...fields}]}].
		internal static List<GameObject> Build(JsonElement objects, string where)
		{
			Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
			List<GameObject> made = new List<GameObject>();
			List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
			HashSet<GameObject> fromPrefab = new HashSet<GameObject>();
			foreach (JsonElement o in objects.EnumerateArray())
			{
				string name = o.GetProperty("name").GetString();
				JsonElement prefab;
				GameObject go = o.TryGetProperty("prefab", out prefab) ? Prefab(name, prefab.GetString(), byPath, made, fromPrefab) : Make(name, byPath, made);
				foreach (JsonProperty p in o.EnumerateObject())
					switch (p.Name)
					{
						case "tag": go.tag = p.Value.GetString(); break;
						case "layer": go.layer = p.Value.GetInt32(); break;
						case "active": go._activeSelf = p.Value.GetBoolean(); break;
						case "position": go._transform.localPosition = (Vector3)Assets.Convert(p.Value, typeof(Vector3), null); break;
						case "rotation": go._transform.localEulerAngles = (Vector3)Assets.Convert(p.Value, typeof(Vector3), null); break;
						case "scale": go._transform.localScale = (Vector3)Assets.Convert(p.Value, typeof(Vector3), null); break;
						case "components":
							foreach (JsonElement c in p.Value.EnumerateArray())
							{
								string typeName = c.GetProperty("type").GetString();
								Type type = Assets.FindType(typeName);
								if (type == null || !typeof(Component).IsAssignableFrom(type))
								{
									Debug.LogError(where + ": no component class " + typeName);
									continue;
								}
								Component comp = type == typeof(Transform) ? go._transform : fromPrefab.Contains(go) ? go.GetComponent(type) : null;
								if (comp == null)
									comp = (Component)Activator.CreateInstance(type);
								if (comp._gameObject != go)
									go.AttachRequiring(comp);
								fields.Add(new KeyValuePair<Component, JsonElement>(comp, c));
							}
							break;
					}
			}
			Func<string, GameObject> resolve = path =>
			{
				GameObject g;
				return byPath.TryGetValue(path, out g) ? g : null;
			};
			foreach (KeyValuePair<Component, JsonElement> f in fields)
				Assets.SetFields(f.Key, f.Value, resolve, where);
			foreach (KeyValuePair<Component, JsonElement> f in fields)
				Assets.Placeholders(f.Key, 0);
			return made;
		}

		// A live copy of a prefab asset at the path (its root renamed to the path's last part); later entries may set its components' fields.
		private static GameObject Prefab(string path, string id, Dictionary<string, GameObject> byPath, List<GameObject> made, HashSet<GameObject> fromPrefab)
		{
			GameObject root = (GameObject)Engine.Clone(Assets.Load(id, typeof(GameObject)));
			int slash = path.LastIndexOf('/');
			root.name = path.Substring(slash + 1);
			if (slash > 0)
				root._transform.parent = Make(path.Substring(0, slash), byPath, made)._transform;
			List<Transform> todo = new List<Transform> { root._transform };
			for (int i = 0; i < todo.Count; i++)
			{
				Transform t = todo[i];
				byPath[path + t.Path.Substring(root._transform.Path.Length)] = t.gameObject;
				made.Add(t.gameObject);
				fromPrefab.Add(t.gameObject);
				todo.AddRange(t._children);
			}
			return root;
		}

		private static GameObject Make(string path, Dictionary<string, GameObject> byPath, List<GameObject> made)
		{
			GameObject go;
			if (byPath.TryGetValue(path, out go))
				return go;
			int slash = path.LastIndexOf('/');
			go = new GameObject(path.Substring(slash + 1));
			if (slash > 0)
				go._transform.parent = Make(path.Substring(0, slash), byPath, made)._transform;
			byPath[path] = go;
			made.Add(go);
			return go;
		}
	}
}
