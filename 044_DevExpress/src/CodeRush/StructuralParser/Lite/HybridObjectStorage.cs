using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A table of objects keyed by name (full names of symbols, namespaces, types) that answers both
	/// case-sensitive lookups (C#) and case-insensitive ones (Visual Basic). The keys are stored as
	/// given; the case-insensitive index is built on the first such lookup and kept up to date by
	/// Add. Where several keys differ only in case, a case-insensitive lookup finds one of them.
	/// </summary>
	public partial class HybridObjectStorage : Hashtable
	{
		Dictionary<string, object> _IgnoreCaseKeys;

		public HybridObjectStorage()
			: base(StringComparer.Ordinal)
		{
		}

		Dictionary<string, object> IgnoreCaseKeys
		{
			get
			{
				if (_IgnoreCaseKeys == null)
				{
					Dictionary<string, object> keys = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					foreach (object key in Keys)
					{
						string name = key as string;
						if (name != null && !keys.ContainsKey(name))
							keys.Add(name, key);
					}
					_IgnoreCaseKeys = keys;
				}
				return _IgnoreCaseKeys;
			}
		}

		public override void Add(object key, object value)
		{
			base.Add(key, value);
			string name = key as string;
			if (_IgnoreCaseKeys != null && name != null && !_IgnoreCaseKeys.ContainsKey(name))
				_IgnoreCaseKeys.Add(name, key);
		}
		public override object this[object key]
		{
			get { return base[key]; }
			set
			{
				bool isNew = !ContainsKey(key);
				base[key] = value;
				string name = key as string;
				if (isNew && _IgnoreCaseKeys != null && name != null && !_IgnoreCaseKeys.ContainsKey(name))
					_IgnoreCaseKeys.Add(name, key);
			}
		}
		public override void Remove(object key)
		{
			base.Remove(key);
			_IgnoreCaseKeys = null;
		}
		public override void Clear()
		{
			base.Clear();
			_IgnoreCaseKeys = null;
		}

		/// <summary>The object stored under <paramref name="key"/>, or null; with <paramref name="ignoreCase"/> the key's case does not count.</summary>
		public object Get(string key, bool ignoreCase)
		{
			if (key == null)
				return null;
			object value = base[key];
			if (value != null || !ignoreCase)
				return value;
			object storedKey;
			if (IgnoreCaseKeys.TryGetValue(key, out storedKey))
				return base[storedKey];
			return null;
		}
		public bool Contains(string key, bool ignoreCase)
		{
			if (key == null)
				return false;
			if (ContainsKey(key))
				return true;
			return ignoreCase && IgnoreCaseKeys.ContainsKey(key);
		}
		/// <summary>A copy of the stored objects, safe to walk while the table changes.</summary>
		public object[] GetValues()
		{
			object[] values = new object[Count];
			Values.CopyTo(values, 0);
			return values;
		}
		/// <summary>The stored names; without <paramref name="caseSensitive"/>, names that differ only in case are listed once.</summary>
		public string[] GetAllNames(bool caseSensitive)
		{
			List<string> names = new List<string>(Count);
			HashSet<string> seen = caseSensitive ? null : new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (object key in Keys)
			{
				string name = key as string;
				if (name == null)
					continue;
				if (seen != null && !seen.Add(name))
					continue;
				names.Add(name);
			}
			return names.ToArray();
		}
	}
}
