// Stands in for EZGUI's UIProgressBar: a bar with a 0..1 value and its fill sprites.
using UnityEngine;

public class UIProgressBar : SpriteRoot, IPlayerText
{
	public SpriteRoot[] filledLayers;

	float _value;

	public float Value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}

	public string ShownText
	{
		get { return Mathf.RoundToInt(_value * 100f) + "%"; }
	}

	// Corners of the filled part, in local space from the bar's left middle: top-left, bottom-left, bottom-right, top-right.
	public Vector3[] GetVertices()
	{
		float right = width * _value;
		float half = height / 2f;
		return new[] { new Vector3(0, half, 0), new Vector3(0, -half, 0), new Vector3(right, -half, 0), new Vector3(right, half, 0) };
	}
}
