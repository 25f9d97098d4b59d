using UnityEngine;

/// <summary>
/// Shows a tip on the loading screen that carries it.
/// </summary>
public class LoadingTip : MonoBehaviour
{
	[SerializeField] private SpriteText _title;
	[SerializeField] private SpriteText _text;

	public void SetTip(string title, string text)
	{
		_title.Text = title;
		_text.Text = text;
	}
}
