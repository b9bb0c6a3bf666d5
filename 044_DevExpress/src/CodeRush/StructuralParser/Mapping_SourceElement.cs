/*
 * Dictionaries keyed by IElement, each backed by a Hashtable that
 * DictionaryFactory.CreateAdaptiveHash creates. The abstract base sends the untyped IDictionary
 * calls to typed Remove, Contains and Add, and every other member passes straight to the table.
 * Each subclass defines Add: ReferenceDeclarationMapping keeps one value per key, and
 * DeclarationReferencesMapping gathers all values for a key into an IElementCollection. Null keys
 * are dropped instead of being stored.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	public abstract class MappingBase : IDictionary {
		/// <summary>
		/// Backing store: all members read or write it directly, and none of them copies it.
		/// </summary>
		private Hashtable _Mapping;
		public MappingBase() {
			_Mapping = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
		}
		#region IDictionary Members
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		/// <summary>
		/// A key or value that is not an IElement fails at the cast with InvalidCastException
		/// before any entry is stored.
		/// </summary>
		void IDictionary.Add(object key, object value) {
			Add((IElement)key, (IElement)value);
		}
		void IDictionary.Remove(object key) {
			Remove((IElement)key);
		}
		bool IDictionary.Contains(object key) {
			return Contains((IElement)key);
		}
		/// <summary>
		/// The setter goes through SetValue rather than the subclass Add, so in
		/// DeclarationReferencesMapping it replaces the stored entry instead of appending to its
		/// collection.
		/// </summary>
		object IDictionary.this[object key] {
			get { return GetValue(key); }
			set { SetValue(key, value); }
		}
		#endregion
		protected object GetValue(object key) {
			return _Mapping[key];
		}
		/// <summary>
		/// A null key is ignored, so callers can pass unresolved elements without checking them
		/// first.
		/// </summary>
		protected void SetValue(object key, object value) {
			if (key == null)
				return;
			_Mapping[key] = value;
		}
		public void Remove(IElement key) {
			_Mapping.Remove(key);
		}
		public bool Contains(IElement key) {
			return _Mapping.Contains(key);
		}
		public IDictionaryEnumerator GetEnumerator() {
			return _Mapping.GetEnumerator();
		}
		public void Clear() {
			_Mapping.Clear();
		}
		public void CopyTo(Array array, int index) {
			_Mapping.CopyTo(array, index);
		}
		public int Count { get { return _Mapping.Count; } }
		public ICollection Values { get { return _Mapping.Values; } }
		public ICollection Keys { get { return _Mapping.Keys; } }
		public bool IsReadOnly { get { return _Mapping.IsReadOnly; } }
		public bool IsFixedSize { get { return _Mapping.IsFixedSize; } }
		public bool IsSynchronized { get { return _Mapping.IsSynchronized; } }
		public object SyncRoot { get { return _Mapping.SyncRoot; } }
		/// <summary>
		/// Subclasses decide whether a repeated key overwrites its entry or accumulates values.
		/// </summary>
		public abstract void Add(IElement key, IElement value);
	}
	public class ReferenceDeclarationMapping : MappingBase {
		public ReferenceDeclarationMapping()
			: base() {
		}
		/// <summary>
		/// Adding an existing key overwrites its value, so the last Add wins. A null value is still
		/// stored, so Contains(key) becomes true while this[key] returns null.
		/// </summary>
		public override void Add(IElement key, IElement value) {
			if (key == null)
				return;
			this[key] = value;
		}
		public IElement this[IElement key] {
			get { return (IElement)GetValue(key); }
			set { SetValue(key, value); }
		}
	}
	public class DeclarationReferencesMapping : MappingBase {
		public DeclarationReferencesMapping()
			: base() {
		}
		/// <summary>
		/// Example: Add(D, R1) then Add(D, R2) leaves this[D] holding R1 and R2 in that order.
		/// Add(D, null) creates an empty collection for D and adds nothing to it.
		/// </summary>
		public override void Add(IElement key, IElement value) {
			if (key == null)
				return;
			IElementCollection references = this[key];
			if (references == null) {
				references = new IElementCollection();
				this[key] = references;
			}
			if (value != null)
				references.Add(value);
		}
		public IElementCollection this[IElement key] {
			get { return (IElementCollection)GetValue(key); }
			set { SetValue(key, value); }
		}
	}
}
