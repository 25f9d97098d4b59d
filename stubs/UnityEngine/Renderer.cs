// Engine stand-in: Renderer, MeshRenderer, Collider, Material, Shader, Texture and Texture2D (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] private Material _material;

		// The renderer's own material, made on first use when none is set.
		public Material material { get { return _material ?? (_material = new Material()); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;
	}

	public class Shader : Object
	{
		public static int globalMaximumLOD;
	}

	public enum TextureWrapMode
	{
		Repeat
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		private Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
