using UnityEngine;

/// <summary>
/// A save kept as an asset (the initial save). _saveData holds the document as uncompressed
/// JSON, {"Version":0,"Root":{...}}; every read of Document gives a fresh copy.
/// </summary>
public class SaveDocumentAsset : ScriptableObject
{
	[SerializeField]
	private string _saveData;

	public SaveDocument Document
	{
		get { return SaveDocument.Parse(_saveData); }
	}
}
