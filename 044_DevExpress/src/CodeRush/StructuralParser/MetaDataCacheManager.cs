/*
 * Stores assembly metadata and per-type member lists in a CacheFileSystem backed by two files
 * named after the storage path. WriteMetaDataAssembly writes the reference info, friend assembly
 * names, XML namespace and prefix maps, and root elements into a single entry in a fixed order.
 * ReadMetaDataAssembly reads them back in that same order, as do GetReader, ReadInfo and
 * ReadMetaDataAssemblyContent called in turn. Member lists go to separate entries keyed by each
 * type's full name. Most public calls record the access time first, and the file system can be
 * closed by ReleaseUnusedData and is reopened on the next access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.ZenmeRix;
namespace DevExpress.CodeRush.StructuralParser {
using DevExpress.ZenmeRix.IO;
	/// <summary>
	/// CanReleaseData and ReleaseUnusedData let a caller close the open file system once
	/// ReleaseInterval ticks pass without an access; any later public call reopens it through
	/// UpdateAccessInfo.
	/// </summary>
	internal class MetaDataCacheManager: IFileCacheProvider, IAccessTimeInfoCollector {
		public MetaDataCacheManager(string assemblyStoragePath) {
			this._AssemblyStoragePath = assemblyStoragePath;
			// The directory is created from the same string that InitializeFileSystem uses as a
			// file name prefix, so the data files sit beside that path, not inside it.
			FileUtilities.CreateDirectoryIfNecessary(assemblyStoragePath);
			InitializeFileSystem();
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
		}
		const string STR_WrongName = "Wrong";
		const string STR_AssemblyStorageFileName = "AssemblyData";
		CacheFileSystem _FileSystem;
		string _AssemblyStoragePath;
		void InitializeFileSystem() {
			// A null or empty path leaves _FileSystem null, and every read or write then returns
			// early or returns an empty result.
			if(string.IsNullOrEmpty(_AssemblyStoragePath))
				return;
			// The suffixes are appended straight onto the path, so "C:\cache\A" gives
			// "C:\cache\A_storage.dat" and "C:\cache\A_index.dat".
			string storageFile = _AssemblyStoragePath + "_storage.dat";
			string indexFile = _AssemblyStoragePath + "_index.dat";
			this._FileSystem = new CacheFileSystem(storageFile, indexFile);
		}
		void WriteInfo(BinaryWriter writer, AssemblyReferenceInfo info) {
			string path = info.Path;
			// A null path is written as an empty string, because BinaryWriter.Write(string) does
			// not accept null.
			if(path == null)
				path = string.Empty;
			writer.Write(path);
			writer.Write(info.LastFileSize);
			// The write time is stored as its ToString text, and ReadInfo turns it back into a
			// DateTime with DateTime.Parse.
			writer.Write(info.LastWriteTime.ToString());
		}
		void WriteFriendAssemblies(BinaryWriter writer, string[] friendAssemblyNames) {
			// A null array is written as a count of 0, so ReadFriendAssemblies returns an empty
			// array, not null.
			int len = 0;
			if(friendAssemblyNames != null)
				len = friendAssemblyNames.Length;
			writer.Write(len);
			for(int i = 0; i < len; i++) {
				string name = friendAssemblyNames[i];
				writer.Write(name);
			}
		}
		/// <summary>
		/// Returns false when nothing usable was written. A named parameter gets a presence flag
		/// before its value; an empty namespace is replaced by a marker string that the reader
		/// turns back into null.
		/// </summary>
		bool WriteXmlElement(BinaryWriter writer, string elementName, bool isNamedParam) {
			if(string.IsNullOrEmpty(elementName)) {
				if(isNamedParam) {
					writer.Write(false);
					return false;
				} else {
					writer.Write(STR_WrongName);
					return false;
				}
			}
			if(isNamedParam)
				writer.Write(true);
			writer.Write(elementName);
			return true;
		}
		void WriteXmlNamespaces(BinaryWriter writer, XmlNamespaces xmlNamespaces) {
			int len = 0;
			if(xmlNamespaces != null)
				len = xmlNamespaces.Count;
			writer.Write(len);
			// A null map still writes its count of 0, which the reader needs before it can stop.
			if(xmlNamespaces == null)
				return;
			IDictionaryEnumerator en = xmlNamespaces.GetEnumerator();
			while(en.MoveNext()) {
				string uri = en.Key as string;
				writer.Write(uri);
				IList<NamespaceInfo> list = en.Value as IList<NamespaceInfo>;
				// A URI whose value is not a NamespaceInfo list is written with 0 entries, so
				// ReadXmlNamespaces adds nothing for it and the URI is gone after a round trip.
				if(list == null) {
					writer.Write(0);
					continue;
				}
				int count = list.Count;
				writer.Write(count);
				for(int i = 0; i < count; i++) {
					NamespaceInfo info = list[i];
					WriteXmlElement(writer, info.NamespaceName, false);
					// The assembly name's presence flag is written after each namespace, marker
					// string or not, as the reader expects.
					WriteXmlElement(writer, info.AssemblyName, true);
				}
			}
		}
		void WriteXmlPrefixes(BinaryWriter writer, XmlPrefixes xmlPrefixes) {
			int len = 0;
			if(xmlPrefixes != null)
				len = xmlPrefixes.Count;
			writer.Write(len);
			if(xmlPrefixes == null)
				return;
			IDictionaryEnumerator en = xmlPrefixes.GetEnumerator();
			while(en.MoveNext()) {
				string prefix = en.Key as string;
				writer.Write(prefix);
				IList<string> nsl = en.Value as IList<string>;
				// As in WriteXmlNamespaces, a prefix with no string list is written with 0 entries
				// and leaves no trace when read back.
				if(nsl == null) {
					writer.Write(0);
					continue;
				}
				int count = nsl.Count;
				writer.Write(count);
				for(int i = 0; i < count; i++)
					writer.Write(nsl[i]);
			}
		}
		void WriteElements(LiteDataWriter writer, IElementCollection elements) {
			int count = (elements != null) ? elements.Count : 0;
			writer.Write(count);
			if(count == 0)
				return;
			// Each element is cast to LiteMetaDataElement, so the collection must hold only that
			// type for Write to be reached.
			foreach(IElement rootElement in elements) {
				LiteMetaDataElement rootLiteElement = rootElement as LiteMetaDataElement;
				rootLiteElement.Write(writer);
			}
		}
		string GetMemberStorageFileName(ICachedMemberType type) {
			return type.FullName;
		}
		void WriteRootElements(BinaryWriter writer, IElementCollection rootElements) {
			MemoryStream tempStream = new MemoryStream();
			BinaryWriter tempWriter = new CacheDataWriter(tempStream, new ElementStorageOptions(true));
			// The output is tempStream's bytes followed by elementStream's bytes. ReadRootElements
			// calls ReadTable before it reads the element count, so the two WriteTo calls must
			// stay in this order.
			using (MemoryStream elementStream = new MemoryStream()) {
				LiteDataWriter elementWriter = new LiteDataWriter(elementStream, tempWriter, new ElementStorageOptions(true));
				WriteElements(elementWriter, rootElements);
				elementWriter.WriteTable();
				Stream stream = writer.BaseStream;
				tempStream.WriteTo(stream);
				elementStream.WriteTo(stream);
				elementWriter.Flush();
			}
		}
		IElementCollection ReadRootElements(BinaryReader reader) {
			LiteDataReader liteReader = new LiteDataReader(reader.BaseStream, reader, new ElementStorageOptions(true));
			liteReader.ReadTable();
			return ReadElements(liteReader);
		}
		IElementCollection ReadElements(LiteDataReader reader) {
			IElementCollection result = new IElementCollection();
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++) {
				// Elements for which Read returns null are skipped, so the result can hold fewer
				// items than the stored count.
				IElement element = LiteMetaDataElement.Read(reader);
				if(element != null)
					result.Add(element);
			}
			return result;
		}
		public void WriteMetaDataAssembly(AssemblyReferenceInfo info, string[] friendAssemblyNames, XmlNamespaces xmlNamespaces, XmlPrefixes xmlPrefixes, IElementCollection rootElements) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			// With no file system the call only records the access time and writes nothing.
			if(this._FileSystem == null)
				return;
			MemoryStream dataStream2 = new MemoryStream();
			BinaryWriter writer1 = new CacheDataWriter(dataStream2, new ElementStorageOptions(true));
			WriteInfo(writer1, info);
			WriteFriendAssemblies(writer1, friendAssemblyNames);
			WriteXmlNamespaces(writer1, xmlNamespaces);
			WriteXmlPrefixes(writer1, xmlPrefixes);
			WriteRootElements(writer1, rootElements);
			writer1.Flush();
			// Writing leaves the stream at its end, so it is rewound before it is handed to the
			// file system.
			dataStream2.Seek(0, SeekOrigin.Begin);
			// All assembly data goes under one fixed, hashed entry name, while member lists use
			// the type's FullName as their entry name.
			this._FileSystem.Write(CacheUtils.GetHashedFileName(STR_AssemblyStorageFileName), dataStream2);
		}
		string[] ReadFriendAssemblies(BinaryReader reader) {
			int len = reader.ReadInt32();
			// The array is sized from the stored count, so a stream written by
			// WriteFriendAssemblies with a null array reads back as a zero-length array.
			string[] friendAssemblyNames = new string[len];
			for(int i = 0; i < len; i++) {
				string name = reader.ReadString();
				friendAssemblyNames[i] = name;
			}
			return friendAssemblyNames;
		}
		XmlNamespaces ReadXmlNamespaces(BinaryReader reader) {
			int count = reader.ReadInt32();
			XmlNamespaces xmlNamespaces = new XmlNamespaces();
			// A stored URI whose entry count is 0 never reaches Add, which matches how the writer
			// handles missing lists.
			for(int i = 0; i < count; i++) {
				string uri = reader.ReadString();
				int countNs = reader.ReadInt32();
				for(int j = 0; j < countNs; j++) {
					string assemblyName = null;
					string ns = ReadXmlNamespaceElement(reader, out assemblyName);
					xmlNamespaces.Add(uri, ns, assemblyName);
				}
			}
			return xmlNamespaces;
		}
		XmlPrefixes ReadXmlPrefixes(BinaryReader reader) {
			int count = reader.ReadInt32();
			XmlPrefixes xmlPrefixes = new XmlPrefixes();
			for(int i = 0; i < count; i++) {
				string prefix = reader.ReadString();
				int countNs = reader.ReadInt32();
				for(int j = 0; j < countNs; j++) {
					string nsl = reader.ReadString();
					xmlPrefixes.Add(prefix, nsl);
				}
			}
			return xmlPrefixes;
		}
		/// <summary>
		/// Reads one pair in the form that WriteXmlNamespaces writes it: a namespace string, then a
		/// presence flag, then the assembly name only if the flag is true.
		/// </summary>
		string ReadXmlNamespaceElement(BinaryReader reader, out string assemblyName) {
			assemblyName = null;
			string ns = ReadXmlNamespaceElement(reader);
			bool hasAssembly = reader.ReadBoolean();
			if(hasAssembly) {
				assemblyName = reader.ReadString();
			}
			return ns;
		}
		string ReadXmlNamespaceElement(BinaryReader reader) {
			string ns = reader.ReadString();
			// The "Wrong" marker that WriteXmlElement writes for an empty namespace is turned back
			// into null here.
			if(ns == STR_WrongName)
				return null;
			return ns;
		}
		/// <summary>
		/// The reader must be positioned just past the info fields, so this call follows ReadInfo
		/// on the same reader.
		/// </summary>
		public void ReadMetaDataAssemblyContent(BinaryReader reader, out string[] friendAssemblyNames, out XmlNamespaces xmlNamespaces, out XmlPrefixes xmlPrefixes, out IElementCollection rootElements) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			friendAssemblyNames = ReadFriendAssemblies(reader);
			xmlNamespaces = ReadXmlNamespaces(reader);
			xmlPrefixes = ReadXmlPrefixes(reader);
			rootElements = ReadRootElements(reader);
		}
		public BinaryReader GetReader() {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			BinaryReader reader = null;
			if(this._FileSystem == null)
				return reader;
			// Any stream that is not a MemoryStream, and any empty one, makes this return null,
			// just as a missing file system does.
			MemoryStream dataStream = this._FileSystem.Read(CacheUtils.GetHashedFileName(STR_AssemblyStorageFileName)) as MemoryStream;
			if(dataStream == null || dataStream.Length == 0)
				return reader;
			reader = new CacheDataReader(dataStream, new ElementStorageOptions(true));
			return reader;
		}
		public AssemblyReferenceInfo ReadInfo(BinaryReader reader) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			AssemblyReferenceInfo info = new AssemblyReferenceInfo();
			info.Path = reader.ReadString();
			info.LastFileSize = reader.ReadInt64();
			string date = reader.ReadString();
			info.LastWriteTime = DateTime.Parse(date);
			return info;
		}
		public void ReadMetaDataAssembly(out AssemblyReferenceInfo info, out string[] friendAssemblyNames, out XmlNamespaces xmlNamespaces, out XmlPrefixes xmlPrefixes, out IElementCollection rootElements) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			// The out values are set to null first, so a caller can check info for null when no
			// data was stored.
			info = null;
			friendAssemblyNames = null;
			xmlNamespaces = null;
			xmlPrefixes = null;
			rootElements = null;
			BinaryReader reader = GetReader();
			if(reader == null)
				return;
			info = ReadInfo(reader);
			ReadMetaDataAssemblyContent(reader, out friendAssemblyNames, out xmlNamespaces, out xmlPrefixes, out rootElements);
		}
		public void Close() {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			if(this._FileSystem != null) {
				this._FileSystem.Close();
			}
		}
		/// <summary>
		/// A null member list writes an empty collection, so LoadMembers later returns a collection
		/// with zero items rather than Empty.
		/// </summary>
		public void WriteMembers(ICachedMemberType type, LiteMemberElementCollection membersList) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			if(this._FileSystem == null || type == null)
				return;
			MemoryStream dataStream = new MemoryStream();
			BinaryWriter writer = new CacheDataWriter(dataStream, new ElementStorageOptions(true));
			IElementCollection data = new IElementCollection();
			if(membersList != null)
				data.AddRange(membersList);
			WriteRootElements(writer, data);
			writer.Flush();
			dataStream.Seek(0, SeekOrigin.Begin);
			this._FileSystem.Write(GetMemberStorageFileName(type), dataStream);
			dataStream.Close();
		}
		public void SaveMembers(ICachedMemberType type) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			if(this._FileSystem == null || type == null)
				return;
			// If Members is not a LiteMemberElementCollection, the cast gives null and an empty
			// list is stored for the type.
			WriteMembers(type, type.Members as LiteMemberElementCollection);
		}
		public IElementCollection LoadMembers(ICachedMemberType type) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			// No file system, a null type or a missing entry all return IElementCollection.Empty
			// instead of null.
			if(this._FileSystem == null || type == null)
				return IElementCollection.Empty;
			string storageElementName = GetMemberStorageFileName(type);
			Stream dataStream = this._FileSystem.Read(storageElementName);
			if(dataStream == null)
				return IElementCollection.Empty;
			BinaryReader reader = new CacheDataReader(dataStream, new ElementStorageOptions(true));
			IElementCollection result = ReadRootElements(reader);
			reader.Close();
			return result;
		}
		public void UpdateStoragePath(string file) {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			// UpdateAccessInfo has just tried to open the file system with the current path, so
			// the new path is taken only when that attempt failed.
			if(string.IsNullOrEmpty(file) || this._FileSystem != null)
				return;
			this._AssemblyStoragePath = file;
			InitializeFileSystem();
		}
		long lastAccessTime = 0;
		public void UpdateAccessInfo(long time) {
			lastAccessTime = time;
			// This lazy reopen restores a file system that ReleaseUnusedData closed.
			if(this._FileSystem == null)
				InitializeFileSystem();
		}
		public bool CanReleaseData(long time, object data) {
			if(this._FileSystem == null)
				return false;
			// The absolute difference lets a time earlier than the last access still count as
			// elapsed time. For example, with ReleaseInterval 100, a last access at 1000 and a
			// time of 1100 gives 100, so the data can be released.
			long result = Math.Abs(time - lastAccessTime);
			return result >= AccessTimeInfoHelper.ReleaseInterval;
		}
		public void ReleaseUnusedData(object data) {
			if(this._FileSystem != null) {
				this._FileSystem.Close();
				// Setting the field to null is what makes the next UpdateAccessInfo reopen the
				// files, and it stops CanReleaseData from reporting the data as releasable again.
				this._FileSystem = null;
			}
		}
	}
}
