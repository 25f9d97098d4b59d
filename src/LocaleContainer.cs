/*
 * Scene component holding per-language string databases; LocaleManager finds it in the scene and
 * asks it for the database whose stored code matches an upper-cased language code.
 */
using UnityEngine;

public class LocaleContainer : MonoBehaviour
{
	public LocaleContainer.Locale[]	_locales;

	public LocaleContainer.Locale[] Locales
	{
		get { return _locales; }
	}

	public LangDatabase GetLocaleDataBase(string lang)
	{
		LangDatabase dataBase = null;

		if (_locales.Length > 0)
		{
			foreach (LocaleContainer.Locale locale in _locales)
			{
				// Only the stored code is upper-cased here, so callers must pass lang already in
				// upper case; the first match wins.
				if (locale.Lang.ToUpper() == lang)
				{
					dataBase = locale.LangDatabase;
					break;
				}
			}
		}

		return dataBase;
	}
	
	[System.Serializable]
	public class Locale
	{
		public string		_lang;
		[LateAttribute]
		public LangDatabase			_langDatabase;
		[HideInInspector]
		public string 				_langDatabaseId;

		public LangDatabase LangDatabase
		{
			get { return AssetId.Resolve(_langDatabase, _langDatabaseId); }
		}
		
		public string Lang
		{
			get { return _lang; }
		}
	}
}
