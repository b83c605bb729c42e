/*
 * Stores key/value pairs as two parallel lists Unity can serialize, so an entry's key and value
 * share an index. Lookups scan keys linearly, and Add never checks for duplicates, so Get and
 * Remove act on the first matching key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class SerializableDictionary<TKey, TValue> where TValue : class
{
	[SerializeField]
	protected List<TKey> keys = new List<TKey>();

	[SerializeField]
	protected List<TValue> values = new List<TValue>();

	public SerializableDictionary()
	{

	}

	public SerializableDictionary(params DictionaryContent<TKey, TValue>[] contents)
	{
		foreach (var content in contents)
		{
			Add(content.key, content.value);
		}
	}

	public TValue Get(TKey key)
	{
		int index = GetIndex(key);
		// Missing keys return null, which the class constraint on TValue allows.
		if (index < 0)
		{
			return null;
		}
		return values[index];
	}

	public List<TValue> GetValues()
	{
		return values;
	}

	public TValue Add(TKey key, TValue value)
	{
		keys.Add(key);
		values.Add(value);

		return value;
	}

	public bool Remove(TKey key)
	{
		int index = GetIndex(key);
		if (index < 0)
		{
			return false;
		}

		keys.Remove(keys[index]);
		values.RemoveAt(index);
		return true;
	}

	public int Count { get { return keys.Count; }}

	public void Clear()
	{
		values.Clear();
		keys.Clear();
	}

	private int GetIndex(TKey key)
	{
		return keys.IndexOf(key);
	}
}
