/*
 * Represents one node of a save tree, tagged with its kind. Conversion operators turn C# values
 * into nodes and back. Read builds a whole tree from a parsed JsonElement, recursing into objects
 * and arrays, and Write turns a node back into JSON, with SaveObject overriding the virtual Write.
 */
using System.Text.Json;

/// <summary>
/// A value of the save tree: a string, a number or a bool here, or a SaveObject or SaveArray.
/// A missing value is null, and every conversion reads null as false, 0 or null.
/// </summary>
public class SaveValue
{
	/// <summary>
	/// _type says which one of the three fields below holds the value; the other two keep their
	/// defaults.
	/// </summary>
	private SaveValueType _type;
	private string _string;
	private double _number;
	private bool _bool;

	protected SaveValue(SaveValueType type)
	{
		_type = type;
	}

	public static implicit operator SaveValue(double value)
	{
		SaveValue v = new SaveValue(SaveValueType.Number);
		v._number = value;
		return v;
	}

	public static implicit operator SaveValue(bool value)
	{
		SaveValue v = new SaveValue(SaveValueType.Bool);
		v._bool = value;
		return v;
	}

	public static implicit operator SaveValue(string value)
	{
		// A null string becomes no node at all, so it is written as JSON null and reads back as
		// missing.
		if (value == null)
			return null;
		SaveValue v = new SaveValue(SaveValueType.String);
		v._string = value;
		return v;
	}

	// Numbers are kept as double; int reads truncate them.
	public static explicit operator int(SaveValue value)
	{
		// A node of any other kind reads as 0, so a String node holding "5" gives 0, not 5.
		return (value != null && value._type == SaveValueType.Number) ? (int)value._number : 0;
	}

	public static implicit operator bool(SaveValue value)
	{
		return value != null && value._type == SaveValueType.Bool && value._bool;
	}

	public static explicit operator string(SaveValue value)
	{
		return (value != null && value._type == SaveValueType.String) ? value._string : null;
	}

	internal virtual void Write(Utf8JsonWriter writer)
	{
		// Anything that is neither String nor Number is written as a bool, which is why SaveObject
		// overrides this method.
		if (_type == SaveValueType.String)
			writer.WriteStringValue(_string);
		else if (_type == SaveValueType.Number)
			writer.WriteNumberValue(_number);
		else
			writer.WriteBooleanValue(_bool);
	}

	/// <summary>
	/// SaveObject calls this for each child, so a null child becomes a JSON null.
	/// </summary>
	internal static void Write(Utf8JsonWriter writer, SaveValue value)
	{
		if (value == null)
			writer.WriteNullValue();
		else
			value.Write(writer);
	}

	internal static SaveValue Read(JsonElement json)
	{
		switch (json.ValueKind)
		{
			case JsonValueKind.Object:
				SaveObject saveObject = new SaveObject();
				foreach (JsonProperty p in json.EnumerateObject())
					saveObject[p.Name] = Read(p.Value);
				return saveObject;
			case JsonValueKind.Array:
				SaveArray saveArray = new SaveArray();
				foreach (JsonElement e in json.EnumerateArray())
					saveArray.Add(Read(e));
				return saveArray;
			case JsonValueKind.String:
				return json.GetString();
			case JsonValueKind.Number:
				// Every JSON number becomes a double, so 3 reads back as 3.0 and int reads
				// truncate it.
				return json.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
