/*
 * Keeps values both in insertion order and by key: an ArrayList holds the values by position and a
 * Hashtable maps each key to its value. Add and Insert write to the Hashtable first, so a
 * duplicate key throws before the list changes. Lookups from a value back to its key scan the
 * Hashtable by reference, so RemoveAt and the index setter take linear time. Enumeration, Count
 * and ToArray follow list order, while Keys and Values come straight from the Hashtable in its own
 * order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

namespace ElmeLix
{
	public class HashList : ICollection
	{
		private ArrayList _ValueByIndex = new ArrayList();
		private Hashtable _ValueByKey = new Hashtable();

		/// <summary>
		/// Returns the first key whose stored value is the same reference, or null when none
		/// matches.
		/// </summary>
		private object KeyFromValue(object value)
		{
			foreach (DictionaryEntry entry in _ValueByKey) {
				if (entry.Value == value) {
					return entry.Key;
				}
			}

			return null;
		}
		internal object GetValueByKey(object key)
		{
			return _ValueByKey[key];
		}
		/// <summary>
		/// Returns the new value's position in the list.
		/// </summary>
		public int Add(object key, object value)
		{
			_ValueByKey.Add(key, value);
			return _ValueByIndex.Add(value);
		}
		public bool Contains(object value)
		{
			return _ValueByIndex.Contains(value);
		}
		public bool ContainsKey(object key)
		{
			return _ValueByKey.ContainsKey(key);
		}
		public void CopyTo(Array array)
		{
			CopyTo(array, 0);
		}
		public int IndexOf(object value)
		{
			return _ValueByIndex.IndexOf(value);
		}
		/// <summary>
		/// An unknown key yields a null value, so the result is -1 unless a null value is stored.
		/// </summary>
		public int IndexOfKey(object key)
		{
			object value = _ValueByKey[key];
			return IndexOf(value);
		}
		public void Insert(int index, object key, object value)
		{
			_ValueByKey.Add(key, value);
			_ValueByIndex.Insert(index, value);
		}
		/// <summary>
		/// The list drops the first element equal to the key's value, so when one value sits under
		/// several keys the earliest copy goes.
		/// </summary>
		public void Remove(object key)
		{
			object value = _ValueByKey[key];
			_ValueByIndex.Remove(value);
			_ValueByKey.Remove(key);
		}
		public void RemoveAt(int index)
		{
			object value = _ValueByIndex[index];
			_ValueByIndex.RemoveAt(index);
			_ValueByKey.Remove(KeyFromValue(value));
		}
		public object[] ToArray()
		{
			return _ValueByIndex.ToArray();
		}
		public Array ToArray(Type type)
		{
			return _ValueByIndex.ToArray(type);
		}
		#region Properties
		public int Count {
			[DebuggerStepThrough()]
			get {
				return _ValueByIndex.Count;
			}
		}
		public ICollection Keys {
			[DebuggerStepThrough()]
			get {
				return _ValueByKey.Keys;
			}
		}
		public ICollection Values {
			[DebuggerStepThrough()]
			get {
				return _ValueByKey.Values;
			}
		}
		/// <summary>
		/// Setting by position finds the old value's key with a reference scan, then rebinds that
		/// key and replaces the list slot.
		/// </summary>
		public object this[int index] {
			[DebuggerStepThrough()]
			get {
				return _ValueByIndex[index];
			}
			[DebuggerStepThrough()]
			set {
				object valueToReplace = _ValueByIndex[index];
				_ValueByKey[KeyFromValue(valueToReplace)] = value;
				_ValueByIndex[index] = value;
			}
		}
		public object this[object key] {
			[DebuggerStepThrough()]
			get {
				return _ValueByKey[key];
			}
			[DebuggerStepThrough()]
			set {
				// An unknown key is added at the end of the list.
				if (!_ValueByKey.ContainsKey(key)) {
					Add(key, value);
					return;
				}
				object valueToReplace = _ValueByKey[key];
				int objectIndex = _ValueByIndex.IndexOf(valueToReplace);
				_ValueByKey[key] = value;
				_ValueByIndex[objectIndex] = value;
			}
		}
		public void CopyTo(Array array, int index)
		{
			_ValueByIndex.CopyTo(array, index);
		}
		#endregion
		#region ICollection implementation
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool System.Collections.ICollection.IsSynchronized {
			get {
				return false;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		object System.Collections.ICollection.SyncRoot {
			get {
				return this;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new HashListEnumerator(this);
		}
		#endregion
		#region HashListEnumerator
		/// <summary>
		/// Walks the list by position through its indexer. The list itself serves as the sentinel
		/// for "no current element", so Current can tell not-started from finished by the index.
		/// </summary>
		private class HashListEnumerator : IEnumerator 
		{
			private HashList _List;
			private int _Index;
			private object _CurrentElement;

			public HashListEnumerator(HashList list)
			{
				this._List = list;
				this._Index = -1;
				this._CurrentElement = list;
			}

			public bool MoveNext()
			{
				if (_Index < _List.Count - 1) {
					_CurrentElement = _List[++_Index];
					return true;
				}

				_CurrentElement = _List;
				// Pinning the index at Count keeps later MoveNext calls returning false and makes
				// Current report that enumeration has ended.
				_Index = _List.Count;
				return false;
			}

			public void Reset()
			{
				this._CurrentElement = this._List;
				this._Index = -1;
			}

			public object Current {
				get {
					if (_CurrentElement != this._List) {
						return this._CurrentElement;
					} else if (this._Index == -1) {
						throw new System.InvalidOperationException("Enumeration has not started.");
					} else {
						throw new System.InvalidOperationException("Enumeration has ended.");
					}
				}
			}
		}
		#endregion
	}
}
