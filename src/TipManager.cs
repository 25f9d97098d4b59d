/*
 * Hands out one random tip, a title and text id pair, from the list set in the inspector.
 */
using System;
using UnityEngine;

/// <summary>
/// The tips shown on the loading screen.
/// </summary>
public class TipManager : MonoBehaviour
{
	[Serializable]
	public class Tip
	{
		[TextId] [SerializeField] private string _title;
		[TextId] [SerializeField] private string _text;

		public string Title { get { return _title; } }
		public string Text { get { return _text; } }
	}

	[SerializeField] private Tip[] _tips;

	public Tip GenerateLoadingTip()
	{
		// The upper bound is exclusive, so every tip can come up; an empty list throws.
		return _tips[UnityEngine.Random.Range(0, _tips.Length)];
	}
}
