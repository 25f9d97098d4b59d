/*
 * Keeps one static key-to-text table of localized strings. LoadDatabase(lang) finds the scene's
 * LocaleContainer, takes the matching database and copies its entries into the table. GetString
 * reads from the table only after a load has succeeded, and text files of key="text" lines can
 * also be merged in through a parser.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocaleManager
{
	static bool _initialized;
	static Dictionary<string, string> _textTable;
	static string _currentLang;

	public static bool Initialized
	{
		get { return _initialized; }
	}

	public static string CurrentLang
	{
		get { return _currentLang; }
	}

	public static void LoadDatabase(string lang)
	{
		// Cleared first so that a failed lookup makes GetString return null, even though entries
		// from an earlier language are still in the table.
		_initialized = false;
		LangDatabase dataBase = null;
		LocaleContainer container = (LocaleContainer)UnityEngine.Object.FindObjectOfType(typeof(LocaleContainer));
		
		if (container != null)
			dataBase = container.GetLocaleDataBase(lang.ToUpper());
			
		if (dataBase != null)
		{
			_currentLang = lang;
			LoadDatabase(dataBase);
		}
		else
		{
			Debug.LogError("lang database " + lang + " not found.");
		}
	}

	public static void LoadDatabase(LangDatabase database)
	{
		// The table is never cleared, so loads merge: a key from an earlier language that is
		// absent here keeps its old text.
		if (_textTable == null)
			_textTable = new Dictionary<string,string>();
		foreach (LocaleTextEntry e in database.stringTable)
		{
			_textTable[e.key] = e.text;
		}

		_initialized = true;
	}
	
	static void LoadAditionalFile(string file)
	{
		IDictionaryLanguageParser dictionaryParser = DictionaryParserCreator.Create(file);
		
		if (dictionaryParser != null)
		{
			if (_textTable == null)
				_textTable = new Dictionary<string,string>();
			List<LocaleTextEntry> list = dictionaryParser.Parse(file);
			
			foreach (LocaleTextEntry e in list)
			{
				_textTable[e.key] = e.text;
			}
		}
	}

	public static string GetString(string key)
	{
		string ret = null;
	
		if (!string.IsNullOrEmpty(key) && _initialized && _textTable.ContainsKey(key))
		{
			ret = _textTable[key];
		}
		
		return ret;
	}
}

public class TextDictionaryParser : IDictionaryLanguageParser
{
	public List<LocaleTextEntry> Parse(string fileName)
	{
		List<LocaleTextEntry> entryList = new List<LocaleTextEntry>();
		
		if (fileName != null)
		{
			try
			{
				using (System.IO.TextReader tr = new System.IO.StreamReader(fileName))
				{
					while (tr.Peek() != -1)
					{
						string line = tr.ReadLine();		
						// For a line hint="Tap" the key is hint and the text is Tap; a line with
						// no '=' throws, which ends parsing and returns only the entries read so
						// far.
						string[] entry = line.Split('=');
						LocaleTextEntry txtEntry = new LocaleTextEntry();
						txtEntry.key = entry[0];
						txtEntry.text = entry[1].Trim('"');
						entryList.Add(txtEntry);
						
					}
				}
			} catch (Exception ex) {
				Debug.LogError(ex.Message);
			}
		}
		
		return entryList;
	}
}

[System.AttributeUsage(System.AttributeTargets.Field)]  
public class TextId : System.Attribute {}
