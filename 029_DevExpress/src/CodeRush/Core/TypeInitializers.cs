/*
 * Stores a list of initializer strings for each type name and saves them to and loads them from
 * DecoupledStorage sections. TypeInitializersCollection holds these entries together with three
 * header flags and a language ID. Next to the entries it keeps a list of resolved type elements,
 * so Contains can match a type by its resolved element as well as by exact name. Load reads the
 * header and then each "Type<i>" section; Save clears the storage and writes the same layout back.
 * Types are resolved through the language's element builder and the source tree resolver, so
 * nothing resolves until a language ID is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix;

namespace DevExpress.CodeRush.Core
{
	public class TypeInitializers
	{
		private string _Name = string.Empty;
		private List<string> _Initializers = new List<string>();

		private void Clear()
		{
			this._Name = string.Empty;
			this._Initializers.Clear();
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public List<string> Initializers
		{
			get { return _Initializers; }
		}

		/// <summary>
		/// Replaces the current contents: Clear runs first, then Name and Initializers_Count are
		/// read, and each Initializer_&lt;i&gt; from 0 to count-1 is appended as read, empty
		/// strings included.
		/// </summary>
		public void LoadFromStorage(DecoupledStorage storage, string section)
		{
			Clear();
			_Name = storage.ReadString(section, "Name");
			int count = storage.ReadInt32(section, "Initializers_Count");
			for (int i = 0; i < count; i++)
				_Initializers.Add(storage.ReadString(section, "Initializer_" + i.ToString()));
		}

		public void SaveToStorage(DecoupledStorage storage, string section)
		{
			storage.WriteString(section, "Name", _Name);
			// Null or empty initializers are dropped before writing, and the count is taken after
			// filtering, so the indices stay contiguous. For example, ["a", "", "b"] is written as
			// count 2, with Initializer_0 = a and Initializer_1 = b.
			List<string> initializers = _Initializers.FindAll(delegate(string s) { return !string.IsNullOrEmpty(s); });
			storage.WriteInt32(section, "Initializers_Count", initializers.Count);
			for (int i = 0; i < initializers.Count; i++)
				storage.WriteString(section, "Initializer_" + i.ToString(), initializers[i]);
		}

		public override string ToString()
		{
			return _Name;
		}

		/// <summary>
		/// Null or empty strings are ignored, and duplicates are appended.
		/// </summary>
		public void Add(string initializer)
		{
			if (string.IsNullOrEmpty(initializer))
				return;
			Initializers.Add(initializer);
		}

		public void Remove(string initializer)
		{
			if (string.IsNullOrEmpty(initializer))
				return;
			// Only the first matching occurrence is removed, as List<T>.Remove does.
			Initializers.Remove(initializer);
		}

		public bool Contains(string initializer)
		{
			if (string.IsNullOrEmpty(initializer))
				return false;
			return Initializers.Contains(initializer);
		}

		public static TypeInitializers FromStorage(DecoupledStorage storage, string section)
		{
			TypeInitializers result = new TypeInitializers();
			result.LoadFromStorage(storage, section);
			return result;
		}
	}

	public class TypeInitializersCollection : System.Collections.CollectionBase, IStorable
	{
		#region Constants
		private const string STR_Header = "Header";
		private const string STR_Count = "Count";
		private const string STR_Type = "Type";
		private const string STR_UseTypeInitializers = "UseTypeInitializers";
		private const string STR_AddConstructorsInitializers = "AddConstructorsInitializers";
		private const string STR_AddDescendantInitializers = "AddDescendantInitializers";
		private const bool DEFAULT_UseTypeInitializers = false;
		private const bool DEFAULT_AddConstructorsInitializers = false;
		private const bool DEFAULT_AddDescendantInitializers = false;
		#endregion

		private bool _UseTypeInitializers;
		private bool _AddConstructorsInitializers;
		private bool _AddDescendantInitializers;
		private string _LanguageID;

		/// <summary>
		/// Holds the resolved types of entries whose names resolved when they were added. It does
		/// not line up with the entries by index, because a name that fails to resolve adds nothing
		/// here.
		/// </summary>
		private List<ITypeElement> _TypeElements = new List<ITypeElement>();

		public TypeInitializersCollection()
		{
		}

		public TypeInitializersCollection(DecoupledStorage storage)
		{
			Load(storage);
		}

		private ITypeElement GetTypeElement(string name)
		{
			// Without a language ID there is no builder, so every name resolves to null.
			if (string.IsNullOrEmpty(_LanguageID))
				return null;
			ElementBuilder builder = CodeRush.Language.GetElementBuilder(_LanguageID);
			if (builder == null)
				return null;
			TypeReferenceExpression typeReferece = builder.BuildTypeReference(name);
			// The as cast gives null when the resolver returns something that is not a type
			// element.
			return ParserServices.SourceTreeResolver.ResolveType(typeReferece) as ITypeElement;
		}

		private TypeInitializers GetTypeInitializersByName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			for (int i = 0; i < Count; i++)
			{
				// Names are compared as exact, case-sensitive strings, and if a name repeats the
				// first match wins.
				if (this[i].Name == name)
					return this[i];
			}
			return null;
		}

		public bool UseTypeInitializers
		{
			get { return _UseTypeInitializers; }
			set
			{
				if (_UseTypeInitializers == value)
					return;
				_UseTypeInitializers = value;
			}
		}

		public bool AddConstructorsInitializers
		{
			get { return _AddConstructorsInitializers; }
			set
			{
				if (_AddConstructorsInitializers == value)
					return;
				_AddConstructorsInitializers = value;
			}
		}

		public bool AddDescendantInitializers
		{
			get { return _AddDescendantInitializers; }
			set
			{
				if (_AddDescendantInitializers == value)
					return;
				_AddDescendantInitializers = value;
			}
		}

		public string LanguageID
		{
			get { return _LanguageID; }
			set
			{
				if (_LanguageID == value)
					return;
				_LanguageID = value;
			}
		}

		public int Add(TypeInitializers value)
		{
			if (value == null)
				return -1;
			int result = List.Add(value);
			// Resolution uses the language ID current at the time of the call. An entry added
			// before LanguageID is set stays unresolved until a Remove rebuilds the list.
			ITypeElement typeElement = GetTypeElement(value.Name);
			if (typeElement != null)
				_TypeElements.Add(typeElement);
			return result;
		}

		public void Remove(TypeInitializers value)
		{
			List.Remove(value);
			// The resolved list is rebuilt from the remaining entries because it doesn't line up
			// with them by index, so the removed entry's element can't be found directly.
			_TypeElements.Clear();
			for (int i = Count, j = 0; j < i; j++)
			{
				ITypeElement typeElement = GetTypeElement(this[j].Name);
				if (typeElement != null)
					_TypeElements.Add(typeElement);
			}
		}

		public bool Contains(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return false;
			// An exact name match is tried first. The resolve step then lets a differently written
			// name match an entry if both resolve to the same element object.
			TypeInitializers typeInitializers = GetTypeInitializersByName(typeName);
			if (typeInitializers != null)
				return true;
			ITypeElement typeElement = GetTypeElement(typeName);
			if (typeElement == null)
				return false;
			for (int i = _TypeElements.Count, j = 0; j < i; j++)
				if (_TypeElements[j] == typeElement)
					return true;
			return false;
		}

		public TypeInitializers GetTypeInitializers(TypeReferenceExpression typeReference)
		{
			if (typeReference == null)
				return null;
			// The full signature is tried before the plain name, so an entry stored under either
			// form is found.
			TypeInitializers result = GetTypeInitializersByName(typeReference.FullSignature);
			if (result != null)
				return result;
			return GetTypeInitializersByName(typeReference.Name);
		}

		public TypeInitializers this[int index]
		{
			get { return (TypeInitializers)List[index]; }
		}

		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			// Clear comes from CollectionBase and empties only the entries, so the resolved list
			// is emptied separately.
			Clear();
			_TypeElements.Clear();
			// The language ID is read from storage before any Add, so the entries loaded below are
			// resolved in that language.
			_LanguageID = storage.LanguageID;
			_UseTypeInitializers = storage.ReadBoolean(STR_Header, STR_UseTypeInitializers, DEFAULT_UseTypeInitializers);
			_AddConstructorsInitializers = storage.ReadBoolean(STR_Header, STR_AddConstructorsInitializers, DEFAULT_AddConstructorsInitializers);
			_AddDescendantInitializers = storage.ReadBoolean(STR_Header, STR_AddDescendantInitializers, DEFAULT_AddDescendantInitializers);
			// If the count is missing, the default is Count, which is 0 after Clear, so storage
			// without a header loads no entries.
			int count = storage.ReadInt32(STR_Header, STR_Count, Count);
			for (int i = 0; i < count; i++)
				Add(TypeInitializers.FromStorage(storage, STR_Type + i.ToString()));
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			// Storage is cleared before writing, so no Type sections from an earlier, longer save
			// remain alongside the new ones.
			storage.Clear();
			// The language ID is not written; Load takes it from storage.LanguageID instead.
			storage.WriteBoolean(STR_Header, STR_UseTypeInitializers, _UseTypeInitializers);
			storage.WriteBoolean(STR_Header, STR_AddConstructorsInitializers, _AddConstructorsInitializers);
			storage.WriteBoolean(STR_Header, STR_AddDescendantInitializers, _AddDescendantInitializers);
			storage.WriteInt32(STR_Header, STR_Count, Count);
			for (int i = 0; i < Count; i++)
				this[i].SaveToStorage(storage, STR_Type + i.ToString());
		}
	}

	/// <summary>
	/// Each provider derives from this and returns the initializers for a type reference in a given
	/// language through the event args.
	/// </summary>
	public abstract class TypeInitializersProviderBase : ProviderBase
	{
		[Browsable(false)]
		public abstract GetTypeInitializersEventArgs OnGetTypeInitializers(TypeReferenceExpression type, string languageID);
	}
}
