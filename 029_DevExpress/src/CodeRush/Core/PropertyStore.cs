/*
 * String name-value storage attached to plug-in extensions. PropertyValue pairs a name with a
 * value for queries. PropertyStore keeps names in a SortedList, so Names come back in sorted key
 * order. Add rejects duplicates, while the indexer overwrites freely and reads a missing name as
 * an empty string.
 */
using System;
using System.Security.Permissions;
using System.Collections;

namespace DevExpress.CodeRush.Core {
	public struct PropertyValue {
		public readonly string Name;
		public readonly string Value;
		public PropertyValue(string name, string value) {
			Name = name;
			Value = value;
		}
		public override string ToString() {
			// Doubled braces are literal, so ("Lang", "CSharp") prints as "{Lang : CSharp}".
			return String.Format("{{{0} : {1}}}", Name, Value);
		}
	}

	public class PropertyStore : ICloneable {
		SortedList _Properties = new SortedList();
		public void Add(string name, string value) {
			if (name == null) throw new ArgumentNullException("name");
			if (name.Length == 0) throw new ArgumentException("Argument cannot be an empty string.", "name");
			if (_Properties.ContainsKey(name)) throw new InvalidOperationException(string.Format("PropertyStore already contains a value for '{0}'", name));
			string str = value;
			// Null values are stored as empty strings, so entries made through Add never read back
			// as null.
			if (str == null) str = string.Empty;
				_Properties.Add(name, str);
		}
		public void Remove(string name) {
			if (name == null) throw new ArgumentNullException("name");
			if (name.Length == 0) throw new ArgumentException("Argument cannot be an empty string.", "name");
			// Removing an absent name is a no-op.
			if (_Properties.ContainsKey(name)) _Properties.Remove(name);
		}
		public string[] Names {
			get {
				string[] result = new string[_Properties.Count];
				_Properties.Keys.CopyTo(result, 0);
				return result;
			}
		}
		public string this[string name] {
			get {
				if (name == null) throw new ArgumentNullException("name");
				if (name.Length == 0) throw new ArgumentException("Argument cannot be an empty string.", "name");
				// Missing names read as empty rather than throwing, which HasPropertyValue relies
				// on for exact and partial matching.
				if (_Properties.ContainsKey(name) == false) return string.Empty;
				return (String)_Properties[name];
			}
			set {
				if (name == null) throw new ArgumentNullException("name");
				if (name.Length == 0) throw new ArgumentException("Argument cannot be an empty string.", "name");
				// Unlike Add, this overwrites existing entries and stores null as given.
				_Properties[name] = value;
			}
		}
		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}
		public PropertyStore Clone()
		{
			PropertyStore clone = new PropertyStore();
			foreach (string name in _Properties.Keys)
				clone.Add(name, (String)_Properties[name]);
			return clone;
		}
		#endregion
	}
}
