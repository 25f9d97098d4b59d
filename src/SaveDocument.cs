using System;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// A save: a version and a tree of values. On disk it is GZip-compressed UTF-8 JSON,
/// {"Version":n,"Root":{...}}; the initial save asset holds the same JSON uncompressed.
/// </summary>
public class SaveDocument
{
	private SaveObject _root = new SaveObject();
	private int _version;

	public SaveObject Root
	{
		get { return _root; }
	}

	public int Version
	{
		get { return _version; }
		set { _version = value; }
	}

	/// <summary>
	/// Returns false when the file can't be written.
	/// </summary>
	public bool Save(string path)
	{
		try
		{
			using (FileStream file = File.Create(path))
			using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
			using (Utf8JsonWriter writer = new Utf8JsonWriter(zip))
			{
				writer.WriteStartObject();
				writer.WriteNumber("Version", _version);
				writer.WritePropertyName("Root");
				_root.Write(writer);
				writer.WriteEndObject();
			}
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("Save failed: " + path + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Returns null for a missing or unreadable file.
	/// </summary>
	public static SaveDocument Load(string path)
	{
		if (!File.Exists(path))
			return null;

		try
		{
			using (FileStream file = File.OpenRead(path))
			using (GZipStream zip = new GZipStream(file, CompressionMode.Decompress))
			using (JsonDocument json = JsonDocument.Parse(zip))
			{
				return FromJson(json.RootElement);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Save unreadable: " + path + ": " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Reads the uncompressed JSON form; throws when it is not a save.
	/// </summary>
	public static SaveDocument Parse(string text)
	{
		using (JsonDocument json = JsonDocument.Parse(text))
		{
			return FromJson(json.RootElement);
		}
	}

	private static SaveDocument FromJson(JsonElement json)
	{
		SaveDocument doc = new SaveDocument();
		JsonElement version;
		if (json.TryGetProperty("Version", out version))
			doc._version = version.GetInt32();
		doc._root = SaveValue.Read(json.GetProperty("Root")) as SaveObject;
		if (doc._root == null)
			throw new FormatException("Root is not an object");
		return doc;
	}
}
