/*
 * A C++ project element that keeps a lazily created compile-unit manager in step with the
 * project's disk files, and uses that manager to parse headers and to resolve names through
 * included files. Adding, removing and renaming disk files let the base class act first and then
 * forward the change to the manager. A header is parsed by reparsing the first compile unit that
 * includes it, with the header path set on the unit; if that gives no nodes, the base parser is
 * used. Name lookups search the root elements of included parsed files and record each miss on the
 * file it was searched in.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.CppParser;
using TelraTro.ParsedFileCache;

namespace TelraTro {
	public class CppProjectElement : ProjectElement {
		#region Fields
		/// <summary>
		/// Built on first read of the CompileUnitManager property and cleared in OnClose, so a read
		/// after closing builds a fresh manager.
		/// </summary>
		private CompileUnitManager _CompileUnitManager;
		/// <summary>
		/// Set by SetFilesCache or GetParsedFilesFromSolution; while it is null, ParseIncludeFile
		/// returns null and Parse falls back to the base parser.
		/// </summary>
		private FilesCache _ParsedFiles;
		#endregion

		public CppProjectElement(string name) : base(name) { }

		public override bool SupportsCLRSettings { get { return true; } }

		#region Support of No Solution Environments

		/// <summary>
		/// Returns the name of the compile unit found by FindFirstIncludeUsage, or null for a null
		/// manager, a null or empty path, or no unit including the path.
		/// </summary>
		public static string GetFirstCppPath(CompileUnitManager manager, string includePath) {
			if (manager == null) return null;
			if (includePath == null) return null;
			if (includePath == string.Empty) return null;

			IncludeFileUsage usage = FindFirstIncludeUsage(manager, includePath);

			if (usage == null) return null;
			if (usage.HeaderFile == null) return null;

			CompileUnit unit = usage.Unit;
			if (unit == null) return null;

			string firstPath = unit.Name;
			return firstPath;
		}

		/// <summary>
		/// Takes the first unit, in the manager's Hashtable enumeration order (which has no defined
		/// order), whose FindIncludeFile returns a parsed file, and pairs that unit with the file;
		/// when several units include the same header, which one wins is not fixed.
		/// </summary>
		static IncludeFileUsage FindFirstIncludeUsage(CompileUnitManager manager, string path) {
			if (manager == null || path == null || path.Length == 0) return null;
			Hashtable units = manager.Units;
			ParsedFile includeFile = null;
			foreach (CompileUnit unit in units.Values) {
				includeFile = unit.FindIncludeFile(path);
				if (includeFile != null) {
					return new IncludeFileUsage(unit, includeFile);
				}
			}
			return null;
		}
		#endregion

		#region FindElement
		/// <summary>
		/// Tries each compile unit's include list in turn and returns the first element found, or
		/// null when no unit yields one.
		/// </summary>
		IElement FindElementInsideAllIncludes(string name) {
			IElement element = null;
			foreach (CompileUnit child in CompileUnitManager.Units.Values) {
				element = FindElementInsideIncludes(child, name);
				if (element != null) {
					return element;
				}
			}
			return null;
		}

		IElement FindElementInsideIncludes(CompileUnit unit, string name) {
			if (unit == null || name == null || name.Length == 0) return null;
			ArrayList list = unit.IncludeFileList;
			return FindInsideParsedFiles(name, list);
		}

		/// <summary>
		/// Stops at the first file that yields an element; entries that are not ParsedFile become
		/// null and are answered with null by FindElementInsideInclude, and an empty list returns
		/// null.
		/// </summary>
		IElement FindInsideParsedFiles(string name, ArrayList files) {
			IElement result = null;
			int c = files.Count;
			for (int i = 0; i < c; i++) {
				result = FindElementInsideInclude(files[i] as ParsedFile, name);
				if (result != null) {
					return result;
				}
			}
			return result;
		}

		IElement ReturnResult(IElement element) {
			return element;
		}

		/// <summary>
		/// Names already recorded as missing in this file return null at once. When the parsed file
		/// has no root elements, those of the matching source-model entry are used instead.
		/// </summary>
		IElement FindElementInsideInclude(ParsedFile file, string name) {
			if (file == null || name == null || name.Length == 0) return null;
			if (file.IsNullElement(name)) return null;
			IElementCollection elements = file.RootElements;
			if (elements == null || elements.Count == 0) {
				elements = GetFileRootElements(file.Path);
			}
			if (elements == null || elements.Count == 0) {
				return null;
			}
			name = SourceModelUtils.ReplaceAccessOperators(name);
			IElement match = elements.FindElementByFullName(name, true);
			if (match != null) return ReturnResult(match);

			// Records the normalized name as missing in this file, so a later lookup passing that
			// same name is answered by the IsNullElement check above.
			file.AddNullElement(name);
			return null;
		}

		/// <summary>
		/// Each step (disk file, source model, its file table entry) may be absent, and any absence
		/// yields null rather than an exception.
		/// </summary>
		IElementCollection GetFileRootElements(string path) {
			if (path == null || path.Length == 0) return null;
			SourceFile diskFile = FindDiskFile(path);
			if (diskFile == null) return null;
			ProjectSourceModelCache sourceModel = SourceModel;
			if (sourceModel == null || sourceModel.FileTables == null) return null;
			FileReferencesCache references = sourceModel.FileTables[diskFile] as FileReferencesCache;
			if (references == null) return null;
			return references.LiteElements;
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Reuses the solution's files cache, creating and loading it once when the solution has
		/// none; without a SolutionElement a cache with a null solution is used.
		/// </summary>
		void GetParsedFilesFromSolution() {
			SolutionElement solution = Solution as SolutionElement;
			if (solution == null) {
				_ParsedFiles = new FilesCache(null);
				return;
			}
			if (solution.FilesCache != null) {
				_ParsedFiles = solution.FilesCache as FilesCache; return;
			}
			solution.FilesCache = new FilesCache(solution);
			solution.LoadParsedFilesCache();
			_ParsedFiles = solution.FilesCache as FilesCache;
		}

		void AddCompileUnit(SourceFile fileNode) {
			CompileUnitManager manager = CompileUnitManager;
			if (manager == null) return;
			manager.AddIfNeeded(fileNode.Name);
		}

		void RemoveCompileUnit(string path) {
			CompileUnitManager manager = CompileUnitManager;
			if (manager == null) return;
			manager.Remove(path);
		}

		void RenameCompileUnit(string oldPath, string newPath) {
			CompileUnitManager manager = CompileUnitManager;
			if (manager == null) return;
			manager.Rename(oldPath, newPath);
		}

		protected override IElement FindInNestedUsingDeclarations(IElement start, string namespaceName, string name) { return null; }

		/// <summary>
		/// Gathers the using namespaces of every parsed file in the unit's include list,
		/// deduplicated through a Hashtable. The array follows the Hashtable's key order, not
		/// include order, and is empty when the file is null or has no compile unit.
		/// </summary>
		protected override string[] GetImportedNamespacesFromIncludeFiles(SourceFile file) {
			string[] result = new string[0];
			if (file == null) return result;
			CompileUnit unit = CompileUnitManager.GetCompileUnit(file.Name);
			if (unit == null) return result;
			Hashtable names = new Hashtable();
			ArrayList list = unit.IncludeFileList;
			int c = list.Count;
			for (int i = 0; i < c; i++) {
				ParsedFile include = list[i] as ParsedFile;
				if (include == null) continue;
				StringCollection usings = include.UsingList;
				if (usings == null || usings.Count == 0) continue;
				foreach (string usingNamespace in usings) {
					if (!names.ContainsKey(usingNamespace)) {
						names.Add(usingNamespace, usingNamespace);
					}
				}
			}
			result = new string[names.Keys.Count];
			names.Keys.CopyTo(result, 0);
			return result;
		}
		#endregion

		#region overrides
		/// <summary>
		/// Dropping the manager before the base close means any later read of the property starts
		/// from an empty manager.
		/// </summary>
		protected override void OnClose() {
			_CompileUnitManager = null;
			base.OnClose();
		}
		#endregion

		#region Include file support methods
		public void Define(string name) {
			if (name == null) return;
			CompileUnitManager.Define(name);
		}

		/// <summary>
		/// A null or empty definition is treated as a define with no value.
		/// </summary>
		public void Define(string name, string definition) {
			if (name == null) return;
			if (definition == null || definition.Length == 0) {
				Define(name);
				return;
			}
			DefineConst constant = new DefineConst(definition);
			CompileUnitManager.Define(name, constant);
		}

		/// <summary>
		/// Each entry is defined by name only; null entries are skipped by Define(string).
		/// </summary>
		public void Define(string[] definitions) {
			if (definitions == null) return;
			int c = definitions.Length;
			for (int i = 0; i < c; i++) {
				Define(definitions[i]);
			}
		}

		/// <summary>
		/// Replaces the contents of the manager's system path list in place, or creates the list if
		/// absent; a null argument leaves the existing list unchanged.
		/// </summary>
		public void SetSystemIncludePaths(string[] paths) {
			if (paths == null) return;
			StringCollection list = CompileUnitManager.SystemPathFileList;
			if (list == null) { 
				list = new StringCollection(); 
				CompileUnitManager.SystemPathFileList = list;
			} else list.Clear();
			list.AddRange(paths);
		}

		/// <summary>
		/// Replaces the disk file's macro ranges with those of the parsed file; when the parsed
		/// file has no ranges, the disk file keeps its current ones.
		/// </summary>
		public void SynchronizeCppDiskFile(string path, ParsedFile include) {
			if (path == null || path.Length == 0 || include == null) return;
			MacroInfoCollection ranges = include.MacroRanges;
			if (ranges == null || ranges.Count == 0) return;
			SourceFile file = DiskFilesManager.FindDiskFile(path);
			if (file == null) return;
			file.MacroRanges.Clear();
			if (ranges != null) {
				file.MacroRanges.AddRange(ranges);
			}
		}

        /// <summary>
        /// A non-null file is attached to this project and synchronized with the registered disk
        /// file. The registered object is then replaced by file, even when file is null.
        /// </summary>
        public void SynchronizeCppDiskFile(string path, SourceFile file) {
			if (path == null || path.Length == 0) return;
			SourceFile diskFile = DiskFilesManager.FindDiskFile(path);
			if (diskFile == null) return;
			if (file != null) {
				file.AssignProject(this);
				diskFile.Synchronize(file);
			}
			DiskFilesManager.ReplaceObject(diskFile, file);
		}

		/// <summary>
		/// Returns null when there is no parser, document or files cache, or when no compile unit
		/// includes the document's file.
		/// </summary>
		public LanguageElement ParseIncludeFile(ParserCpp parser, ParserContext context, ISourceReader reader) {
			if (parser== null || context.Document == null || _ParsedFiles == null) return null;
			string includeFilePath = context.Document.FullName;
			IncludeFileUsage usage = FindFirstIncludeUsage(CompileUnitManager, includeFilePath);
			if (usage == null || usage.HeaderFile == null) return null;
			CompileUnit unit = usage.Unit;
			// Clearing defines and declared types keeps state from an earlier parse of this unit
			// out of the new pass.
			unit.ClearDefines();
			unit.DeclaredTypes.Clear();
			unit.IncludeFilePath = null;
			// The parser fills this source file while parsing the unit, which is why it is read
			// back as the result inside the try.
			unit.IncludeFile = context.SourceFile;
			LanguageElement result = null;
			try {
				unit.IncludeFilePath = usage.HeaderFile.Path;
				parser.Parse(unit, unit.Name);
				result = unit.IncludeFile;
			}
			finally {
				unit.IncludeFilePath = null;
				unit.IncludeFile = null;
			}
			// For some reason, unit.IncludeFile does not set context.Context.
			if (context.Context == null) {
				context.Context = result;
			}
			return result;
		}

		/// <summary>
		/// Parsers other than ParserCpp go straight to the base class. An include parse that
		/// returns null or a node with no children is replaced by the base parse, and a SourceFile
		/// result is bound to the context's document.
		/// </summary>
		public override LanguageElement Parse(ParserContext context, ISourceReader reader) {
			ParserBase parser = GetAppropriateParser(context);
			if (!(parser is ParserCpp)) {
				return base.Parse(context, reader);
			}
			LanguageElement result = ParseIncludeFile(parser as ParserCpp, context, reader);
			// For Appearance and other purposes, we should have a LanguageElement returned
			if (result == null || result.NodeCount == 0) {
				result = base.Parse(context, reader);
			}
			SourceFile file = null;
			if (result != null) {
				file = result as SourceFile;
			}
			if (file != null) {
				file.SetDocument(context.Document);
			}
			return result;
		}

		/// <summary>
		/// An empty filePath searches every unit. Otherwise the order is: the includes of the unit
		/// named filePath, then the header itself and its own includes within the first unit that
		/// includes filePath, then that unit's whole include list.
		/// </summary>
		public override IElement FindElementInsideIncludes(string filePath, string name) {
			if (name == null || name.Length == 0) return null;
			if (filePath == null || filePath.Length == 0) return FindElementInsideAllIncludes(name);
			IElement result = null;
			CompileUnit unit = CompileUnitManager.GetCompileUnit(filePath);
			if (unit != null) {
				result = FindElementInsideIncludes(unit, name);
				if (result != null) {
					return result;
				}
			}
			IncludeFileUsage usage = FindFirstIncludeUsage(CompileUnitManager, filePath);
			if (usage == null || usage.Unit == null || usage.HeaderFile == null) return null;
			result = FindInsideParsedFile(name, usage.HeaderFile);
			if (result != null){ 
				return result;
			}
			return FindElementInsideIncludes(usage.Unit, name);
		}

		/// <summary>
		/// Searches the header's own elements before its direct includes.
		/// </summary>
		IElement FindInsideParsedFile(string name, ParsedFile parsedFile) {
			IElement result = FindElementInsideInclude(parsedFile, name);
			if (result != null) return result;
			result = FindInsideParsedFiles(name, parsedFile.IncludeFileList);
			return result;
		}

		/// <summary>
		/// Limits directly visible members to elements of type NamespaceCollection.
		/// </summary>
		public override IElementFilter GetDirectlyVisibleMembersFilter() {
			return new ElementTypeFilter(LanguageElementType.NamespaceCollection);
		}
		#endregion

		#region .cpp/.h synchronization support
		public override FilesCacheBase CreateFilesCache(SolutionElement solution) {
			return new FilesCache(solution);
		}

		/// <summary>
		/// Sets the same cache on this element and on the manager, so ParsedFilesCache returns what
		/// was set here; caches that are not FilesCache are ignored.
		/// </summary>
		public override void SetFilesCache(FilesCacheBase cache) {
			if (cache == null) return;
			FilesCache parsedFiles = cache as FilesCache;
			if (parsedFiles == null) return;
			_ParsedFiles = parsedFiles;
			CompileUnitManager.ParsedFiles = parsedFiles;
		}

		/// <summary>
		/// The compile unit is added only when the base class returned a file.
		/// </summary>
		public override SourceFile AddDiskFile(string path, bool addXaml) {
			SourceFile result = base.AddDiskFile(path, addXaml);
			if (result != null) {
				AddCompileUnit(result);
			}
			return result;
		}

		/// <summary>
		/// The manager is told of the removal whatever the base call did.
		/// </summary>
		public override void RemoveDiskFile(string path, bool removeXaml) {
			base.RemoveDiskFile(path, removeXaml);
			RemoveCompileUnit(path);
		}

		public override void RenameDiskFile(string oldName, string newName, bool renameXaml) {
			base.RenameDiskFile(oldName, newName, renameXaml);
			RenameCompileUnit(oldName, newName);
		}
		#endregion
		#region Private classes
		/// <summary>
		/// Pairs a compile unit with the parsed header it includes, as found by
		/// FindFirstIncludeUsage.
		/// </summary>
		class IncludeFileUsage {
			CompileUnit _Unit;
			ParsedFile _HeaderFile;

			public IncludeFileUsage(CompileUnit unit, ParsedFile headerFile) {
				_Unit = unit;
				_HeaderFile = headerFile;
			}

			public CompileUnit Unit { get { return _Unit; } }
			public ParsedFile HeaderFile { get { return _HeaderFile; } }
		}
		#endregion

		/// <summary>
		/// Never returns null: the manager is created on demand with the project's file path and
		/// this project as owner.
		/// </summary>
		public CompileUnitManager CompileUnitManager {
			get {
				if (_CompileUnitManager == null) {
					_CompileUnitManager = new CompileUnitManager();
					_CompileUnitManager.FullName = FilePath;
					_CompileUnitManager.Project = this;
				}
				return _CompileUnitManager;
			}
		}

		/// <summary>
		/// Reading this creates the manager if none exists yet.
		/// </summary>
		public override FilesCacheBase ParsedFilesCache { get { return CompileUnitManager.ParsedFiles; } }
	}
}
