// Engine stand-in: GUIElement, GUIText, GUITexture and ParticleEmitter (nothing is drawn).
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}

	public class GUIText : GUIElement, IPlayerText
	{
		public string text = "";

		public string ShownText { get { return text; } }
	}

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public class ParticleEmitter : Component
	{
		public void Emit()
		{
		}
	}
}
