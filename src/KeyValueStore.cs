using System;
using System.Collections.Generic;

public sealed class KeyValueStore {
	private Dictionary<string, string> entries;

	public KeyValueStore() {
		entries = new Dictionary<string, string>();
	}

	public int Count() {
		return entries.Count;
	}

	public Dictionary<string, string>.KeyCollection GetKeys() {
		return entries.Keys;
	}

	public string[] GetValues() {
		List<string> values = new List<string>();
		values.AddRange(entries.Values);
		return values.ToArray();
	}

	public List<string> GetKeyList() {
		List<string> keys = new List<string>(entries.Keys);
		return keys;
	}

	/// <summary>
	/// Tries an exact match first, then a case-insensitive one. Throws IndexOutOfRangeException
	/// when neither finds a key.
	/// </summary>
	public string FindKey(string value) {
		foreach (string key in entries.Keys) {
			if (entries[key] == value) {
				return key;
			}
		}
		foreach (string key in entries.Keys) {
			if (entries[key].ToLower() == value.ToLower()) {
				return key;
			}
		}
		throw new IndexOutOfRangeException(StringTable.Get(-348944011));
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException if the key is already present.
	/// </summary>
	public void Add(Key key, string value) {
		entries.Add(key.GetName(), value);
	}

	public string Get(Key key) {
		return entries[key.GetName()];
	}

	public string GetByKey(string key) {
		return entries[key];
	}

	public bool ContainsKey(Key key) {
		return entries.ContainsKey(key.GetName());
	}
}
