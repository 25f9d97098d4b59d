// Engine stand-in: UnityEngine.GameObject, an object holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _live;
		internal bool _keepOnLoad;
		internal Transform _transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			_live = !Engine.BuildingAsset;
			_transform = new Transform();
			Attach(_transform);
			if (_live)
				Engine.Register(this);
		}

		internal void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
		}

		// Attaches a new part, with the parts its class requires ([RequireComponent]) when they are missing.
		internal void AttachRequiring(Component c)
		{
			foreach (RequireComponent r in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.Type) == null)
					AttachRequiring((Component)Activator.CreateInstance(r.Type));
			Attach(c);
		}

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool active { get { return _activeSelf; } }

		public bool activeInHierarchy { get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); } }

		public void SetActiveRecursively(bool state)
		{
			SetAll(this, state);
			Engine.Refresh(this);
		}

		private static void SetAll(GameObject go, bool state)
		{
			go._activeSelf = state;
			foreach (Transform child in go._transform._children)
				SetAll(child.gameObject, state);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			AttachRequiring(c);
			Engine.Refresh(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			foreach (T t in GetComponentsInChildren<T>(false))
				return t;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go._components)
				if (c is T)
					found.Add((T)(object)c);
			foreach (Transform child in go._transform._children)
				Collect(child.gameObject, includeInactive, found);
		}

		public static GameObject Find(string name)
		{
			bool isPath = name.Contains("/");
			foreach (GameObject go in Engine.Objects())
				if (go.activeInHierarchy && (isPath ? AtPath(go, name) : go.name == name))
					return go;
			return null;
		}

		// A path with a leading '/' starts at the root; one without it is the end of the object's path.
		private static bool AtPath(GameObject go, string path)
		{
			string full = "/" + go._transform.Path;
			return path[0] == '/' ? full == path : full.EndsWith("/" + path, StringComparison.Ordinal);
		}

		/// <summary>
		/// A tag matching no object gives null here, and there is no list of defined tags, so an
		/// unknown tag also gives null; Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.Objects())
				if (go.activeInHierarchy && go.tag == tag)
					return go;
			return null;
		}
	}
}
