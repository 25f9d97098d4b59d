using System.Collections.Generic;

/// <summary>
/// Reads the text entries of a language file.
/// </summary>
public interface IDictionaryLanguageParser
{
	List<LocaleTextEntry> Parse(string fileName);
}
