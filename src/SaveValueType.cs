/*
 * Names the kinds of value an entry in a save document can hold.
 */
using UnityEngine;
using System.IO.Compression;

public enum SaveValueType
{
	/// <summary>
	/// Invalid is the first member, so it is the default value.
	/// </summary>
	Invalid,
	Object,
	Array,
	String,
	Number,
	Bool
}
