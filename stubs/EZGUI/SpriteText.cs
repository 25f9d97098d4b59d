// Stands in for EZGUI's SpriteText (the game's copy): keeps the raw text, which may be a text key, and shows its localised form.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour, IPlayerText
{
	public string text = "";
	public Color color = Color.white;
	public Camera renderCamera;

	static Func<string, string> _localise;
	static bool _localiseSought;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	// What the player sees: the game's locale table's text for a key, else the text as it is; nothing while not rendered.
	public string ShownText
	{
		get
		{
			Renderer r = GetComponent<Renderer>();
			return r != null && !r.enabled ? null : Shown(text);
		}
	}

	internal static string Shown(string key)
	{
		if (string.IsNullOrEmpty(key))
			return null;
		if (!_localiseSought)
		{
			_localiseSought = true;
			MethodInfo getString = AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType("LocaleManager"))
				.Where(t => t != null)
				.Select(t => t.GetMethod("GetString", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null))
				.FirstOrDefault(m => m != null && m.ReturnType == typeof(string));
			if (getString != null)
				_localise = (Func<string, string>)getString.CreateDelegate(typeof(Func<string, string>));
		}
		return (_localise != null ? _localise(key) : null) ?? key;
	}
}
