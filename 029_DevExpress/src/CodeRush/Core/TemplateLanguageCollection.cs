/*
 * Maps string keys to TemplateCategoryCollection roots on top of NameObjectCollectionBase, and
 * loads and saves the whole map as one serialized object named "XTemplates.bin" in a
 * DecoupledStorage.
 */
using System;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace DevExpress.CodeRush.Core
{
	[Serializable, EditorBrowsable(EditorBrowsableState.Never)]
	public class TemplateLanguageCollection : NameObjectCollectionBase, ISerializable
	{
public				TemplateLanguageCollection()
		{
		}	
		/// <summary>
		/// Falls back to a new empty collection when the stored object is missing or of another
		/// type, so callers always get an instance.
		/// </summary>
		public static TemplateLanguageCollection CreateFromStorage(DecoupledStorage aStorage)
		{
			object obj = aStorage.LoadSerialized("XTemplates.bin");
			if (obj is TemplateLanguageCollection)
				return obj as TemplateLanguageCollection;
			else
				return new TemplateLanguageCollection();
		}
		public				void Save(DecoupledStorage aStorage)
		{
			aStorage.SaveSerialized(this, "XTemplates.bin");
		}
		public				TemplateCategoryCollection this[int index]
		{
			get
			{
				return BaseGet(index) as TemplateCategoryCollection;
			}
		}
		/// <summary>
		/// Returns null for an unknown key; keys compare case-insensitively by default, and when a
		/// key is duplicated the first entry is returned.
		/// </summary>
		public				TemplateCategoryCollection this[string key]
		{
			get
			{
				return BaseGet(key) as TemplateCategoryCollection;
			}
		}
		public				string[] AllKeys
		{
			get
			{
				return BaseGetAllKeys();
			}
		}
		public				TemplateCategoryCollection[] AllValues
		{
			get
			{
				return BaseGetAllValues(typeof(TemplateCategoryCollection)) as TemplateCategoryCollection[];
			}
		}
		public				bool HasKeys
		{
			get
			{
				return BaseHasKeys();
			}
		}
		/// <summary>
		/// BaseAdd does not replace an existing key; it adds another entry under the same key.
		/// </summary>
		public				void Add(string key, TemplateCategoryCollection value)
		{
			BaseAdd(key, value);
		}
		public				void Remove(string key)
		{
			BaseRemove(key);
		}
		public				void Remove(int index)
		{
			BaseRemoveAt(index);
		}
		public				void Clear()
		{
			BaseClear();
		}
		/// <summary>
		/// Lets the base class restore its entries during deserialization.
		/// </summary>
		public				TemplateLanguageCollection(SerializationInfo info, StreamingContext context) 
									: base(info, context)
		{
		}
	}
}
