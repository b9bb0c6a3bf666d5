using System;
using System.Collections;

namespace ElmeLix
{
	/// <summary>
	/// Provides access to list of linked identifiers by keys and indeces
	/// </summary>
	public class HashList : ICollection
	{
		/// <summary>
		/// Values kept twice, in insertion order and by key; every change must update both.
		/// </summary>
		private ArrayList _ValueByIndex = new ArrayList();
		private Hashtable _ValueByKey = new Hashtable();

		/// <summary>
		/// Linear reverse lookup by reference; a value stored under two keys returns whichever
		/// entry the table yields first.
		/// </summary>
		private object KeyFromValue(object value)
		{
			foreach (DictionaryEntry entry in _ValueByKey)
				if (entry.Value == value)
					return entry.Key;

			return null;
		}

		/// <summary>
		/// Adds linked identifier to the list
		/// </summary>
		/// <param name="key">Link key in HashList</param>
		/// <param name="value">Linked identifier</param>
		/// <returns>Index of added link</returns>
		public int Add(object key, object value)
		{
			// The key is added first, so a duplicate key throws before the ordered list changes.
			_ValueByKey.Add(key, value);
			return _ValueByIndex.Add(value);
		}

		/// <summary>
		/// Checks if specific linked identifier is in HashList
		/// </summary>
		/// <param name="value">Linked identifier</param>
		/// <returns>True or false</returns>
		public bool Contains(object value)
		{
			return _ValueByIndex.Contains(value);
		}

		/// <summary>
		/// Checks if HashList contains linked identifier with specific key
		/// </summary>
		/// <param name="key">Key</param>
		/// <returns>Truw or false</returns>
		public bool ContainsKey(object key)
		{
			return _ValueByKey.ContainsKey(key);
		}

		/// <summary>
		/// Copies HashList to the specific array
		/// </summary>
		/// <param name="array">Destination array</param>
		public void CopyTo(Array array)
		{
			CopyTo(array, 0);
		}

		/// <summary>
		/// Returns index for specific linked identifier
		/// </summary>
		/// <param name="value">Linked identifier</param>
		/// <returns>Index</returns>
		public int IndexOf(object value)
		{
			return _ValueByIndex.IndexOf(value);
		}

		/// <summary>
		/// Returns for for linked identifier by specific key
		/// </summary>
		/// <param name="key">Key</param>
		/// <returns>Index</returns>
		public int IndexOfKey(object key)
		{
			// An unknown key gives a null value and so -1, unless null was stored.
			object value = _ValueByKey[key];
			return IndexOf(value);
		}

		/// <summary>
		/// Inserts linked identifier to specific position
		/// </summary>
		/// <param name="index">Position</param>
		/// <param name="key">Link key</param>
		/// <param name="value">Link</param>
		public void Insert(int index, object key, object value)
		{
			_ValueByKey.Add(key, value);
			_ValueByIndex.Insert(index, value);
		}

		/// <summary>
		/// Removes linked identifier with specific key
		/// </summary>
		/// <param name="key">Key</param>
		public void Remove(object key)
		{
			object value = _ValueByKey[key];
			// Removes the first equal value from the ordered list.
			_ValueByIndex.Remove(value);
			_ValueByKey.Remove(key);
		}

		/// <summary>
		/// Removes linked identifier with specific index
		/// </summary>
		/// <param name="index">Index</param>
		public void RemoveAt(int index)
		{
			object value = _ValueByIndex[index];
			_ValueByIndex.RemoveAt(index);
			_ValueByKey.Remove(KeyFromValue(value));
		}

		/// <summary>
		/// Copies HashList to array
		/// </summary>
		/// <returns>Copy of HashList</returns>
		public object[] ToArray()
		{
			return _ValueByIndex.ToArray();
		}

		/// <summary>
		/// Copies HashList to specific array
		/// </summary>
		/// <param name="type">Array type</param>
		/// <returns>Destination array</returns>
		public Array ToArray(Type type)
		{
			return _ValueByIndex.ToArray(type);
		}

		/// <summary>
		/// Number of identifiers
		/// </summary>
		public int Count
		{
			get
			{
				return _ValueByIndex.Count;
			}
		}

		/// <summary>
		/// Collection of all keys
		/// </summary>
		public ICollection Keys
		{
			get
			{
				return _ValueByKey.Keys;
			}
		}
		/// <summary>
		/// Collection of all identifiers
		/// </summary>
		public ICollection Values
		{
			get
			{
				// Values come from the hash table, so their order does not follow index order.
				return _ValueByKey.Values;
			}
		}

		/// <summary>
		/// Gets or sets linked identifier with specific index
		/// </summary>
		public object this[int index]
		{
			get
			{
				return _ValueByIndex[index];
			}
			set
			{
				object oldValue = _ValueByIndex[index];
				_ValueByKey[KeyFromValue(oldValue)] = value;
				_ValueByIndex[index] = value;
			}
		}

		/// <summary>
		/// Gets or sets linked identifier with specific key
		/// </summary>
		public object this[object key]
		{
			get
			{
				return _ValueByKey[key];
			}
			set
			{
				// An unknown key is added at the end of the list.
				if (!_ValueByKey.ContainsKey(key))
				{
					Add(key, value);
					return;
				}
				object oldValue = _ValueByKey[key];
				int index = _ValueByIndex.IndexOf(oldValue);
				_ValueByKey[key] = value;
				_ValueByIndex[index] = value;
			}
		}

		#region ICollection implementation

		public void CopyTo(System.Array array, int index) { _ValueByIndex.CopyTo(array, index); }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }

		#endregion

		/// <summary>
		/// Provides enumerator access to the list
		/// </summary>
		/// <returns>Enumerator</returns>
		public IEnumerator GetEnumerator()
		{
			return new HashListEnumerator(this);
		}

		class HashListEnumerator : IEnumerator
		{
			HashList _List;
			int _Index;
			object _CurrentElement;
			public HashListEnumerator(HashList list)
			{
				_List = list;
				_Index = -1;
				// The list itself marks before-start and after-end, so Current can tell them apart
				// by the index.
				_CurrentElement = list;
			}
			public bool MoveNext()
			{
				// The count is read every step; changes during enumeration are not detected.
				if (_Index < _List.Count - 1)
				{
					_CurrentElement = _List[++_Index];
					return true;
				}
				else
				{
					_CurrentElement = _List;
					_Index = _List.Count;
					return false;
				}
			}
			public void Reset()
			{
				_CurrentElement = _List;
				_Index = -1;
			}
			public Object Current
			{
				get
				{
					if (_CurrentElement == _List)
					{
						if (_Index == -1)
							throw new InvalidOperationException("Enumeration has not started.");
						else
							throw new InvalidOperationException("Enumeration has ended.");
					}
					return _CurrentElement;
				}
			}
		}
	}
}
