/*
 * Stores tag-prefix registrations, each with a name, assembly, namespace, source path and tag
 * name. A case-insensitive dictionary groups them into lists keyed by each entry's Name. The
 * dictionary writes itself as a count of lists followed by each list's own count and string
 * fields, using SourceCacheManager's string helpers. Reading rebuilds the groups from each entry's
 * Name, not from the keys that were written. Lists also turn their entries into NamespaceInfo
 * items.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using DevExpress.CodeRush.Common;
	public class TagPrefixInfo {
		string _Name;
		string _Assembly;
		string _Namespace;
		string _Src;
		string _TagName;
		/// <summary>
		/// Carries only the namespace and assembly; Name, Src and TagName are not part of the
		/// result.
		/// </summary>
		internal DevExpress.CodeRush.Common.Collections.NamespaceInfo CreateNamespaceInfo() {
			return new DevExpress.CodeRush.Common.Collections.NamespaceInfo(_Namespace, _Assembly);
		}

		public string Name { get { return _Name; } set { _Name = value; } }
		public string Assembly { get { return _Assembly; } set { _Assembly = value; } }
		public string Namespace { get { return _Namespace; } set { _Namespace = value; } }
		/// <summary>
		/// True only when Src is neither null nor empty.
		/// </summary>
		public bool HasSrcValue { get { return !String.IsNullOrEmpty(Src); } }
		public string Src { get { return _Src; } set { _Src = value; } }
		public string TagName { get { return _TagName;} set { _TagName = value;}}
	}
	public class TagPrefixInfoDictionary : Dictionary<string,TagPrefixInfoList> {  // Dictionary must be case insensitive
		/// <summary>
		/// With OrdinalIgnoreCase, keys such as uc and UC share one list.
		/// </summary>
		public TagPrefixInfoDictionary() : base(StringComparer.OrdinalIgnoreCase) { }
		/// <summary>
		/// A null entry is ignored. The key is the entry's Name, and duplicate entries are appended
		/// rather than replaced.
		/// </summary>
		public void AddTagPrefix(TagPrefixInfo tagPrefix) {
			if (tagPrefix == null)
				return;
			TagPrefixInfoList list = null;
			if (this.ContainsKey(tagPrefix.Name)) {
				list = this[tagPrefix.Name];
			}
			else {
				list = new TagPrefixInfoList();
				this.Add(tagPrefix.Name, list);
			}
			list.Add(tagPrefix);
		}
		/// <summary>
		/// Null or empty source lists are skipped. Entries are copied into this dictionary's own
		/// list for the key, so the source list objects are not shared.
		/// </summary>
		public void AddTagPrefixes(TagPrefixInfoDictionary tagPrefixes) {
			if (tagPrefixes == null) 
				return;
			foreach (KeyValuePair<string,TagPrefixInfoList> pair in tagPrefixes){
				if (pair.Value == null || pair.Value.Count == 0)
					continue;
				TagPrefixInfoList list = null;
				if (this.ContainsKey(pair.Key)) {
					list = this[pair.Key];
				}
				else {
					list = new TagPrefixInfoList();
					this.Add(pair.Key, list);
				}
				list.AddRange(pair.Value);
			}
		}
		public void AddTagPrefixes(TagPrefixInfoList tagPrefixes) {
			if (tagPrefixes == null || tagPrefixes.Count == 0) 
				return;
			foreach (TagPrefixInfo info in tagPrefixes) {
				this.AddTagPrefix(info);
			}
		}
		/// <summary>
		/// Clears the dictionary first. An empty list written with count 0 adds no key on reading,
		/// so {a: [], b: [x]} writes count 2 and reads back with only b.
		/// </summary>
		public void Read(BinaryReader reader) {
			Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				TagPrefixInfoList list = new TagPrefixInfoList();
				list.Read(reader);
				AddTagPrefixes(list);
			}
		}
		public void Write(BinaryWriter writer) {
			writer.Write(this.Count);
			foreach (KeyValuePair<string,TagPrefixInfoList> pair in this) {
				TagPrefixInfoList list = pair.Value;
				list.Write(writer);
			}
		}
	}
	public class TagPrefixInfoList : List<TagPrefixInfo> {
		/// <summary>
		/// Produces one NamespaceInfo per entry, in list order.
		/// </summary>
		internal List<DevExpress.CodeRush.Common.Collections.NamespaceInfo> CreateNamespaceInfoList() {
			List<DevExpress.CodeRush.Common.Collections.NamespaceInfo> list = new List<DevExpress.CodeRush.Common.Collections.NamespaceInfo>();
			foreach (TagPrefixInfo info in this) {
				DevExpress.CodeRush.Common.Collections.NamespaceInfo namespaceInfo = info.CreateNamespaceInfo();
				if (namespaceInfo != null) {
					list.Add(namespaceInfo);
				}
			}
			return list;
		}
		/// <summary>
		/// Returns the first entry whose TagName equals tagName ignoring case, using
		/// string.Compare, which is culture-sensitive. A null or empty tagName gives null.
		/// </summary>
		public TagPrefixInfo FindByTagName(string tagName) {
			if(String.IsNullOrEmpty(tagName))
				return null;
			foreach (TagPrefixInfo info in this) {
				if (string.Compare(info.TagName, tagName, true) == 0) {
					return info;
				}
			}
			return null;
		}
		/// <summary>
		/// Fields are read in the order Write stores them: Name, Namespace, Assembly, TagName, Src.
		/// Changing the order in one method without the other mixes up the fields.
		/// </summary>
		public void Read(BinaryReader reader) {
			Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				string name = SourceCacheManager.ReadString(reader);
				string ns = SourceCacheManager.ReadString(reader);
				string assembly = SourceCacheManager.ReadString(reader);
				string tagName = SourceCacheManager.ReadString(reader);
				string src = SourceCacheManager.ReadString(reader);
				TagPrefixInfo info = new TagPrefixInfo();
				info.Name = name;
				info.Namespace = ns;
				info.Assembly = assembly;
				info.TagName = tagName;
				info.Src = src;
				this.Add(info);
			}
		}
		public void Write(BinaryWriter writer) {
			writer.Write(this.Count);
			for (int i = 0; i < this.Count; i++) {
				TagPrefixInfo info = this[i];
				SourceCacheManager.WriteString(writer, info.Name);
				SourceCacheManager.WriteString(writer, info.Namespace);
				SourceCacheManager.WriteString(writer, info.Assembly);
				SourceCacheManager.WriteString(writer, info.TagName);
				SourceCacheManager.WriteString(writer, info.Src);
			}
		}
	}
}
