using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	// A source file stands twice in the model: as the proxy that a project's SourceFileManager
	// holds for each file on disk (named by its full path), and as the tree a parser builds for
	// it. Synchronize copies what the parse found into the proxy, so that the proxy alone can be
	// cached, saved and asked about the file while its tree is let go.
	public partial class SourceFile : IDemandObjectProxy
	{
		SortedList _UsingList;
		SortedList _AssemblyList;
		NameValueCollection _AliasList;
		MacroInfoCollection _MacroRanges;
		StringCollection _IncludedScriptFiles;
		int _ThreadHandlingCount;

		/// <summary>Renames the file: its name and its path are both the new full path.</summary>
		public void SetName(string path)
		{
			InternalName = path ?? string.Empty;
			SetFilePath(path);
		}

		/// <summary>The proxy that the file's project holds for this file; the file itself when it is the proxy or has none.</summary>
		public SourceFile GetSourceFileProxy()
		{
			IProjectElement project = Project;
			if (project == null)
				return this;
			SourceFile proxy = project.FindDiskFile(Name) as SourceFile;
			return proxy ?? this;
		}
		/// <summary>Takes over what the parse of the file found, from its parsed tree.</summary>
		public void Synchronize(SourceFile source)
		{
			if (source == null || source == this)
				return;
			_UsingList = source._UsingList;
			_AssemblyList = source._AssemblyList;
			_AliasList = source._AliasList;
			_MacroRanges = source._MacroRanges;
			_IncludedScriptFiles = source._IncludedScriptFiles;
			_IncludedStyleSheetFiles = source._IncludedStyleSheetFiles;
			MacrosCalls = source.MacrosCalls;
			AspPageBaseType = source.AspPageBaseType;
			CodeBehindFileName = source.CodeBehindFileName;
			OptionStrict = source.OptionStrict;
			OptionInfer = source.OptionInfer;
			OptionExplicit = source.OptionExplicit;
			LastWriteTime = source.LastWriteTime;
			FileSize = source.FileSize;
			if (string.IsNullOrEmpty(SharedProjectName))
				SharedProjectName = source.SharedProjectName;
		}
		/// <summary>Builds the symbols the file stands for in its project; a project's source model builds them, a plain file has none of its own.</summary>
		public virtual void BuildProjectSymbols()
		{
		}

		#region Open state and thread handling
		public bool IsOpened { get; private set; }
		public void Open()
		{
			IsOpened = true;
		}
		public void Close()
		{
			IsOpened = false;
		}
		/// <summary>True while a background thread works on the file; its text is then read from disk rather than from the editor.</summary>
		public bool IsThreadHandling { get { return _ThreadHandlingCount > 0; } }
		public void StartThreadHandling()
		{
			System.Threading.Interlocked.Increment(ref _ThreadHandlingCount);
		}
		public void EndThreadHandling()
		{
			System.Threading.Interlocked.Decrement(ref _ThreadHandlingCount);
		}
		#endregion

		#region State the source model keeps per file
		public bool NeedReload { get; set; }
		public bool SymbolsInvalidated { get; set; }
		public bool SymbolsInvalidating { get; set; }
		public bool SymbolsBuilt { get; set; }
		public bool WasParsedWithNullProject { get; set; }
		public bool ContainsPartialTypeAndShouldBeParsed { get; set; }
		public bool SaveUserFormat { get; set; }
		public SourceFileBuildAction LoadBuildAction { get; set; }
		public bool IsLink { get; set; }
		public bool IsCustomToolOutput { get; set; }
		/// <summary>True for a file the build generates (a XAML file's code behind in the output folder).</summary>
		public bool IsGenerated { get; set; }
		public string DependentUponItemName { get; set; }
		public string SharedProjectName { get; set; }
		public DateTime LastWriteTime { get; set; }
		public long FileSize { get; set; }
		#endregion

		#region What the parse found
		/// <summary>The namespaces the file imports, keyed and valued by name.</summary>
		public SortedList UsingList
		{
			get
			{
				if (_UsingList == null)
					_UsingList = new SortedList();
				return _UsingList;
			}
			set { _UsingList = value; }
		}
		/// <summary>The assemblies the file names (ASP.NET Assembly directives).</summary>
		public SortedList AssemblyList
		{
			get
			{
				if (_AssemblyList == null)
					_AssemblyList = new SortedList();
				return _AssemblyList;
			}
			set { _AssemblyList = value; }
		}
		/// <summary>The aliases the file declares: alias name to what it stands for.</summary>
		public NameValueCollection AliasList
		{
			get
			{
				if (_AliasList == null)
					_AliasList = new NameValueCollection();
				return _AliasList;
			}
			set { _AliasList = value; }
		}
		/// <summary>The aliases the file declares, for lookup by name; null when it declares none.</summary>
		public Hashtable AliasHash
		{
			get
			{
				if (_AliasList == null || _AliasList.Count == 0)
					return null;
				Hashtable result = new Hashtable(_AliasList.Count);
				foreach (string alias in _AliasList.AllKeys)
					if (alias != null)
						result[alias] = _AliasList[alias];
				return result;
			}
		}
		public string AspPageBaseType { get; set; }
		public string CodeBehindFileName { get; set; }
		public OptionStrict OptionStrict { get; set; }
		public OptionInfer OptionInfer { get; set; }
		public OptionExplicit OptionExplicit { get; set; }
		/// <summary>The macros the file calls; null when none were recorded.</summary>
		public List<string> MacrosCalls { get; set; }
		public void RemoveMacrosCalls()
		{
			MacrosCalls = null;
		}
		public MacroInfoCollection MacroRanges
		{
			get
			{
				if (_MacroRanges == null)
					_MacroRanges = new MacroInfoCollection();
				return _MacroRanges;
			}
		}
		/// <summary>The script files the page includes.</summary>
		public StringCollection IncludedScriptFiles
		{
			get
			{
				if (_IncludedScriptFiles == null)
					_IncludedScriptFiles = new StringCollection();
				return _IncludedScriptFiles;
			}
		}
		#endregion

		#region The tree
		// SourceFile lists ISourceFile again, so these two implement IElement's members for it:
		// they build the answer of LanguageElement's own IElement members rather than call them.
		public IElementCollection Children { get { return new IElementCollection(new List<LanguageElement>(EnumerateChildren())); } }
		public TextRange FirstRange { get { return Range; } }
		public IEnumerable<Namespace> AllNamespaces { get { return CollectNodes<Namespace>(ParsedTree); } }
		public IEnumerable<TypeDeclaration> AllTypes { get { return CollectNodes<TypeDeclaration>(ParsedTree); } }
		static IEnumerable<T> CollectNodes<T>(LanguageElement parent) where T : LanguageElement
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement child = parent.Nodes[i] as LanguageElement;
				if (child == null)
					continue;
				T found = child as T;
				if (found != null)
					yield return found;
				foreach (T nested in CollectNodes<T>(child))
					yield return nested;
			}
		}
		#endregion
	}
}
