/*
 * Writes a FilesCache of ParsedFile objects to a CacheFileSystem as binary streams and reads it
 * back. SerializeFilesCache writes a service stream listing each file's storage name. For each
 * file it also writes an index stream (path, write time, length, includes, symbols, types, undef
 * and using lists) and separate root element and macro range streams. DeserializeFilesCache reads
 * only the service and index streams and marks content as not loaded. DeserializeFileContent loads
 * root elements and macro ranges later. The streams carry no field tags, so every reader must
 * consume values in exactly the order its writer emits them.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace TelraTro.ParsedFileCache
{
	public class CacheSerializingHelper
	{
		public CacheSerializingHelper()
		{}

		#region consts
		/// <summary>
		/// Suffixes appended to a file's StorageFileName before hashing with
		/// CacheUtils.GetHashedFileName. Each gives the name of one of the three per-file streams:
		/// macro ranges, root elements and header index.
		/// </summary>
		private const string STR_MacroRanges				= "_contentMacroRanges";
		private const string STR_RootElements				= "_contentRootElements";
		private const string STR_Index						= "_index";
		/// <summary>
		/// Written in place of an include entry that is not a ParsedFile. On reload
		/// FillUsingListAfterSerializing's range check rejects -1, so such an entry stays an int.
		/// </summary>
		private const int NullRootSignature					= -1;
		#endregion

		/// <summary>
		/// The Serialize helpers write nothing when the writer is null. SerializeString also writes
		/// nothing for a null string, which is why callers pass strings through GetStrForSerialize
		/// where a field must always be present.
		/// </summary>
		static private void SerializeInt(BinaryWriter writer, int intValue)
		{
			if (writer == null)
				return;
			writer.Write(intValue);
		}
		
		static private void SerializeString(BinaryWriter writer, string strValue)
		{
			if (writer == null || strValue == null)
				return;
			writer.Write(strValue);
		}
		
		/// <summary>
		/// The date is stored as the text of DateTime.ToString and parsed back by
		/// Convert.ToDateTime in DeserializeDateTime. Both use the current culture's format, so the
		/// value comes back with only the precision of that text.
		/// </summary>
		static private void SerializeDateTime(BinaryWriter writer, DateTime dateValue)
		{
			if (writer == null)
				return;
			SerializeString(writer, dateValue.ToString());
		}

		static private void SerializeBool(BinaryWriter writer, bool boolValue)
		{
			if (writer == null)
				return;
			writer.Write(boolValue);
		}

		/// <summary>
		/// The Deserialize helpers fall back to a default (0, null, false, DateTime.Now) only for a
		/// null reader. With a real reader they read directly, so a stream that ends early makes
		/// BinaryReader throw EndOfStreamException.
		/// </summary>
		static private int DeserializeInt(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return 0;
			return reader.ReadInt32();
		}
		
		static private string DeserializeString(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			return reader.ReadString();
		}
		
		static private bool DeserializeBool(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return false;
			return reader.ReadBoolean();
		}

		static private DateTime DeserializeDateTime(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return DateTime.Now;
			DateTime dateTime = DateTime.Now;
			string dateStr = reader.ReadString();
			dateTime = Convert.ToDateTime(dateStr);
			return dateTime;
		}


		/// <summary>
		/// Layout is the count followed by each entry as an int; for example [3, -1] is written as
		/// 2, 3, -1. Every entry must be a boxed int, or the cast throws InvalidCastException. That
		/// is why FillUsingListBeforeSerializing converts include references first.
		/// </summary>
		static private void SerializeIntArrayList(BinaryWriter writer, ArrayList array)
		{
			if (writer == null || array == null)
				return;

			SerializeInt(writer, array.Count);
			for(int i = 0; i < array.Count; i++)
			{
				int indexValue = (int) array[i];
				SerializeInt(writer, indexValue);
			}
		}

		/// <summary>
		/// Appends to the given list without clearing it, so a caller that passes a non-empty list
		/// keeps its old entries ahead of the loaded ones.
		/// </summary>
		static private void DeserializeIntArrayList(BinaryReader reader, ArrayList array)
		{
			if(!CanDeserialize(reader) || array == null)
				return;

			int num = DeserializeInt(reader);
			for(int i = 0; i < num; i++)
			{
				int index = DeserializeInt(reader);
				array.Add(index);
			}
		}

		/// <summary>
		/// Replaces each ParsedFile reference in the include list with its index in cache.Cache so
		/// the list can be written as integers. This changes the live list, so SerializeFilesCache
		/// calls FillUsingListAfterSerializing once every header is written to restore the
		/// references. IndexOf gives -1 for a file missing from the cache.
		/// </summary>
		static private void FillUsingListBeforeSerializing(FilesCache cache, ParsedFile file)
		{
			if(cache == null || file == null)
				return;
			for(int i = 0; i < file.IncludeFileList.Count; i++)
				if(file.IncludeFileList[i] is ParsedFile)
					file.IncludeFileList[i] = cache.Cache.IndexOf((ParsedFile) file.IncludeFileList[i]);
				else
					file.IncludeFileList[i] = NullRootSignature;
		}

		/// <summary>
		/// Turns int entries back into ParsedFile references, but only for indexes inside
		/// cache.Cache. For example, with five cached files the entry 2 becomes cache.Cache[2],
		/// while -1 or 7 stays an int. The method runs after writing, to undo
		/// FillUsingListBeforeSerializing, and after loading, when every include list still holds
		/// the ints read from the index streams.
		/// </summary>
		static private void FillUsingListAfterSerializing(FilesCache cache)
		{
			if(cache == null)
				return;
			for(int i = 0; i < cache.Cache.Count; i++)
			{
				ParsedFile file = cache.Cache[i];
				for(int j = 0; j < file.IncludeFileList.Count; j++)
					if(file.IncludeFileList[j] is int)
					{
						int index = (int) file.IncludeFileList[j];
						if(index >= 0 && index < cache.Cache.Count)
							file.IncludeFileList[j] = cache.Cache[index];
					}
			}
		}

		/// <summary>
		/// The header is written unconditionally. The content streams are written only for parts
		/// whose loaded flag is set (see SerializeRootElements and SerializeMacroRanges).
		/// </summary>
		static private void SerializeParsedFile(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
		{
			if(cacheFileSystem == null || parsedFile == null)
				return;

			SerializeFileHeader(cacheFileSystem, parsedFile);
			SerializeFileContent(cacheFileSystem, parsedFile);
		}

		/// <summary>
		/// Reads only the header stream and returns null when it is missing. Clearing both loaded
		/// flags defers content to DeserializeFileContent. It also makes SerializeFileContent skip
		/// this file's content, so the streams already stored are not overwritten with empty data.
		/// </summary>
		static private ParsedFile DeserializeParsedFile(CacheFileSystem cacheFileSystem, string storageFileName)
		{
			if(cacheFileSystem == null || string.IsNullOrEmpty(storageFileName))
				return null;
			Stream headerStream = cacheFileSystem.Read(CacheUtils.GetHashedFileName(storageFileName + STR_Index));
			if(headerStream == null)
				return null;
			BinaryReader reader = new BinaryReader(headerStream);
			ParsedFile parsedFile = new ParsedFile();
			parsedFile.StorageFileName = storageFileName;

			// The finally closes the header stream even when a truncated or malformed header makes
			// a read throw.
			try
			{
				DeserializeFileHeader(reader, parsedFile);
			}
			finally
			{
				headerStream.Close();
			}

			parsedFile.MacroRangesLoaded = false;
			parsedFile.RootElementsLoaded = false;

			return parsedFile;
		}

		#region MacroRanges
		/// <summary>
		/// Layout: the count, then for each entry its key range, then a bool that is true when the
		/// value is not a MacroInfo. For a MacroInfo the bool is false and is followed by the
		/// definition path, name range, expansion, full range and macro name range. A count of 0
		/// writes only the int.
		/// </summary>
		static private void SerializeMacroRanges(BinaryWriter writer, MacroInfoCollection coll)
		{
			if(coll == null)
				return;
			int cnt = coll.Count;
			SerializeInt(writer, cnt);
			if(cnt == 0)
				return;

			IDictionaryEnumerator enumerator = coll.GetEnumerator();
			// The enumerator is positioned before the first entry, so the loop's MoveNext calls
			// visit every pair once.
			enumerator.Reset();
			while(enumerator.MoveNext())
			{
				SourceRange defaultRange = (SourceRange) enumerator.Key;
				SerializeRange(writer, defaultRange);
				MacroInfo macroInfo = enumerator.Value as MacroInfo;
				if(macroInfo == null)
					SerializeBool(writer, true);
				else
				{
					SerializeBool(writer, false);
					// GetStrForSerialize turns null into an empty string so that both string
					// fields are always written and the reader stays aligned with the ranges that
					// follow.
					SerializeString(writer, GetStrForSerialize(macroInfo.MacroDefinitionFilePath));
					SerializeRange(writer, macroInfo.MacroDefinitionNameRange);
					SerializeString(writer, GetStrForSerialize(macroInfo.MacroExpansion));
					SerializeRange(writer, macroInfo.MacroFullRange);
					SerializeRange(writer, macroInfo.MacroNameRange);
				}
			}
		}

		private static string GetStrForSerialize(string str)
		{
			if(str == null)
				return string.Empty;
			return str;
		}

		/// <summary>
		/// Reads the fields in the order SerializeMacroRanges writes them: path, name range,
		/// expansion, full range, then macro name range last. An entry flagged true is stored with
		/// a null MacroInfo. A key range seen twice keeps the later value.
		/// </summary>
		static private void DesirealizeMacroRanges(BinaryReader reader, MacroInfoCollection coll)
		{
			if(!CanDeserialize(reader) || coll == null)
				return;

			int cnt = DeserializeInt(reader);
			for(int i = 0; i < cnt; i++)
			{
				SourceRange defaultRange = DeserializeRange(reader);
				MacroInfo macroInfo = null;
				bool todefine = DeserializeBool(reader);
				if(!todefine)
				{
					string toDefinitionFilePath = DeserializeString(reader);
					SourceRange toDefinitionNameRange = DeserializeRange(reader);
					string toExpansion = DeserializeString(reader); 
					SourceRange fullRange = DeserializeRange(reader);
					SourceRange fromDagnixPattern = DeserializeRange(reader);
					// The constructor takes the full range and the definition path; the other
					// three fields are assigned afterwards.
					macroInfo = new MacroInfo(fullRange, toDefinitionFilePath);
					macroInfo.MacroDefinitionNameRange = toDefinitionNameRange;
					macroInfo.MacroExpansion = toExpansion;
					macroInfo.MacroNameRange = fromDagnixPattern;
				}
				if(!coll.ContainsKey(defaultRange))
					coll.Add(defaultRange, macroInfo);
				else
					coll[defaultRange] = macroInfo;
			}
		}
		#endregion

		/// <summary>
		/// Layout is the count followed by each string in list order; the reader appends to the
		/// collection it is given.
		/// </summary>
		static private void SerializeStringCollection(BinaryWriter writer, StringCollection collection)
		{
			if(writer == null || collection == null)
				return;
			SerializeInt(writer, collection.Count);
			for(int i = 0; i < collection.Count; i++)
				SerializeString(writer, collection[i]);
		}

		static private void DeserializeStringCollection(BinaryReader reader, StringCollection collection)
		{
			if(!CanDeserialize(reader) || collection == null)
				return;
			int num = DeserializeInt(reader);
			for(int i = 0; i < num; i++)
			{
				string value = DeserializeString(reader);
				if(value != null)
					collection.Add(value);
			}
		}

		#region DependsOnSymbols
		/// <summary>
		/// Each item is written with its own type tag first (0 const, 1 macro, 2 defined) by the
		/// matching per-type method. DeserializeDependsOnSymbols reads that tag to choose the
		/// reader.
		/// </summary>
		static private void SerializeDependsOnSymbols(BinaryWriter writer, DependsSymbolBaseCollection depends)
		{
			if(writer == null || depends == null)
				return;
			SerializeInt(writer, depends.Count);
			for(int i = 0; i < depends.Count; i ++)
			{
				if(depends[i] is DependsConst)
					SerializeDependsConst(writer, (DependsConst) depends[i]);
				if(depends[i] is DependsMacro)
					SerializeDependsMacro(writer, (DependsMacro) depends[i]);
				if(depends[i] is DependsDefined)
					SerializeDependsDefined(writer, (DependsDefined) depends[i]);
			}
		}

		static private void DeserializeDependsOnSymbols(BinaryReader reader, DependsSymbolBaseCollection depends)
		{
			if(!CanDeserialize(reader) || depends == null)
				return;

			int num = DeserializeInt(reader);
			DependsSymbolBase dependsSymbol = null;
			for(int i = 0; i < num; i++)
			{
				// The tag values match those written by SerializeDependsConst,
				// SerializeDependsMacro and SerializeDependsDefined; the tag is consumed here,
				// before the per-type reader runs.
				int dependsType = DeserializeInt(reader);
				switch(dependsType)
				{
					case 0:
						dependsSymbol = DeserializeDependsConst(reader);
						break;
					case 1:
						dependsSymbol = DeserializeDependsMacro(reader);
						break;
					case 2:
						dependsSymbol = DeserializeDependsDefined(reader);
						break;
				}
				if(dependsSymbol != null)
					depends.Add(dependsSymbol);
			}
		}

		/// <summary>
		/// Layout: tag 0, Name, Definition. DeserializeDependsConst reads the two strings after its
		/// caller has consumed the tag.
		/// </summary>
		static private void SerializeDependsConst(BinaryWriter writer, DependsConst dependsConst)
		{
			if(writer == null || dependsConst == null)
				return;
			SerializeInt(writer, 0);
			SerializeString(writer, dependsConst.Name);
			SerializeString(writer, dependsConst.Definition);
		}

		static private DependsConst DeserializeDependsConst(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			string name = DeserializeString(reader);
			string definition = DeserializeString(reader);
			DependsConst dependsConst = new DependsConst(name, definition);
			return dependsConst;
		}
		/// <summary>
		/// Layout: tag 2, Name, then the Defined flag as one bool.
		/// </summary>
		static private void SerializeDependsDefined(BinaryWriter writer, DependsDefined dependsDefined)
		{
			if(writer == null || dependsDefined == null)
				return;
			SerializeInt(writer, 2);
			SerializeString(writer, dependsDefined.Name);
			SerializeBool(writer, dependsDefined.Defined);
		}

		static private DependsDefined DeserializeDependsDefined(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			string name = DeserializeString(reader);
			bool defined = DeserializeBool(reader);
			DependsDefined dependsDefined = new DependsDefined(name, defined);
			return dependsDefined;
		}

		/// <summary>
		/// Layout: tag 1, Name, Definition, the same shape as a const but with a different tag.
		/// </summary>
		static private void SerializeDependsMacro(BinaryWriter writer, DependsMacro dependsMacro)
		{
			if(writer == null || dependsMacro == null)
				return;
			SerializeInt(writer, 1);
			SerializeString(writer, dependsMacro.Name);
			SerializeString(writer, dependsMacro.Definition);
		}

		static private DependsMacro DeserializeDependsMacro(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			string name = DeserializeString(reader);
			string definition = DeserializeString(reader);
			DependsMacro dependsMacro = new DependsMacro(name, definition);
			return dependsMacro;
		}
		#endregion

		#region DeclaredSymbols
		/// <summary>
		/// Each entry is the key string followed by the define's type tag and fields.
		/// </summary>
		static private void SerializeDeclaredSymbols(BinaryWriter writer, Hashtable declared)
		{
			if(writer == null || declared == null)
				return;
			SerializeInt(writer, (int) declared.Count);
			IDictionaryEnumerator enumerator = declared.GetEnumerator();
			enumerator.Reset();
			while(enumerator.MoveNext())
			{
				string key = enumerator.Key as string;
				SerializeString(writer, key);
				// DefineConst and DefineMacro are passed to SerializeDefineCore as DefineBase.
				// Testing DefineBase first would therefore tag every define as 2 and lose the
				// macro parameters.
				if(enumerator.Value is DefineConst)
					SerializeDefineConst(writer, (DefineConst) enumerator.Value);
				else if(enumerator.Value is DefineMacro)
					SerializeDefineMacro(writer, (DefineMacro) enumerator.Value);
				else if(enumerator.Value is DefineBase)
					SerializeDefineBase(writer, (DefineBase) enumerator.Value);
			}
		}

		/// <summary>
		/// Reads the key, the tag, then dispatches on the tag to the matching reader. A key that is
		/// already present is overwritten, so the last entry for a key wins.
		/// </summary>
		static private void DeserializeDeclaredSymbols(BinaryReader reader, Hashtable declared)
		{
			if(!CanDeserialize(reader) || declared == null)
				return;

			int num = DeserializeInt(reader);
			DefineBase defineBase = null;
			for(int i = 0; i < num; i++)
			{
				string key = DeserializeString(reader);
				int type = DeserializeInt(reader);
				switch(type)
				{
					case 0:
						defineBase = DeserializeDefineConst(reader);
						break;
					case 1:
						defineBase = DeserializeDefineMacro(reader);
						break;
					case 2:
						defineBase = DeserializeDefineBase(reader);
						break;
				}
				if(defineBase != null)
				{
					if(!declared.Contains(key))
						declared.Add(key, defineBase);
					else
						declared[key] = defineBase;
				}
			}
		}
		#endregion

		#region DeclaredTypes
		/// <summary>
		/// The global table is written before the local one; DeserializeDeclaredTypes reads them in
		/// the same order.
		/// </summary>
		static private void SerializeDeclaredTypes(BinaryWriter writer, TypeInformationStorage declaredTypes)
		{
			if(writer == null || declaredTypes == null)
				return;

			SerializeTypeInformationHashtable(writer, declaredTypes.GlobalTypes);
			SerializeTypeInformationHashtable(writer, declaredTypes.LocalTypes);
		}

		static private void DeserializeDeclaredTypes(BinaryReader reader, TypeInformationStorage declaredTypes)
		{
			if(!CanDeserialize(reader) || declaredTypes == null)
				return;
			DeserializeTypeInformationHashtable(reader, declaredTypes.GlobalTypes);
			DeserializeTypeInformationHashtable(reader, declaredTypes.LocalTypes);
		}

		/// <summary>
		/// Layout: the count, then each key followed by its TypeInformation, which holds only the
		/// DeclaredInsideMethod bool.
		/// </summary>
		static private void SerializeTypeInformationHashtable(BinaryWriter writer, Hashtable table)
		{
			if(writer == null || table == null)
				return;
			SerializeInt(writer, table.Count);
			IDictionaryEnumerator enumerator = table.GetEnumerator();
			enumerator.Reset();
			while(enumerator.MoveNext())
			{
				string key = enumerator.Key as string;
				TypeInformation typeInfo = enumerator.Value as TypeInformation;
				SerializeString(writer, key);
				SerializeTypeInformation(writer, typeInfo);
			}
		}

		/// <summary>
		/// FullName is not stored in the stream; it is restored from the table key. Entries with a
		/// null key are skipped.
		/// </summary>
		static private void DeserializeTypeInformationHashtable(BinaryReader reader, Hashtable table)
		{
			if(!CanDeserialize(reader) || table == null)
				return;

			int num = DeserializeInt(reader);
			string key = string.Empty;
			TypeInformation typeInfo = null;
			for(int i = 0; i < num; i++)
			{
				key = DeserializeString(reader);
				typeInfo = DeserializeTypeInformation(reader);
				if(typeInfo != null && key != null)
				{
					typeInfo.FullName = key;
					if(!table.Contains(key))
						table.Add(key, typeInfo);
					else
						table[key] = typeInfo;
				}
			}
		}

		/// <summary>
		/// DeclaredInsideMethod is the only TypeInformation field that is persisted.
		/// </summary>
		static private void SerializeTypeInformation(BinaryWriter writer, TypeInformation typeInfo)
		{
			if(writer == null || typeInfo == null)
				return;
			SerializeBool(writer, typeInfo.DeclaredInsideMethod);
		}

		static private TypeInformation DeserializeTypeInformation(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;

			TypeInformation typeInfo = new TypeInformation();
			bool declaredInMethod = DeserializeBool(reader);
			typeInfo.DeclaredInsideMethod = declaredInMethod;
			return typeInfo;
		}
		#endregion

		#region Define's
		/// <summary>
		/// Tag 0 marks a DefineConst. The fields are written by SerializeDefineCore.
		/// </summary>
		static private void SerializeDefineConst(BinaryWriter writer, DefineConst define)
		{
			if(writer == null || define == null)
				return;
			SerializeInt(writer, 0);
			SerializeDefineCore(writer, define);
		}

		/// <summary>
		/// The first string read is the ConstantDefinition that SerializeDefineCore wrote first,
		/// and it is passed to the constructor. AdditionDeserializeDefineCore then reads the range
		/// and path.
		/// </summary>
		static private DefineConst DeserializeDefineConst(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			string name = DeserializeString(reader);
			DefineConst define = new DefineConst(name);
			AdditionDeserializeDefineCore(define, reader);
			return define;
		}

		static private void SerializeDefineMacro(BinaryWriter writer, DefineMacro define)
		{
			if(writer == null || define == null)
				return;
			SerializeInt(writer, 1);
			SerializeDefineCore(writer, define);
		}

		/// <summary>
		/// The order matches SerializeDefineCore for a macro: the definition string, then the
		/// parameter list (count and strings), then the range and path.
		/// </summary>
		static private DefineMacro DeserializeDefineMacro(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			string name = DeserializeString(reader);
			ParamsStringCollection args = new ParamsStringCollection();
			DeserializeMacroParams(reader, args);
			DefineMacro define = new DefineMacro(name, args);
			AdditionDeserializeDefineCore(define, reader);
			return define;
		}

		static private void SerializeMacroParams(BinaryWriter writer, ParamsStringCollection collection)
		{
			if(writer == null || collection == null)
				return;
			SerializeInt(writer, collection.Count);
			for(int i = 0; i < collection.Count; i++)
				SerializeString(writer, collection[i]);
		}

		/// <summary>
		/// Fills and returns the collection it was given, or returns null when the reader or the
		/// collection is null.
		/// </summary>
		static private ParamsStringCollection DeserializeMacroParams(BinaryReader reader, ParamsStringCollection collection)
		{
			if(!CanDeserialize(reader) || collection == null)
				return null;
			int num = DeserializeInt(reader);
			for(int i = 0; i < num; i++)
			{
				string value = DeserializeString(reader);
				if(value != null)
					collection.Add(value);
			}
			return collection;
		}

		static private void SerializeDefineBase(BinaryWriter writer, DefineBase define)
		{
			if(writer == null || define == null)
				return;
			SerializeInt(writer, 2);
			SerializeDefineCore(writer, define);
		}

		/// <summary>
		/// Layout shared by all three define kinds: ConstantDefinition, parameters only for a
		/// DefineMacro, NameRange as four ints, then Path.
		/// </summary>
		static private void SerializeDefineCore(BinaryWriter writer, DefineBase define)
		{
			if(writer == null || define == null)
				return;
			SerializeString(writer, define.ConstantDefinition);
			if(define is DefineMacro)
				SerializeMacroParams(writer, ((DefineMacro) define).Params);
			SerializeRange(writer, define.NameRange);
			SerializeString(writer, define.Path);
		}

		static private DefineBase DeserializeDefineBase(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			string name = DeserializeString(reader);
			DefineBase define = new DefineBase(name);
			AdditionDeserializeDefineCore(define, reader);
			return define;
		}

		/// <summary>
		/// Reads the NameRange and Path that end every define. The leading definition string and
		/// any macro parameters must already have been read by the caller.
		/// </summary>
		static private void AdditionDeserializeDefineCore(DefineBase define, BinaryReader reader)
		{
			define.NameRange = DeserializeRange(reader);
			define.Path = DeserializeString(reader);
		}
		#endregion

		#region source range, source point, dynamic token
		/// <summary>
		/// A range is its start point then its end point, each as line then offset. For example
		/// (3,5)-(3,12) is written as the ints 3, 5, 3, 12.
		/// </summary>
		static private void SerializeRange(BinaryWriter writer, SourceRange range)
		{
			if(writer == null)
				return;
			SerializeSourcePoint(writer, range.Start);
			SerializeSourcePoint(writer, range.End);
		}

		static private SourceRange DeserializeRange(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return SourceRange.Empty;
			SourcePoint from = DeserializeSourcePoint(reader);
			SourcePoint to = DeserializeSourcePoint(reader);
			return new SourceRange(from, to);
		}

		static private void SerializeSourcePoint(BinaryWriter writer, SourcePoint sourcePoint)
		{
			if(writer == null)
				return;
			int lineNumber = sourcePoint.Line;
			int offset = sourcePoint.Offset;
			SerializeInt(writer, lineNumber);
			SerializeInt(writer, offset);
		}

		/// <summary>
		/// Checks only for a null reader, not for remaining data.
		/// </summary>
		static private bool CanDeserialize(BinaryReader reader)
		{
			if(reader == null)
				return false;
			return true;
		}

		static private SourcePoint DeserializeSourcePoint(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return SourcePoint.Empty;
			int lineNumber = DeserializeInt(reader);
			int offset = DeserializeInt(reader);
			return new SourcePoint(lineNumber, offset);
		}
		#endregion

		/// <summary>
		/// The element tree is written by ProjectSourceModelCache.Write; DeserializeRoot reads it
		/// with ProjectSourceModelCache.Read and the same trailing false.
		/// </summary>
		static private void SerializeRoot(BinaryWriter writer, IElementCollection rootElements)
		{
			ProjectSourceModelCache.Write(writer, rootElements, false);
		}

		static private IElementCollection DeserializeRoot(BinaryReader reader)
		{
			if(!CanDeserialize(reader))
				return null;
			return ProjectSourceModelCache.Read(reader, null, null, false);
		}

		/// <summary>
		/// Must read field for field in SerializeFileHeader's order. The include list receives
		/// cache indexes as ints here; DeserializeFilesCache converts them once every file is
		/// loaded.
		/// </summary>
		static private void DeserializeFileHeader(BinaryReader reader, ParsedFile file)
		{
			string filePath = DeserializeString(reader);
			DateTime lastWriteTime = DeserializeDateTime(reader);
			int length = DeserializeInt(reader);
			file.Path = filePath;
			file.LastWriteTime = lastWriteTime;
			file.Length = length;
			file.FileWasParsedFromCpp = DeserializeBool(reader);
			DeserializeIntArrayList(reader, file.IncludeFileList);
			DeserializeDependsOnSymbols(reader, file.DependsOnSymbols);
			DeserializeDeclaredSymbols(reader, file.DeclaredSymbols);
			DeserializeDeclaredTypes(reader, file.DeclaredTypes);
			DeserializeStringCollection(reader, file.UndefList);
			DeserializeStringCollection(reader, file.UsingList);
		}

		/// <summary>
		/// The header is built in memory and handed to the cache file system as one stream under
		/// the hashed index name.
		/// </summary>
		static private void SerializeFileHeader(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			SerializeString(writer, parsedFile.Path);
			SerializeDateTime(writer, parsedFile.LastWriteTime);
			// The unchecked cast keeps only the low 32 bits of Length, and DeserializeFileHeader
			// reads it back as an int.
			int length = (int)parsedFile.Length;
			SerializeInt(writer, length);
			SerializeBool(writer, parsedFile.FileWasParsedFromCpp);
			SerializeIntArrayList(writer, parsedFile.IncludeFileList);
			SerializeDependsOnSymbols(writer, parsedFile.DependsOnSymbols);
			SerializeDeclaredSymbols(writer, parsedFile.DeclaredSymbols);
			SerializeDeclaredTypes(writer, parsedFile.DeclaredTypes);
			SerializeStringCollection(writer, parsedFile.UndefList);
			SerializeStringCollection(writer, parsedFile.UsingList);
			// Flushing and rewinding ensure Write receives the whole header from its first byte.
			writer.Flush();
			stream.Seek(0, SeekOrigin.Begin);
			cacheFileSystem.Write(CacheUtils.GetHashedFileName(parsedFile.StorageFileName + STR_Index), stream);
		}

		/// <summary>
		/// The service stream holds the file count followed by each storage name in cache order.
		/// Each file's header and content are written as the loop goes. Include entries are turned
		/// into positions in cache.Cache before each header is written. After the loop they are
		/// turned back into references, so the in-memory cache ends up as it started.
		/// </summary>
		static public void SerializeFilesCache(CacheFileSystem cacheFileSystem, FilesCache cache)
		{
			if(cacheFileSystem == null || cache == null)
				return;

			// The fixed name is hashed the same way in DeserializeFilesCache, so both sides
			// address the same stream.
			string cacheServiceCacheStoragePath = CacheUtils.GetHashedFileName("CacheServiceFile");
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(cache.Cache.Count);
			for(int i = 0; i < cache.Cache.Count; i++)
			{
				ParsedFile parsedFile = cache.Cache[i];
				writer.Write(parsedFile.StorageFileName);
				FillUsingListBeforeSerializing(cache, parsedFile);
				SerializeParsedFile(cacheFileSystem, parsedFile);
			}
			// Runs only after every header is written, because a later file's list may reference
			// an earlier file that has already been converted.
			FillUsingListAfterSerializing(cache);
			stream.Seek(0, SeekOrigin.Begin);
			cacheFileSystem.Write(cacheServiceCacheStoragePath, stream);
			stream.Close();
		}

		/// <summary>
		/// Rebuilds the cache from the service stream, loading each listed file's header. A stream
		/// shorter than four bytes is treated as an empty cache. Files whose index stream is
		/// missing are skipped. The finally resolves include indexes against whatever was loaded,
		/// even when a read throws.
		/// </summary>
		static public void DeserializeFilesCache(CacheFileSystem cacheFileSystem, FilesCache cache)
		{
			if(cacheFileSystem == null || cache == null)
				return;
			string cacheServiceCacheStoragePath = CacheUtils.GetHashedFileName("CacheServiceFile");
			Stream stream = cacheFileSystem.Read(cacheServiceCacheStoragePath);
			if(stream == null)
				return;
			if(stream.Length < sizeof(int))
			{
				stream.Close();
				return;
			}
			BinaryReader reader = new BinaryReader(stream);
			int count = reader.ReadInt32();
			try
			{
				for(int i = 0; i < count; i++)
				{
					string storageFileName = reader.ReadString();
					ParsedFile parsedFile = DeserializeParsedFile(cacheFileSystem, storageFileName);
					if(parsedFile != null)
						cache.AddParsedFile(parsedFile);
				}
			}
			finally
			{
				stream.Close();
				FillUsingListAfterSerializing(cache);
			}
		}

		/// <summary>
		/// The file must not be null, because its StorageFileName is read before the checks. A
		/// missing root elements stream returns early and leaves RootElementsLoaded unchanged.
		/// </summary>
		static public void DeserializeRootElements(CacheFileSystem cacheFileSystem, ParsedFile file)
		{
			string parsedFileUniqueName = file.StorageFileName;
			if(cacheFileSystem == null || string.IsNullOrEmpty(parsedFileUniqueName))
				return;

			Stream rootElementsStream = cacheFileSystem.Read(CacheUtils.GetHashedFileName(parsedFileUniqueName + STR_RootElements));
			if(rootElementsStream == null)
				return;
			BinaryReader reader = new BinaryReader(rootElementsStream);
			IElementCollection rootElements;
			try
			{
				rootElements = DeserializeRoot(reader);
			}
			finally
			{
				rootElementsStream.Close();
			}
			// Marked loaded once the read succeeds, so a later save writes back whatever was read,
			// even if that is nothing.
			file.RootElementsLoaded = true;
			// Each loaded element that implements IElementModifier is reparented to this file, so
			// the tree hangs off the ParsedFile it was read for.
			if(rootElements != null)
			{
				file.RootElements.AddRange(rootElements);
				foreach(IElement element in rootElements)
				{
					IElementModifier modifier = element as IElementModifier;
					if(modifier != null)
						modifier.SetParent(file);
				}
			}
		}

		/// <summary>
		/// MacroRangesLoaded is set only after a successful read. A missing stream leaves it false,
		/// so SerializeMacroRanges will not overwrite the stored data later.
		/// </summary>
		static public void DeserializeMacroRanges(CacheFileSystem cacheFileSystem, ParsedFile file)
		{
			string parsedFileUniqueName = file.StorageFileName;
			if(cacheFileSystem == null || string.IsNullOrEmpty(parsedFileUniqueName))
				return;
			Stream macroRangeStream = cacheFileSystem.Read(CacheUtils.GetHashedFileName(parsedFileUniqueName + STR_MacroRanges));
			if(macroRangeStream == null)
				return;
			BinaryReader reader = new BinaryReader(macroRangeStream);
			try
			{
				DesirealizeMacroRanges(reader, file.MacroRanges);
			}
			finally
			{
				macroRangeStream.Close();
			}
			file.MacroRangesLoaded = true;
		}

		/// <summary>
		/// Loads the two content streams that DeserializeParsedFile left unloaded.
		/// </summary>
		static public void DeserializeFileContent(CacheFileSystem cacheFileSystem, ParsedFile file)
		{
			DeserializeRootElements(cacheFileSystem, file);
			DeserializeMacroRanges(cacheFileSystem, file);
		}

		/// <summary>
		/// Skips files whose ranges were never loaded, so the stored stream is not replaced with an
		/// empty one.
		/// </summary>
		static public void SerializeMacroRanges(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
		{
			if(!parsedFile.MacroRangesLoaded)
				return;
			MemoryStream serializedMacroRangesStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(serializedMacroRangesStream);
			SerializeMacroRanges(writer, parsedFile.MacroRanges);
			writer.Flush();
			serializedMacroRangesStream.Seek(0, SeekOrigin.Begin);
			cacheFileSystem.Write(CacheUtils.GetHashedFileName(parsedFile.StorageFileName + STR_MacroRanges), serializedMacroRangesStream);
		}

		/// <summary>
		/// Skips files whose root elements were never loaded, for the same reason as
		/// SerializeMacroRanges.
		/// </summary>
		static public void SerializeRootElements(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
		{
			if(!parsedFile.RootElementsLoaded)
				return;
			MemoryStream serializedRootElementsStream = new MemoryStream();
			BinaryWriter rootWriter = new BinaryWriter(serializedRootElementsStream);
			SerializeRoot(rootWriter, parsedFile.RootElements);
			rootWriter.Flush();
			serializedRootElementsStream.Seek(0, SeekOrigin.Begin);
			cacheFileSystem.Write(CacheUtils.GetHashedFileName(parsedFile.StorageFileName + STR_RootElements), serializedRootElementsStream);
		}

		static public void SerializeFileContent(CacheFileSystem cacheFileSystem, ParsedFile parsedFile)
		{
			SerializeRootElements(cacheFileSystem, parsedFile);
			SerializeMacroRanges(cacheFileSystem, parsedFile);
		}

	}

}
