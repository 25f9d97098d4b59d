// Engine stand-in: UnityEngine.Component and Behaviour, the parts attached to a GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject == null ? null : _gameObject._transform; } }

		public override string name
		{
			get { return _gameObject == null ? base.name : _gameObject.name; }
			set
			{
				if (_gameObject == null)
					base.name = value;
				else
					_gameObject.name = value;
			}
		}

		public string tag { get { return _gameObject.tag; } }

		public Renderer renderer { get { return _gameObject.renderer; } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		public Animation animation { get { return GetComponent<Animation>(); } }

		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>(false);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		[NonSerialized]
		internal bool _awoken;

		// The engine's own components' work: once when first active, and every frame while active and enabled.
		internal virtual void Awaken()
		{
		}

		internal virtual void Tick()
		{
		}

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				Engine.Refresh(_gameObject);
			}
		}
	}
}
