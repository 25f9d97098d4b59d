/// <summary>
/// One localised text: its key and the text in one language.
/// </summary>
[System.Serializable]
public class LocaleTextEntry
{
	public string key;
	public string text;
}
