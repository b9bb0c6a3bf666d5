/*
 * Defines cache records that serialize to bytes. Two location records, one for a compiled assembly
 * (hash and path) and one for a project (path), share a base that stores mappings between XML
 * namespaces, prefixes and .NET namespaces. A qualified-name record links to its parent by key.
 * Each record reports its byte size, writes its fields after the base class's fields and parses
 * them back in the same order, so GetSize, WriteBytes and ParseBytes must change together.
 * QualifiedNamesRecord builds dotted names by walking its parents, which it fetches lazily from
 * its table.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using DevExpress.ZenmeRix.MetaData;

using CR_ImportNamespace.Caching;

namespace CR_ImportNamespace.CustomImplementation
{
	/// <summary>
	/// Location record for a compiled assembly: a hash byte array and a file path are serialized
	/// after the base namespace mapping data.
	/// </summary>
	public class AssemblyRecord : TypeLocationRecord
	{
		#region Properties

		public byte[] MD5Hash { get; set; }
		public string Path { get; set; }

		#endregion

		public override int GetSize()
		{
			// The extra 4 bytes are the Int32 length prefix written before the hash bytes; a
			// 16-byte hash adds 20 bytes plus the path's buffer size.
			return base.GetSize() + 4 + MD5Hash.Length + GetStringBufferSize(Path);
		}
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.WriteBytes(writer);
			// The length goes first so ParseBytes knows how many hash bytes to read back.
			writer.Write(MD5Hash.Length);
			writer.Write(MD5Hash, 0, MD5Hash.Length);
			writer.Write(Path);
		}
		protected override void ParseBytes(BinaryReader reader)
		{
			base.ParseBytes(reader);
			int length = reader.ReadInt32();
			MD5Hash = new byte[length];
			reader.Read(MD5Hash, 0, length);
			Path = reader.ReadString();
		}

		/// <summary>
		/// The reference name keeps the extension, so "C:\lib\Foo.dll" gives "Foo.dll".
		/// </summary>
		public override string ReferenceName { get { return System.IO.Path.GetFileName(Path); } }
		public override string ReferencePath { get { return Path; } }

		// Non-serializable
		public override IRecord CreateInstance() { return new AssemblyRecord(); }
	}

	/// <summary>
	/// Location record for a project, serialized as only its path after the base data.
	/// </summary>
	public class ProjectRecord : TypeLocationRecord
	{
		#region Properties

		public string Path { get; set; }

		#endregion

		public override int GetSize()
		{
			return base.GetSize() + GetStringBufferSize(Path);
		}
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.WriteBytes(writer);
			writer.Write(Path);
		}
		protected override void ParseBytes(BinaryReader reader)
		{
			base.ParseBytes(reader);
			Path = reader.ReadString();
		}

		/// <summary>
		/// Unlike assemblies, the extension is dropped here, so "C:\src\App.csproj" gives "App".
		/// </summary>
		public override string ReferenceName { get { return System.IO.Path.GetFileNameWithoutExtension(Path); } }
		public override string ReferencePath { get { return Path; } }

		// Non-serializable
		public override IRecord CreateInstance() { return new ProjectRecord(); }
	}
	
	/// <summary>
	/// One element of a qualified name, either a namespace or a type, that points to its enclosing
	/// element through ParentKey and to a location record through LocationKey.
	/// </summary>
	public class QualifiedNamesRecord : CachedRecordBase
	{
		/// <summary>
		/// The value -1 marks a root element with no parent; any negative key ends the parent walk.
		/// </summary>
		private long _ParentKey = -1;
		private bool _IsNamespace;
		/// <summary>
		/// Holds the parent fetched from Table, filled on the first call to GetParentRecord.
		/// </summary>
		private QualifiedNamesRecord _ParentRecord;

		#region Properties

		public long LocationKey { get; set; }
		public long ParentKey { get { return _ParentKey; } set { _ParentKey = value; } }

		public bool IsNamespace { get { return _IsNamespace; } set { _IsNamespace = value; } }
		public string Name { get; set; }
		public Visibility Visibility { get; set; }

		#endregion

		public override int GetSize()
		{
			// Two Int64 keys (8 + 8), the IsNamespace bool (1) and Visibility as one byte (1),
			// followed by the name.
			return base.GetSize() + 8 + 8 + 1 + 1 + GetStringBufferSize(Name);
		}
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.WriteBytes(writer);
			writer.Write(LocationKey);
			writer.Write(ParentKey);
			writer.Write(IsNamespace);
			// Visibility is narrowed to a byte, so it round-trips only for values from 0 to 255.
			writer.Write((byte)Visibility);
			writer.Write(Name);
		}
		protected override void ParseBytes(BinaryReader reader)
		{
			base.ParseBytes(reader);
			LocationKey = reader.ReadInt64();
			ParentKey = reader.ReadInt64();
			IsNamespace = reader.ReadBoolean();
			Visibility = (Visibility)(reader.ReadByte());
			Name = reader.ReadString();
		}

		/// <summary>
		/// When includingNamespace is false, namespace elements return empty text and their dots
		/// are skipped. For namespace N, then type Outer, then type Inner, this gives
		/// "Outer.Inner", or "N.Outer.Inner" when includingNamespace is true.
		/// </summary>
		public string GetNameWithParent(bool includingNamespace)
		{
			if (!includingNamespace && IsNamespace)
				return string.Empty;

			if (ParentKey < 0)
				return Name;

			string parentName = GetParentRecord().GetNameWithParent(includingNamespace);
			return string.IsNullOrEmpty(parentName) ? Name : parentName + "." + Name;
		}
		/// <summary>
		/// Only the topmost record's name is returned, and only if that root is a namespace; a
		/// chain rooted at a type yields an empty string.
		/// </summary>
		public string GetNamespace()
		{
			if (ParentKey < 0)
				return IsNamespace ? Name : string.Empty;

			return GetParentRecord().GetNamespace();
		}

		public QualifiedNamesRecord GetParentRecord()
		{
			if (ParentKey < 0)
				return null;
			// The fetched parent is kept, so later name walks skip the table lookup.
			return _ParentRecord ?? (_ParentRecord = (QualifiedNamesRecord)Table.GetRecord(ParentKey));
		}
		
		/// <summary>
		/// Tag is neither written nor counted in GetSize, so it does not survive serialization.
		/// </summary>
		public object Tag { get; set; }

		// Non-serializable
		public override IRecord CreateInstance() { return new QualifiedNamesRecord(); }
	}

	/// <summary>
	/// Base for location records: each string is stored once in _Strings, and both tables hold the
	/// strings' hash codes rather than their text.
	/// </summary>
	public abstract class TypeLocationRecord : CachedRecordBase, ITypeLocationRecord
	{
		private HashSet<string> _Strings = new HashSet<string>();
		/// <summary>
		/// Maps an XML namespace's hash code to a List&lt;int&gt; of .NET namespace hash codes.
		/// </summary>
		private Hashtable _XmlnsDefs = new Hashtable();
		/// <summary>
		/// Maps a prefix's hash code to a List&lt;int&gt; of XML namespace hash codes.
		/// </summary>
		private Hashtable _XmlnsPrefixes = new Hashtable();

		/// <summary>
		/// The returned "index" is the string's hash code, not a position; adding a string already
		/// in the set leaves the set unchanged and gives the same code.
		/// </summary>
		private int RequestStringIndex(string str)
		{
			_Strings.Add(str);
			return str.GetHashCode();
		}
		/// <summary>
		/// Scans the whole set for a string whose hash code matches, and returns null if none does.
		/// </summary>
		private string RequestString(int strIndex)
		{
			foreach (string str in _Strings)
				if (str.GetHashCode() == strIndex)
					return str;
			return null;
		}
		private IEnumerable<string> RequestStrings(IEnumerable<int> strIndexes)
		{
			foreach (var strIndex in strIndexes)
				yield return RequestString(strIndex);
		}
		/// <summary>
		/// Creates the value list the first time a key is used; registering the same pair again
		/// appends the item code a second time.
		/// </summary>
		private void RegisterItem(Hashtable table, string key, string item)
		{
			int keyID = RequestStringIndex(key);
			List<int> list = table[keyID] as List<int>;
			if (list == null)
				table[keyID] = list = new List<int>();
			list.Add(RequestStringIndex(item));
		}
		/// <summary>
		/// Reverse lookup that yields every key whose value list contains the code, scanning the
		/// whole table.
		/// </summary>
		private IEnumerable<int> FindKeysforValue(Hashtable table, int value)
		{
			foreach (DictionaryEntry entry in table)
				if (((List<int>)entry.Value).Contains(value))
					yield return (int)entry.Key;
		}

		#region Size calculation

		private int GetStringsSize()
		{
			// The 4 bytes are the count prefix written by WriteStrings.
			int size = 4;
			foreach (string str in _Strings)
				size += GetStringBufferSize(str);
			return size;
		}
		private int GetHashtableSize(Hashtable table)
		{
			int size = 4;
			foreach (DictionaryEntry entry in table)
				size += GetEntrySize(entry);
			return size;
		}
		private int GetEntrySize(DictionaryEntry entry)
		{
			// Each entry takes a 4-byte key and a 4-byte count, then 4 bytes per value, so a key
			// with 3 values takes 20 bytes.
			int size = 8;
			List<int> values = entry.Value as List<int>;
			if (values == null)
				return size;
			return size + values.Count * 4;
		}

		#endregion

		#region Writing

		private void WriteStrings(BinaryWriter writer)
		{
			writer.Write(_Strings.Count);
			foreach (string str in _Strings)
				writer.Write(str);
		}
		private void WriteHashtable(Hashtable table, BinaryWriter writer)
		{
			writer.Write(table.Count);
			foreach (DictionaryEntry entry in table)
				WriteEntry(entry, writer);
		}
		private void WriteEntry(DictionaryEntry entry, BinaryWriter writer)
		{
			writer.Write((int)entry.Key);
			List<int> values = entry.Value as List<int>;
			// A missing or empty list is written as count 0 with no values.
			if (values == null || values.Count == 0)
			{
				writer.Write(0);
				return;
			}
			writer.Write(values.Count);
			foreach (int value in values)
				writer.Write(value);
		}

		#endregion

		#region Reading

		private void ReadStrings(BinaryReader reader)
		{
			// Replaces the set instead of adding to it, so parsing drops any strings held before.
			_Strings = new HashSet<string>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				_Strings.Add(reader.ReadString());
		}
		private Hashtable ReadHashtable(BinaryReader reader)
		{
			Hashtable table = new Hashtable();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				ReadEntry(table, reader);
			return table;
		}
		private void ReadEntry(Hashtable table, BinaryReader reader)
		{
			int key = reader.ReadInt32();
			int length = reader.ReadInt32();
			List<int> values = null;
			// A zero count is read back as null, not as an empty list.
			if (length > 0)
			{
				values = new List<int>(length);
				for (int i = 0; i < length; i++)
					values.Add(reader.ReadInt32());
			}
			table.Add(key, values);
		}

		#endregion

		public void RegisterXmlnsDef(string xmlns, string dotNetNs)
		{
			RegisterItem(_XmlnsDefs, xmlns, dotNetNs);
		}
		public void RegisterXmlnsPrefix(string prefix, string xmlns)
		{
			RegisterItem(_XmlnsPrefixes, prefix, xmlns);
		}
		/// <summary>
		/// Pairs each XML namespace registered for dotNetNs with the first prefix registered for
		/// that namespace; with no prefix, FirstOrDefault gives 0 and that code is looked up.
		/// Looking up dotNetNs also adds it to _Strings, which raises the next GetSize even when
		/// nothing matches.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> GetXmlns(string dotNetNs)
		{
			int dotNetNsIndex = RequestStringIndex(dotNetNs);
			foreach (int xmlnsIndex in FindKeysforValue(_XmlnsDefs, dotNetNsIndex))
			{
				IEnumerable<int> prefixIndexes = FindKeysforValue(_XmlnsPrefixes, xmlnsIndex);
				yield return new KeyValuePair<string, string>(RequestString(xmlnsIndex), RequestString(prefixIndexes.FirstOrDefault()));
			}
		}

		public override int GetSize()
		{
			return base.GetSize() + GetStringsSize() + GetHashtableSize(_XmlnsDefs) + GetHashtableSize(_XmlnsPrefixes);
		}
		/// <summary>
		/// Writes the base data, then the strings, then the definitions, then the prefixes;
		/// ParseBytes reads them back in this same order.
		/// </summary>
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.WriteBytes(writer);
			WriteStrings(writer);
			WriteHashtable(_XmlnsDefs, writer);
			WriteHashtable(_XmlnsPrefixes, writer);
		}
		protected override void ParseBytes(BinaryReader reader)
		{
			base.ParseBytes(reader);
			ReadStrings(reader);
			_XmlnsDefs = ReadHashtable(reader);
			_XmlnsPrefixes = ReadHashtable(reader);
		}

		public abstract string ReferenceName { get; }
		public abstract string ReferencePath { get; }
	}
}
