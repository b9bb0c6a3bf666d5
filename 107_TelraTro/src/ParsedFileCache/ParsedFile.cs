using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro.ParsedFileCache
{
	/// <summary>
	/// What the cache keeps of a file a compile unit read (an include file, or a file parsed from
	/// a .cpp): its path, size and time, the files it includes, the symbols it defines and
	/// undefines, those its #ifs depend on, the types and using directives it declares, and its
	/// top-level elements and macro uses. It is the file node its elements hang under; the
	/// elements and macro uses are written to the cache's storage and released when memory runs
	/// short, and read again on demand.
	/// </summary>
	public class ParsedFile : SourceFile, IParsedFile
	{
		readonly ArrayList _IncludeFileList = new ArrayList();
		readonly DependsSymbolBaseCollection _DependsOnSymbols = new DependsSymbolBaseCollection();
		readonly Hashtable _DeclaredSymbols = new Hashtable();
		readonly TypeInformationStorage _DeclaredTypes = new TypeInformationStorage();
		readonly StringCollection _UndefList = new StringCollection();
		readonly StringCollection _UsingList = new StringCollection();
		readonly IElementCollection _RootElements = new IElementCollection();
		readonly Hashtable _NullElements = new Hashtable();
		readonly MembersAccessPriority _Priority = new MembersAccessPriority();

		public ParsedFile()
		{
			MacroRangesLoaded = true;
			RootElementsLoaded = true;
		}
		public ParsedFile(string path)
			: base(path)
		{
			MacroRangesLoaded = true;
			RootElementsLoaded = true;
			Path = path;
			StorageFileName = path;
		}

		public string Path { get; set; }
		/// <summary>The name its data is stored under in the cache's storage.</summary>
		public string StorageFileName { get; set; }
		public DateTime LastWriteTime { get; set; }
		public long Length { get; set; }
		/// <summary>True when the file was read as part of a .cpp (an include file), not on its own.</summary>
		public bool FileWasParsedFromCpp { get; set; }
		/// <summary>The parsed files it includes (while the cache is stored: their indexes in the cache).</summary>
		public ArrayList IncludeFileList { get { return _IncludeFileList; } }
		public DependsSymbolBaseCollection DependsOnSymbols { get { return _DependsOnSymbols; } }
		/// <summary>The symbols it defines, by name (DefineBase).</summary>
		public Hashtable DeclaredSymbols { get { return _DeclaredSymbols; } }
		public TypeInformationStorage DeclaredTypes { get { return _DeclaredTypes; } }
		public StringCollection UndefList { get { return _UndefList; } }
		public StringCollection UsingList { get { return _UsingList; } }
		public bool MacroRangesLoaded { get; set; }
		public IElementCollection RootElements { get { _Priority.UpdatePriority(); return _RootElements; } }
		public bool RootElementsLoaded { get; set; }
		/// <summary>True when the file holds elements or macro uses in memory.</summary>
		public bool HasData { get { return RootElementsLoaded && _RootElements.Count > 0 || MacroRangesLoaded && MacroRanges.Count > 0; } }
		/// <summary>When the file's content was last used, for the memory manager's release rules.</summary>
		public MembersAccessPriority Priority { get { return _Priority; } }

		/// <summary>Names looked up in the file and not found there, so they are not looked up again.</summary>
		public bool IsNullElement(string name)
		{
			return name != null && _NullElements.ContainsKey(name);
		}
		public void AddNullElement(string name)
		{
			if (name != null)
				_NullElements[name] = name;
		}
		/// <summary>Drops the elements and macro uses from memory (after they were stored).</summary>
		public void ReleaseContent()
		{
			_RootElements.Clear();
			MacroRanges.Clear();
			_NullElements.Clear();
			RootElementsLoaded = false;
			MacroRangesLoaded = false;
		}
	}
}
