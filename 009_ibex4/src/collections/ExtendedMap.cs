/*
 * Wraps Dictionary so that reading a missing key yields default(V) instead of throwing, and adds
 * lowercase helpers; get and getString also throw IbexException when the stored value is not of
 * the expected type.
 */
using ibex4.exceptions;
using ibex4.logging;
using System.Collections.Generic;

namespace ibex4.collections;

internal class ExtendedMap<K, V> : Dictionary<K, V>
{
	public ExtendedMap()
	{
	}

	public ExtendedMap(ExtendedMap<K, V> other)
		: base(other)
	{
	}

	/// <summary>
	/// The indexer hides the base one, so the missing-key default applies only when the map is
	/// accessed through the ExtendedMap type; through Dictionary the base indexer still throws
	/// KeyNotFoundException.
	/// </summary>
	public new V this[K key]
	{
		get
		{
			if (ContainsKey(key))
			{
				return base[key];
			}
			return default(V);
		}
		set
		{
			base[key] = value;
		}
	}

	public bool empty()
	{
		return Count == 0;
	}

	public int size()
	{
		return Count;
	}

	public void remove(K key)
	{
		Remove(key);
	}

	public object getObject(K key)
	{
		return this[key];
	}

	public V get(K key)
	{
		object obj = this[key];
		if (obj == null)
		{
			return default(V);
		}
		if (obj is V)
		{
			return (V)obj;
		}
		throw new IbexException("map error");
	}

	/// <summary>
	/// Returns null for a missing key or null value and throws if the value is not a string.
	/// </summary>
	public string getString(K key)
	{
		object obj = this[key];
		if (obj == null)
		{
			return null;
		}
		if (obj is string)
		{
			return (string)obj;
		}
		throw new IbexException("map error");
	}

	public void setObject(K key, V value)
	{
		this[key] = value;
	}

	public void setString(K key, V value)
	{
		this[key] = value;
	}

	/// <summary>
	/// Treats a null map the same as one with no entries.
	/// </summary>
	public static bool empty(ExtendedMap<K, V> map)
	{
		if (map == null)
		{
			return true;
		}
		if (map.Count < 1)
		{
			return true;
		}
		return false;
	}
}
