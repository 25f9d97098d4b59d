using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Ordered values of the save tree. Reading past the end gives null, like a missing key.
/// </summary>
public class SaveArray : SaveValue, IEnumerable<SaveValue>
{
	private List<SaveValue> _values = new List<SaveValue>();

	public SaveArray() : base(SaveValueType.Array)
	{
	}

	public SaveValue this[int index]
	{
		get { return (index >= 0 && index < _values.Count) ? _values[index] : null; }
	}

	public void Add(SaveValue value)
	{
		_values.Add(value);
	}

	public IEnumerator<SaveValue> GetEnumerator()
	{
		return _values.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return _values.GetEnumerator();
	}

	internal override void Write(Utf8JsonWriter writer)
	{
		writer.WriteStartArray();
		foreach (SaveValue value in _values)
			Write(writer, value);
		writer.WriteEndArray();
	}
}
