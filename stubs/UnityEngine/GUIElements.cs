// Engine stand-in: GUIElement, GUIText, GUITexture, ParticleEmitter and Light (nothing is drawn).
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}

	public class GUIText : GUIElement, IPlayerText
	{
		public string text = "";
		public Color color = Color.white;

		public string ShownText { get { return text; } }
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public class ParticleEmitter : Component
	{
		public bool emit;

		public void Emit()
		{
		}
	}
}
