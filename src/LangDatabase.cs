using UnityEngine;

/// <summary>
/// The texts of one language.
/// </summary>
public class LangDatabase : ScriptableObject
{
	public LocaleTextEntry[] stringTable;
}
