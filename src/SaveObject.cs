using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Keyed values of the save tree. Reading a missing key gives null.
/// </summary>
public class SaveObject : SaveValue
{
	private Dictionary<string, SaveValue> _values = new Dictionary<string, SaveValue>();

	public SaveObject() : base(SaveValueType.Object)
	{
	}

	public SaveValue this[string key]
	{
		get
		{
			SaveValue value;
			_values.TryGetValue(key, out value);
			return value;
		}
		set
		{
			_values[key] = value;
		}
	}

	internal override void Write(Utf8JsonWriter writer)
	{
		writer.WriteStartObject();
		foreach (KeyValuePair<string, SaveValue> pair in _values)
		{
			writer.WritePropertyName(pair.Key);
			Write(writer, pair.Value);
		}
		writer.WriteEndObject();
	}
}
