// Engine stand-in: Camera, with the projection between world and screen points (nothing is drawn).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				// This checks only that the object is active, not Camera.enabled, so a disabled
				// camera can be returned here; Unity's main is the first enabled camera tagged
				// MainCamera.
				foreach (Object o in Engine.FindAll(typeof(Camera)))
					if (((Camera)o).tag == "MainCamera")
						return (Camera)o;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		// Units of view space per pixel at a depth.
		private float Scale(float depth)
		{
			return (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth / (Screen.height * 0.5f);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float s = Scale(v.z);
			if (s == 0f)
				return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, v.z);
			return new Vector3(v.x / s + Screen.width * 0.5f, v.y / s + Screen.height * 0.5f, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float s = Scale(position.z);
			Vector3 v = new Vector3((position.x - Screen.width * 0.5f) * s, (position.y - Screen.height * 0.5f) * s, position.z);
			return transform.position + transform.rotation * v;
		}
	}
}
