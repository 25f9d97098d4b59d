/// <summary>
/// Picks the parser for a language file by its extension; null when no parser reads it.
/// </summary>
public static class DictionaryParserCreator
{
	public static IDictionaryLanguageParser Create(string file)
	{
		if (System.IO.Path.GetExtension(file).ToLower() == ".txt")
			return new TextDictionaryParser();
		return null;
	}
}
