// Engine stand-in: assets from data/assets/<id>.json ({"type": "<class>", ...fields}), field mapping and placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Assets
	{
		private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>> _nulls = new System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>>();

		internal static void Reset()
		{
			_cache.Clear();
		}

		internal static JsonDocument Parse(string file)
		{
			return JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		}

		// A class by name (or full name), across the loaded assemblies and the game's.
		internal static Type FindType(string name)
		{
			Type found;
			if (_types.TryGetValue(name, out found))
				return found;
			for (int pass = 0; pass < 2 && found == null; pass++)
			{
				if (pass == 1)
					try { Assembly.Load("Game"); } catch (IOException) { }
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					found = a.GetType(name, false);
					if (found == null && !a.IsDynamic && name.IndexOf('.') < 0)
						foreach (Type t in a.GetExportedTypes())
							if (t.Name == name && !t.IsNested)
								found = t;
					if (found != null)
						break;
				}
			}
			_types[name] = found;
			return found;
		}

		// An asset by id from data/assets, or from another folder of asset files (a content bundle).
		internal static Object Load(string id, Type type, string folder = null)
		{
			string file = Path.Combine(folder ?? Path.Combine(EngineSettings.DataFolder, "assets"), id + ".json");
			string key = folder == null ? id : file;
			Object cached;
			if (_cache.TryGetValue(key, out cached))
				return type.IsInstanceOfType(cached) ? cached : null;
			bool was = Engine.BuildingAsset;
			Engine.BuildingAsset = true;
			try
			{
				if (!File.Exists(file))
				{
					if (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object) || type.IsAbstract)
					{
						Debug.LogWarning("No asset " + id + " (" + type.Name + ") in data/assets");
						return null;
					}
					// Unity's AssetBundle.Load gives null for a name the bundle lacks; here a
					// missing file gives a blank, cached instance named after the id, and only
					// scriptable objects, components, Object itself and abstract types give null.
					Object blank = type == typeof(GameObject) ? new GameObject(id) : (Object)Activator.CreateInstance(type, true);
					blank.name = id;
					return _cache[key] = blank;
				}
				using (JsonDocument doc = Parse(file))
				{
					JsonElement root = doc.RootElement;
					JsonElement t;
					Type at = root.TryGetProperty("type", out t) ? FindType(t.GetString()) : type;
					if (at == null || !type.IsAssignableFrom(at))
					{
						Debug.LogError("Asset " + id + " is not a " + type.Name);
						return null;
					}
					if (at == typeof(GameObject))
					{
						List<GameObject> made = Scenes.Build(root.GetProperty("objects"), "asset " + id);
						return _cache[key] = made[0]._transform.root.gameObject;
					}
					Object o = (Object)Activator.CreateInstance(at, true);
					o.name = id;
					_cache[key] = o;
					SetFields(o, root, null, "asset " + id);
					Placeholders(o, 0);
					return o;
				}
			}
			finally
			{
				Engine.BuildingAsset = was;
			}
		}

		private static FieldInfo Field(Type type, string name)
		{
			foreach (FieldInfo f in Engine.Fields(type))
				if (f.Name == name)
					return f;
			return null;
		}

		private static bool Inspector(FieldInfo f)
		{
			return Engine.Serialized(f) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		internal static void SetFields(object target, JsonElement json, Func<string, GameObject> resolve, string where)
		{
			foreach (JsonProperty p in json.EnumerateObject())
			{
				if (p.Name == "type")
					continue;
				FieldInfo f = Field(target.GetType(), p.Name);
				if (f == null)
				{
					// Unity drops serialized data for a field the class lacks without any message;
					// here the field is skipped with a warning.
					Debug.LogWarning(where + ": " + target.GetType().Name + " has no field " + p.Name);
					continue;
				}
				if (p.Value.ValueKind == JsonValueKind.Null)
					_nulls.GetOrCreateValue(target).Add(f.Name);
				try
				{
					f.SetValue(target, Convert(p.Value, f.FieldType, resolve));
				}
				catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is ArgumentException || e is KeyNotFoundException || e is OverflowException)
				{
					Debug.LogError(where + ": " + target.GetType().Name + "." + p.Name + ": " + e.Message);
				}
			}
		}

		internal static object Convert(JsonElement v, Type t, Func<string, GameObject> resolve)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return null;
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool))
				return v.GetBoolean();
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive)
				return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				return Reference(v.GetString(), t, resolve);
			if (typeof(Object).IsAssignableFrom(t))
				return Load(v.GetString(), t);
			if (t.IsArray)
			{
				Array a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray())
					a.SetValue(Convert(e, t.GetElementType(), resolve), i++);
				return a;
			}
			if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement e in v.EnumerateArray())
					list.Add(Convert(e, t.GetGenericArguments()[0], resolve));
				return list;
			}
			object o = Activator.CreateInstance(t, true);
			if (v.ValueKind == JsonValueKind.Array)
			{
				// A struct from its numbers in field order, e.g. a Vector3 [x, y, z] or a Color [r, g, b, a].
				int i = 0;
				FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				foreach (JsonElement e in v.EnumerateArray())
					fs[i].SetValue(o, Convert(e, fs[i++].FieldType, resolve));
				return o;
			}
			SetFields(o, v, resolve, t.Name);
			return o;
		}

		// An object by path in the scene being built, then among the live objects, then a prefab asset by id.
		private static object Reference(string path, Type t, Func<string, GameObject> resolve)
		{
			GameObject go = resolve == null ? null : resolve(path);
			if (go == null)
				foreach (GameObject live in Engine.Objects())
					if (live._transform.Path == path)
						go = live;
			if (go == null && File.Exists(Path.Combine(EngineSettings.DataFolder, "assets", path + ".json")))
				go = Load(path, typeof(GameObject)) as GameObject;
			if (go == null)
				throw new KeyNotFoundException("no object " + path);
			if (t == typeof(GameObject))
				return go;
			Component c = go.GetComponent(t);
			if (c == null)
				throw new KeyNotFoundException(path + " has no " + t.Name);
			return c;
		}

		// Fills unset inspector fields: a blank object named after the field for GameObjects, the engine's and UI's parts and art;
		// empty arrays and lists; "" for text. Fields of the game's own scripts and data stay null.
		internal static void Placeholders(object target, int depth)
		{
			if (depth > 2)
				return;
			HashSet<string> nulls;
			_nulls.TryGetValue(target, out nulls);
			foreach (FieldInfo f in Engine.Fields(target.GetType()))
			{
				if (!Inspector(f) || f.GetValue(target) != null || (nulls != null && nulls.Contains(f.Name)))
					continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string))
					value = "";
				else if (t.IsArray)
					value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsAbstract || t.IsInterface || typeof(ScriptableObject).IsAssignableFrom(t) || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component))
					continue;
				else if (typeof(Component).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly)
					continue;
				else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					// Unity leaves an unassigned reference field null; here it gets a new object,
					// parented under the owner when the owner is a component.
					GameObject go = new GameObject(f.Name);
					Component owner = target as Component;
					if (owner != null)
						go._transform.parent = owner.transform;
					value = go;
					if (t == typeof(Transform))
						value = go._transform;
					else if (t != typeof(GameObject))
					{
						Component c = (Component)Activator.CreateInstance(t);
						go.AttachRequiring(c);
						value = c;
					}
				}
				else if (typeof(Object).IsAssignableFrom(t))
				{
					Object art = (Object)Activator.CreateInstance(t, true);
					art.name = f.Name;
					value = art;
				}
				else if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
					value = Activator.CreateInstance(t);
				else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					value = Activator.CreateInstance(t);
					Placeholders(value, depth + 1);
				}
				f.SetValue(target, value);
			}
		}
	}
}
