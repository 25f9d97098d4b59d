// Engine stand-in: the runtime behind the engine's objects (lifecycle, messages, coroutines, invokes, destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<Invocation> _invokes = new List<Invocation>();
		private static readonly List<Object> _destroys = new List<Object>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private const float Epsilon = 1e-4f;
		internal static bool BuildingAsset;
		internal static bool Loading;

		private sealed class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float At;
		}

		internal static void Register(GameObject go)
		{
			_objects.Add(go);
		}

		internal static List<GameObject> Objects()
		{
			List<GameObject> list = new List<GameObject>(_objects.Count);
			foreach (GameObject go in _objects)
				if (!go._destroyed)
					list.Add(go);
			return list;
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in _objects)
				if (!go._destroyed)
					foreach (Component c in go._components)
						if (c is MonoBehaviour)
							list.Add((MonoBehaviour)c);
			return list;
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in Objects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				else
					foreach (Component c in go._components.ToArray())
						if (type.IsInstanceOfType(c))
							yield return c;
			}
		}

		private static bool Running(MonoBehaviour mb)
		{
			return !mb._destroyed && mb._enabled && mb._gameObject._live && mb._gameObject.activeInHierarchy;
		}

		// Delivers Awake, OnEnable and OnDisable to a subtree after its active or enabled state changed.
		internal static void Refresh(GameObject go)
		{
			if (go == null || Loading || !go._live)
				return;
			foreach (Component c in go._components.ToArray())
			{
				Behaviour eb = c as Behaviour;
				if (eb != null && !(c is MonoBehaviour) && !eb._awoken && go.activeInHierarchy)
				{
					eb._awoken = true;
					eb.Awaken();
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
					continue;
				if (!mb._awoken && go.activeInHierarchy)
				{
					mb._awoken = true;
					Call(mb, "Awake", null);
				}
				bool on = Running(mb);
				if (on != mb._on)
				{
					mb._on = on;
					Call(mb, on ? "OnEnable" : "OnDisable", null);
					if (!go.activeInHierarchy)
						StopCoroutines(mb);
				}
			}
			foreach (Transform child in go._transform._children.ToArray())
				Refresh(child.gameObject);
		}

		private static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!_methods.TryGetValue(type, out methods))
				_methods[type] = methods = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (methods.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
			methods[name] = found;
			return found;
		}

		// Calls a message by name; an exception is logged and the caller goes on.
		internal static object Call(Component target, string name, object[] args)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return null;
			int n = m.GetParameters().Length;
			object[] pass = n == 0 ? null : args != null && args.Length == n ? args : new object[n];
			try
			{
				return m.Invoke(target, pass);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void SendAll(string name, object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Running(mb))
					Call(mb, name, args);
		}

		// Start, before the object's first Update.
		private static void Starts()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb._started && Running(mb))
				{
					mb._started = true;
					IEnumerator routine = Call(mb, "Start", null) as IEnumerator;
					if (routine != null)
						StartCoroutine(mb, routine);
				}
		}

		// One frame: Start, Update, invokes, coroutines, LateUpdate, then destroys and scene loads; the loaded scene's
		// Starts run before the next frame's input, as in the engine.
		internal static void Frame()
		{
			Starts();
			// Frame sends no FixedUpdate or OnGUI, both of which Unity also calls in its frame
			// loop.
			foreach (MonoBehaviour mb in Behaviours())
				if (mb._started && Running(mb))
					Call(mb, "Update", null);
			foreach (GameObject go in Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components.ToArray())
						if (c is Behaviour && !(c is MonoBehaviour) && ((Behaviour)c)._enabled && !c._destroyed)
							((Behaviour)c).Tick();
			foreach (Invocation inv in _invokes.ToArray())
			{
				if (inv.Owner._destroyed)
					_invokes.Remove(inv);
				else if (inv.At <= Time.time + Epsilon && _invokes.Contains(inv))
				{
					_invokes.Remove(inv);
					Call(inv.Owner, inv.Method, null);
				}
			}
			foreach (Coroutine c in _coroutines.ToArray())
				if (!c._done && c._frame < Time.frameCount && Ready(c))
					Step(c);
			foreach (MonoBehaviour mb in Behaviours())
				if (mb._started && Running(mb))
					Call(mb, "LateUpdate", null);
			foreach (Object d in _destroys.ToArray())
			{
				_destroys.Remove(d);
				DestroyNow(d);
			}
			Scenes.LoadPending();
			Time.Advance();
			Starts();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { _routine = routine, _owner = owner };
			if (routine == null)
			{
				c._done = true;
				return c;
			}
			_coroutines.Add(c);
			Step(c);
			return c;
		}

		private static bool Ready(Coroutine c)
		{
			Coroutine inner = c._waitingOn as Coroutine;
			if (inner != null)
				return inner._done;
			WWW www = c._waitingOn as WWW;
			if (www != null)
				return www.isDone;
			return c._resumeAt <= Time.time + Epsilon;
		}

		private static void Step(Coroutine c)
		{
			c._waitingOn = null;
			c._resumeAt = 0f;
			c._frame = Time.frameCount;
			bool more;
			try
			{
				more = c._routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c._routine.Current;
			// Any other yielded value is kept as the wait and, unless it is a WWW, counts as ready
			// at once, so the routine resumes in the next frame's coroutine pass.
			// WaitForEndOfFrame therefore waits a whole frame here, while Unity resumes it at the
			// end of the same frame.
			if (y is WaitForSeconds)
				c._resumeAt = Time.time + ((WaitForSeconds)y)._seconds;
			else if (y is IEnumerator)
				c._waitingOn = StartCoroutine(c._owner, (IEnumerator)y);
			else
				c._waitingOn = y;
		}

		// A coroutine waiting on one that ends goes on at once.
		private static void Finish(Coroutine c)
		{
			c._done = true;
			_coroutines.Remove(c);
			foreach (Coroutine waiting in _coroutines.ToArray())
				if (waiting._waitingOn == c && !waiting._done)
					Step(waiting);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in _coroutines.ToArray())
				if (c._owner == (object)owner)
					Finish(c);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			_invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.time + time });
		}

		internal static void Destroy(Object obj)
		{
			if (obj != null)
				_destroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go._transform._children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go._components.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				go._transform.parent = null;
				go._transform._destroyed = true;
				go._destroyed = true;
				_objects.Remove(go);
				return;
			}
			if (obj is Transform)
			{
				DestroyNow(((Transform)obj).gameObject);
				return;
			}
			MonoBehaviour mb = obj as MonoBehaviour;
			if (mb != null)
			{
				if (mb._on)
				{
					mb._on = false;
					Call(mb, "OnDisable", null);
				}
				if (mb._awoken)
					Call(mb, "OnDestroy", null);
				StopCoroutines(mb);
				_invokes.RemoveAll(i => i.Owner == (object)mb);
			}
			Component comp = obj as Component;
			if (comp != null && comp._gameObject != null)
				comp._gameObject._components.Remove(comp);
			obj._destroyed = true;
		}

		// A fresh start for the player: no objects, timers, assets or pending loads.
		internal static void Reset()
		{
			foreach (GameObject go in Objects())
				if (go._transform.parent == null)
					DestroyNow(go);
			_objects.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			Scenes._pending.Clear();
			Assets.Reset();
			Time.Reset();
			Random.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application._quit = false;
			Application.loadedLevelName = null;
		}

		// Unloads every scene object except those kept by DontDestroyOnLoad.
		internal static void Unload()
		{
			foreach (GameObject go in Objects())
				if (go._transform.parent == null && !go._keepOnLoad)
					DestroyNow(go);
			_destroys.Clear();
		}

		internal static Object Clone(Object original)
		{
			Component c = original as Component;
			if (c != null)
			{
				GameObject copy = (GameObject)Clone(c.gameObject);
				return copy.GetComponent(c.GetType());
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject go = original as GameObject;
			if (go != null)
			{
				bool was = BuildingAsset, loading = Loading;
				BuildingAsset = false;
				Loading = true;
				GameObject root = CopyTree(go, map);
				Loading = loading;
				BuildingAsset = was;
				foreach (KeyValuePair<object, object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
				root.name = go.name + "(Clone)";
				Refresh(root);
				return root;
			}
			Object result = (Object)Activator.CreateInstance(original.GetType());
			CopyFields(original, result, map);
			result.name = original.name + "(Clone)";
			return result;
		}

		private static GameObject CopyTree(GameObject go, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(go.name);
			copy.tag = go.tag;
			copy.layer = go.layer;
			copy._activeSelf = go._activeSelf;
			Transform t = copy._transform;
			t.localPosition = go._transform.localPosition;
			t.localRotation = go._transform.localRotation;
			t.localScale = go._transform.localScale;
			map[go] = copy;
			map[go._transform] = t;
			foreach (Component c in go._components)
				if (!(c is Transform))
				{
					Component nc = (Component)Activator.CreateInstance(c.GetType());
					copy.Attach(nc);
					map[c] = nc;
				}
			foreach (Transform child in go._transform._children)
				CopyTree(child.gameObject, map)._transform.parent = t;
			return copy;
		}

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
				return false;
			// The stub's own component types also copy their private fields, which covers the
			// state that Unity keeps natively for its built-in components.
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.DeclaringType.Assembly == typeof(Engine).Assembly;
		}

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f))
						yield return f;
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		private static object CopyValue(object v, Dictionary<object, object> map)
		{
			// A null field stays null in the copy, while Unity's serializer gives a null field of
			// a serializable class a new instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return v;
			object mapped;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			Array a = v as Array;
			if (a != null)
			{
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			IList list = v as IList;
			if (list != null && v.GetType().IsGenericType)
			{
				IList nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list)
					nl.Add(CopyValue(e, map));
				return nl;
			}
			// A serializable struct is returned whole, so Object references inside it still point
			// at the original's objects, while Unity remaps them to the copy. A dictionary is
			// shared with the original, while Unity does not serialize dictionaries and leaves the
			// copy with its own.
			if (v.GetType().IsDefined(typeof(SerializableAttribute), false) && !v.GetType().IsValueType && !(v is IDictionary))
			{
				object nv = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, nv, map);
				return nv;
			}
			return v;
		}
	}
}
