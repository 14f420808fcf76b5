/*
 * Wraps one parsed JSON value and gives typed access to its fields. Init keeps the raw object in
 * origin and, when it is a string-keyed dictionary, the same object in hashTable, which every
 * lookup reads. Subclasses override Init, call the base first and then copy fields out with
 * getValue, getBool and Contains. CreateList turns a nested JSON array into a list of subclass
 * instances, and GetCodes parses a comma-separated field into numbers.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;

public class DataBase
{
	private object origin;

	/// <summary>
	/// Same object as origin, or null when origin is null or not a Dictionary&lt;string,
	/// object&gt;; the "as" cast never throws.
	/// </summary>
	private Dictionary<string, object> hashTable;

	public object data
	{
		get
		{
			return this.origin;
		}
	}

	public DataBase(object obj)
	{
		this.Init(obj);
	}

	public DataBase()
	{
	}

	public virtual void Init(object obj)
	{
		this.origin = obj;
		if (this.origin == null)
		{
			this.hashTable = null;
		}
		else
		{
			this.hashTable = (this.origin as Dictionary<string, object>);
		}
	}

	/// <summary>
	/// Unlike Contains, this does not check hashTable for null first.
	/// </summary>
	protected bool FindHashKey(string key)
	{
		return (!this.hashTable.ContainsKey(key)) ? false : true;
	}

	public T getValue<T>(string name)
	{
		T dictData = DataGetter.GetDictData<T>(this.hashTable, name);
		return dictData;
	}

	/// <summary>
	/// The field is read as a byte and any nonzero value gives true, so 0 gives false and 1 gives
	/// true.
	/// </summary>
	public bool getBool(string name)
	{
		byte value = this.getValue<byte>(name);
		return Convert.ToBoolean(value);
	}

	public bool Contains(string name)
	{
		return (this.hashTable != null) ? this.hashTable.ContainsKey(name) : false;
	}

	/// <summary>
	/// A missing key gives an empty list. A null array element adds a null entry so that positions
	/// match the source. When func is given it builds each item; otherwise a new T is made and Init
	/// is called on it.
	/// </summary>
	public List<T> CreateList<T>(string name, Func<object, T> func = null) where T : DataBase, new()
	{
		List<T> list = new List<T>();
		if (this.Contains(name))
		{
			List<object> list2 = this.getValue<List<object>>(name);
			for (int i = 0; i < list2.Count; i++)
			{
				T item = (T)((object)null);
				if (list2[i] != null)
				{
					if (func != null)
					{
						item = func(list2[i]);
					}
					else
					{
						item = Activator.CreateInstance<T>();
						item.Init(list2[i]);
					}
				}
				list.Add(item);
			}
		}
		return list;
	}

	public override string ToString()
	{
		return Json.Serialize(this.hashTable);
	}

	public List<uint> GetCodes(string column)
	{
		string value = this.getValue<string>(column);
		List<uint> result;
		// A null or empty field gives an empty list rather than one parse of an empty piece.
		if (value == string.Empty || value == null)
		{
			result = new List<uint>();
		}
		else
		{
			string[] array = value.Split(new char[]
			{
				','
			});
			List<uint> list = new List<uint>();
			foreach (string text in array)
			{
				uint item = 0u;
				// Pieces that fail to parse are dropped, so "3,x,7" gives [3, 7].
				if (uint.TryParse(text, out item))
				{
					list.Add(item);
				}
			}
			result = list;
		}
		return result;
	}
}
