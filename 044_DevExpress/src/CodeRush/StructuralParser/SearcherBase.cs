/*
 * Finds references to one declaration inside scopes such as a solution, project, source file,
 * type, namespace, member or single element, by walking element trees and asking the abstract
 * CheckElement whether each element refers to it. Search resets per-search state, maps the
 * declaration to its snapshot copy when UseProjectCache is on, prepares the scopes and sends each
 * through SearchInScope. Project files are first narrowed by the declaration's names, and the
 * candidate line numbers of the current file limit which elements are descended into. Found
 * elements are collected, optionally skipping a second hit at the same path and range, and the
 * walk stops when the requested count is reached or the viewer aborts. Thread-static fields let
 * searches on one thread share resolved declarations and per-project file lists between
 * CacheSolutionSearchResults and ClearSolutionSearchResults.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Subclasses supply Supports and CheckElement. The fields hold the state of one running
	/// search, and PerformFar resets them in its finally block.
	/// </summary>
	public abstract class SearcherBase : ISearcher, IElementVisitor {
		private ISourceTreeResolver _Resolver;
		private IElementCollection _References;
		/// <summary>
		/// The reference limit passed to Search. Zero or less means no limit, because
		/// CollectReference only stops when this is positive.
		/// </summary>
		private int _ReferencesCount;
		/// <summary>
		/// Set when the limit is reached or the viewer reports an abort. Every loop over scopes,
		/// files or children checks it after each item.
		/// </summary>
		private bool _Stop;
		/// <summary>
		/// Location strings of collected references, each stored as both key and value, used to
		/// skip duplicates.
		/// </summary>
		private Hashtable _ReferenceRanges;
		private IElement _Declaration;
		/// <summary>
		/// Kept in step with Declaration by its setter. When true, line filtering is turned off for
		/// every element.
		/// </summary>
		private bool isIndexedProperty;
		/// <summary>
		/// Candidate line numbers of the current filtered file, sorted ascending so
		/// FilterScopeByLines can stop at the first line past an element's end.
		/// </summary>
		private int[] _Lines;
		private SourceFile _File;
		private IProjectElement _ActiveProject;
		/// <summary>
		/// Maps a project to its FilteredSourceFile array. A project appears here only if filtering
		/// found at least one candidate file, and SearchInSolutionElement searches only those
		/// projects.
		/// </summary>
		private Hashtable _ProjectsFilteredFiles;
		/// <summary>
		/// Sum of candidate file counts, counted once per project, and used as the progress total.
		/// </summary>
		private int _TotalCount;
		private int _ProcessedCount;
		private bool _UsesExternalResolver;
		DevExpress.CodeRush.Common.Processing.IProcessingViewer _Viewer;
		private bool _CheckOverriden = true;
		private bool _UseProjectCache = true;
		private bool _UseFilters = true;
		private bool _CheckReferenceLocation = true;
		[ThreadStatic] static IElement _OldSolutionSearchDeclaration;
		[ThreadStatic] static Hashtable _OldProjectFilteredFiles;
		[ThreadStatic] static bool _CacheProjectFilteredFiles;
		/// <summary>
		/// Original declaration to snapshot declaration. Non-null only between
		/// CacheSolutionSearchResults and ClearSolutionSearchResults on this thread.
		/// </summary>
		[ThreadStatic] static Dictionary<IElement, IElement> _CachedDeclarations;

		public SearcherBase(ISourceTreeResolver resolver) {
			_Resolver = resolver;
		}
		/// <summary>
		/// A null file leaves the previous _File and _Lines in place. Otherwise the array returned
		/// by file.Lines is sorted in place before it is stored.
		/// </summary>
		void AssignFilterSettings(FilteredSourceFile file) {
			if (file == null)
				return;
			int[] lines = file.Lines;
			Array.Sort(lines);
			_Lines = lines;
			_File = file.File;
		}
		void ClearFilterSettings() {
			_File = null;
			_Lines = null;
		}
		/// <summary>
		/// Makes the scope's project active and, for a source file or for a member when no file
		/// filter is set yet, looks up that file's filtered entry and loads its lines. A type or
		/// namespace only sets the project, because SearchInPartialElement later filters each of
		/// its files separately.
		/// </summary>
		void AssignFilterSettingsIfNeeded(IElement scope) {
			if (scope == null)
				return;
			if (!UseFilters) return;
			IProjectElement proj = scope.Project;
			if (proj == null) return;
			// Each scope's project becomes the active one. SearchInProjectElement and the end of
			// the search clear it.
			_ActiveProject = proj;
			if (_File != null || ElementFilters.IsTypeOrNamespace(scope)) {
				if (!(scope is SourceFile)) return;
			}
			SourceFile file = scope as SourceFile;
			if (file == null && ElementFilters.IsMember(scope))
				file = scope.FirstFile as SourceFile;
			if (file == null) return;
			// Filtered entries are matched by reference against proxies in
			// FindFilteredFileForProxy, so the file must be turned into its proxy first.
			file = file.GetSourceFileProxy();
			// A null result leaves _File unchanged, so if none was set, SearchInSourceFile then
			// returns without searching.
			FilteredSourceFile f = FilterDiskFile(_ActiveProject, file);
			AssignFilterSettings(f);
		}
		/// <summary>
		/// Elements go straight to SearchInElement with no scope dispatch or progress step, unlike
		/// SearchInScopes.
		/// </summary>
		void SearchInElements(IEnumerable<IElement> list) {
			if (list == null) return;
			foreach (IElement scope in list) {
				SearchInElement(scope);
				if (_Stop) return;
			}
		}
		void SearchInScopes(IEnumerable<IElement> list) {
			if (list == null) return;
			foreach (IElement scope in list) {
				SearchInScope(scope);
				if (_Stop) return;
			}
		}
		void SearchInAttributeList(IAttributeElementCollection list) {
			if (list == null) return;
			for (int i = 0; i < list.Count; i++) {
				SearchInElement(list[i]);
				if (_Stop) break;
			}
		}
		/// <summary>
		/// Returning false makes the element be searched in full: filters off, an indexed property
		/// declaration, no range data at all, or a type parameter.
		/// </summary>
		bool CanFilterScopeByLines(IElement scope) {
			if (scope == null) return false;
			if (!UseFilters) return false;
			if (isIndexedProperty) return false;
			if (scope.NameRanges == null && scope.Ranges == null) return false;
			if (scope is ITypeParameter) return false;
			return true;
		}
		/// <summary>
		/// Yields each position in the element's file list whose proxy is the given file.
		/// FilterScopeByLines uses these positions to pick the matching entry of the element's
		/// ranges.
		/// </summary>
		IEnumerable<int> GetFileIndexes(ISourceFileCollection files, SourceFile file) {
			if (files == null || file == null) yield break;
			int count = files.Count;
			for (int i = 0; i < count; i++) {
				SourceFile f = files[i] as SourceFile;
				if (f == null) continue;
				SourceFile proxy = f.GetSourceFileProxy();
				if (proxy != file) continue;
				yield return i;
			}
		}
		/// <summary>
		/// Widens each name range by union with the same-index range of every child. If any child
		/// has no ranges, it returns null and the caller searches the whole element.
		/// </summary>
		ITextRangeCollection GetMergedRangesFromChildren(IElement scope, ITextRangeCollection nameRanges) {
			TextRangeCollection res = new TextRangeCollection();
			res.AddRange(nameRanges);
			foreach (IElement child in scope.Children) {
				ITextRangeCollection childRanges = GetElementRanges(child, false);
				if (childRanges == null || childRanges.Count == 0)
					return null;
				for (int i = 0; i < childRanges.Count; i++)
					res[i] = TextRange.Union((TextRange)res[i], childRanges[i]);
			}
			return res;
		}
		/// <summary>
		/// Prefers Ranges and falls back to NameRanges. An element with name ranges and children
		/// gets merged ranges only when getMergedRanges is true. The merge passes false, so a child
		/// that would itself need merging yields null.
		/// </summary>
		ITextRangeCollection GetElementRanges(IElement scope, bool getMergedRanges) {
			bool hasRanges = scope.Ranges != null && scope.Ranges.Count > 0;
			bool hasNameRanges = scope.NameRanges != null && scope.NameRanges.Count > 0;
			bool hasChildren = scope.Children != null && scope.Children.Count > 0;
			if (hasRanges)
				return scope.Ranges;
			else if (hasNameRanges) {
				if (hasChildren) {
					if (!getMergedRanges)
						return null;
					return GetMergedRangesFromChildren(scope, scope.NameRanges);
				}
				else
					return scope.NameRanges;
			}
			else
				return null;
		}
		void FilterScopeByLines(IElement scope, ref bool searchInElement) {
			if (!CanFilterScopeByLines(scope)) {
				searchInElement = true;
				return;
			}
			// With no candidate lines the caller's value, true in SearchInElement, is kept.
			if (_Lines == null || _Lines.Length == 0) return;
			searchInElement = false;
			ISourceFileCollection files = scope.Files;
			if (files == null || files.Count == 0) {
				searchInElement = true;
				return;
			}
			// If the current file is not among the element's files, no index is yielded and the
			// element stays excluded.
			IEnumerable<int> indexes = GetFileIndexes(files, _File);
			if (indexes == null) return;
			ITextRangeCollection ranges = GetElementRanges(scope, true);
			if (ranges == null || ranges.Count == 0) {
				searchInElement = true;
				return;
			}
			foreach (int index in indexes) {
				TextRange range = ranges[index];
				// An empty start or end means the span is unknown, so the element is searched
				// rather than skipped.
				if (range.Start.IsEmpty || range.End.IsEmpty) {
					searchInElement = true;
					return;
				}
				int beg = range.Start.Line;
				int end = range.End.Line;
				for (int i = 0; i < _Lines.Length; i++) {
					int line = _Lines[i];
					if (line > end) break;
					if (line >= beg && line <= end) {
						searchInElement = true;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Reuses the previous solution search's project map when the same declaration is searched
		/// again with thread caching on. Otherwise it filters every project, which fills
		/// _ProjectsFilteredFiles through AddToFilteredFiles.
		/// </summary>
		void SearchInSolutionElement(ISolutionElement solution) {
			if (solution == null) return;
			IProjectElementCollection list = solution.Projects;
			if (Declaration == _OldSolutionSearchDeclaration && _CacheProjectFilteredFiles)
				_ProjectsFilteredFiles = _OldProjectFilteredFiles;
			else {
				foreach (IProjectElement project in list)
					FilterDiskFiles(project);
				if (_CacheProjectFilteredFiles) {
					_OldSolutionSearchDeclaration = Declaration;
					_OldProjectFilteredFiles = _ProjectsFilteredFiles;
				}
			}
			foreach (IProjectElement project in list) {
				if (_ProjectsFilteredFiles.ContainsKey(project)) {
					SearchInProjectElement(project);
					if (_Stop) return;
				}
			}
		}
		/// <summary>
		/// The project stays active only for this call. The finally block clears it even when the
		/// search throws.
		/// </summary>
		void SearchInProjectElement(IProjectElement project) {
			_ActiveProject = project;
			try {
				SearchInDiskFiles(_ActiveProject);
			} finally {
				_ActiveProject = null;
			}
		}
		/// <summary>
		/// Searches the project's cached snapshot of the file rather than the file element itself.
		/// It needs _File, which AssignFilterSettingsIfNeeded or an earlier SearchInFilteredFile
		/// sets, and it clears the filter afterwards.
		/// </summary>
		void SearchInSourceFile(ISourceFile scope) {
			AssignFilterSettingsIfNeeded(scope);
			IProjectElement proj = _ActiveProject;
			SourceFile file = _File;
			if (file == null) return;
			// Paired with EndThreadHandling in the finally block, so the file is released even if
			// matching throws.
			file.StartThreadHandling();
			try {
				IEnumerable<IElement> list = null;
				// The snapshot is fetched under a lock on the file, but the elements are walked
				// after the lock is released.
				lock(file) {
					ProjectSourceModelCache projectScope = proj.SourceModel as ProjectSourceModelCache;
					if (projectScope != null)
						list = projectScope.GetFileSnapshot(file.Name);
				}
				if (list != null)
					SearchInElements(list);
			}
			finally {
				file.EndThreadHandling();
				ClearFilterSettings();
			}
		}
		/// <summary>
		/// An empty range gives null, which IsReferenceCollected treats as already collected, so
		/// with location checks on, such an element is never added.
		/// </summary>
		string GetLocationString(string path, SourceRange range) {
			if (range.IsEmpty) return null;
			if (path == null) path = string.Empty;
			return string.Format("[path: {0}][range: {1}]", path, range);
		}
		/// <summary>
		/// Falls back to the element's own project when none is active, and resets it on exit only
		/// in that case.
		/// </summary>
		void SearchInElement(IElement element) {
			bool resetProj = false;
			if (_ActiveProject == null) {
				resetProj = true;
				IProjectElement proj = element.Project;
				_ActiveProject = proj;
			}
			try {
				bool searchInElement = true;
				FilterScopeByLines(element, ref searchInElement);
				// An element excluded by line filtering still has its attribute list searched.
				if (!searchInElement && element is IHasAttributes)
					SearchInAttributeList(((IHasAttributes)element).Attributes);
				if (searchInElement) {
					if (CheckElement(element, Declaration)) {
						bool needStop = AddFoundReference(element);
						// Reaching the limit returns before the element's children and query
						// translation are searched.
						if (needStop) return;
					}
					SearchInChildren(element);
					// A query's translated expression is searched as another tree, unless it is
					// itself a translation.
					SearchInQueryTranslation(element);
				}
			}
			finally {
				if (resetProj)
					_ActiveProject = null;
			}
		}
		bool AddFoundReference(IElement element) {
			if (CheckReferenceLocation)
				return AddFoundReferenceWithLocationCheck(element);
			else 
				return CollectReference(element, null);
		}
		/// <summary>
		/// Builds the location from the first name range and the first file, and collects the
		/// element only if that location is new. The &amp;&amp; makes sure a duplicate is not
		/// added.
		/// </summary>
		bool AddFoundReferenceWithLocationCheck(IElement element) {
			ITextRangeCollection ranges = element.NameRanges;
			TextRange range = ranges.Count > 0 ? ranges[0] : TextRange.Empty;
			ISourceFileCollection files = element.Files;
			SourceFile file = files.Count > 0 ? files[0] as SourceFile : null;
			string path = file != null ? file.FilePath : null;
			string location = GetLocationString(path, range);
			return !IsReferenceCollected(location) && CollectReference(element, location);
		}
		/// <summary>
		/// Records the location, adds the element and raises ReferenceFound, then reports stop when
		/// the count equals a positive limit. For example, a limit of 1 stops after the first
		/// reference.
		/// </summary>
		bool CollectReference(IElement element, string location) {
			if (!string.IsNullOrEmpty(location))
				_ReferenceRanges.Add(location, location);
			_References.Add(element);
			OnReferenceFound(element);
			if (_ReferencesCount > 0 && _ReferencesCount == _References.Count) {
				_Stop = true;
				return true;
			}
			return false;
		}
		bool IsReferenceCollected(string location) {
			return location == null || location.Length == 0 || _ReferenceRanges.ContainsKey(location);
		}
		/// <summary>
		/// CheckChildren lets a subclass prune an element's subtree. AllChildren is walked in
		/// order, and each child is filtered and matched on its own.
		/// </summary>
		void SearchInChildren(IElement element) {
			if (element == null) return;
			if (!CheckChildren(element)) return;
			IEnumerable<IElement> children = element.AllChildren;
			if (children == null) return;
			foreach (IElement child in children) {
				SearchInElement(child);
				if (_Stop) break;
			}
		}
		/// <summary>
		/// Returning false for a translation that is itself a translation keeps
		/// SearchInQueryTranslation from following translations of translations.
		/// </summary>
		bool CanSearchInQueryTranslation(IExpression translation) {
			if (translation == null)
				return false;
			var query = translation as QueryExpression;
			if (query != null && query.IsTranslation)
				return false;
			return true;
		}
		void SearchInQueryTranslation(IElement element) {
			IQueryExpression query = element as IQueryExpression;
			if (query == null) return;
			IExpression translation = query.Translation;
			if (!CanSearchInQueryTranslation(translation))
				return;
			SearchInElement(translation);
		}
		/// <summary>
		/// A type or namespace is searched by scanning the snapshot of every file it spans, each
		/// filtered separately, until the walk stops.
		/// </summary>
		void SearchInPartialElement(IElement scope) {
			if (scope == null || scope.Files == null) return;
			foreach (ISourceFile file in scope.Files) {
				SearchInSourceFile(file);
				if (_Stop) return;
			}
		}
		/// <summary>
		/// Loads the member's file filter, searches the member tree, then clears the filter.
		/// </summary>
		void SearchInMember(IElement scope) {
			if (scope == null) return;
			AssignFilterSettingsIfNeeded(scope);
			SearchInElement(scope);
			ClearFilterSettings();
		}
		/// <summary>
		/// Check order matters: containers first, then a file that has a project, then type or
		/// namespace, then member, then any other element. Only source files count toward progress
		/// in OnItemProcessed.
		/// </summary>
		void SearchInScope(IElement scope) {
			if (scope is ISolutionElement)
				SearchInSolutionElement((ISolutionElement)scope);
			else if (scope is IProjectElement)
				SearchInProjectElement((IProjectElement)scope);
			else if (scope is ISourceFile && scope.Project != null)
				SearchInSourceFile((ISourceFile)scope);
			else if (ElementFilters.IsTypeOrNamespace(scope))
				SearchInPartialElement(scope);
			else if (ElementFilters.IsMember(scope))
				SearchInMember(scope);
			else if (scope != null)
				SearchInElement(scope);
			OnItemProcessed(scope);
		}
		/// <summary>
		/// Returns the name without an "Attribute" suffix, compared case-insensitively unless the
		/// project is case-sensitive. For example, "ObsoleteAttribute" gives { "Obsolete" }. A name
		/// without the suffix gives an empty array.
		/// </summary>
		string[] GetAttributeNames(string name, bool isCaseSensitive) {
			List<string> list = new List<string>();
			string compName = isCaseSensitive ? name : name.ToLower();
			string attributeStr = isCaseSensitive ? "Attribute" : "attribute";
			if (compName.EndsWith(attributeStr)) {
				int len = name.Length - attributeStr.Length;
				list.Add(name.Substring(0, len));
			}
			return list.ToArray();
		}
		/// <summary>
		/// In Visual Basic, an auto-implemented property is also searched under "_" + Name. The name comes
		/// from Declaration, not from the argument.
		/// </summary>
		protected bool CanAccessFieldForAutoImplementedProperty(IElement declaration, out string fieldName) {
			fieldName = string.Empty;
			if (declaration == null) return false;
			IPropertyElement prop = declaration as IPropertyElement;
			if (prop == null) return false;
			if (!prop.IsAutoImplemented)
				return false;
			// The language is taken from Declaration, so the argument only decides whether the
			// property qualifies.
			if (ParserServices.HasLanguageService) {
				string lang = ParserServices.LanguageService.GetLanguageID(Declaration);
				if (ParserLanguage.FromString(lang) == ParserLanguageID.Basic) {
					fieldName = "_" + Declaration.Name;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// In Visual Basic, an event is also searched under Name + "Event".
		/// </summary>
		protected bool CanAccessFieldForEvent(IElement declaration, out string fieldName) {
			fieldName = string.Empty;
			if (declaration == null) return false;
			IEventElement eventElem = declaration as IEventElement;
			if (eventElem == null) return false;
			if (ParserServices.HasLanguageService) {
				string lang = ParserServices.LanguageService.GetLanguageID(Declaration);
				if (ParserLanguage.FromString(lang) == ParserLanguageID.Basic) {
					fieldName = Declaration.Name + "Event";
					return true;
				}
			}
			return false;
		}
		FilteredSourceFile[] FilterDiskFiles(IProjectElement project) {
			return FilterDiskFiles(project, null);
		}
		/// <summary>
		/// Filters the project for one file and returns that file's entry, or null when it is not a
		/// candidate.
		/// </summary>
		FilteredSourceFile FilterDiskFile(IProjectElement project, SourceFile file) {
			FilteredSourceFile[] files = FilterDiskFiles(project, file);
			if (files == null || files.Length == 0)
				return null;
			return FindFilteredFileForProxy(files, file);
		}
		FilteredSourceFile FindFilteredFileForProxy(FilteredSourceFile[] files, SourceFile proxy) {
			if (files == null || proxy == null) return null;
			for (int i = 0; i < files.Length; i++) {
				FilteredSourceFile fil = files[i];
				if (fil == null) continue;
				if (fil.File == proxy)
					return fil;
			}
			return null;
		}
		bool FilesContainsProxy(FilteredSourceFile[] files, SourceFile proxy) {
			return FindFilteredFileForProxy(files, proxy) != null;
		}

		/// <summary>
		/// Returns the candidate files of a project for the declaration's names. A cached array is
		/// reused with a null proxy, or when it holds the given proxy.
		/// </summary>
		FilteredSourceFile[] FilterDiskFiles(IProjectElement project, SourceFile proxy) {
			FilteredSourceFile[] res = _ProjectsFilteredFiles[project] as FilteredSourceFile[];
			if (res != null && (proxy == null || FilesContainsProxy(res, proxy)))
				return res;
			// The search list is the declaration names, plus their cleaned forms where they
			// differ, plus names specific to the declaration's kind.
			StringCollection findList = new StringCollection();
			string[] names = GetDeclarationName(Declaration);
			if (names == null) return null;
			findList.AddRange(names);
			string[] clearNames = SourceModelUtils.CleanUpNames(names);
			for (int i = 0; i < clearNames.Length; i++) {
				string s = clearNames[i];
				// Each cleaned name is compared with the name at the same index, so CleanUpNames
				// is expected to keep the order of the names.
				if (string.CompareOrdinal(names[i], s) != 0)
					findList.Add(s);
			}
			if (Declaration is IMethodElement) {
				IMethodElement method = (IMethodElement)Declaration;
				// A constructor's names hold the class name from GetDeclarationName. The method's
				// own name and the "$this$" and "$base$" tokens are added to the list.
				if (method.IsConstructor) {
					if (Array.IndexOf(names, method.Name) < 0)
						findList.Add(method.Name);
					findList.Add("$this$");
					findList.Add("$base$");
				}
			}
			else if (Declaration is ITypeElement) {
				string[] attribs = GetAttributeNames(names[0], project.IsCaseSensitive(Declaration));
				if (attribs != null && attribs.Length != 0)
					findList.AddRange(attribs);
			}
			else if (Declaration is IPropertyElement) {
				string fieldName;
				if (CanAccessFieldForAutoImplementedProperty(Declaration, out fieldName))
					findList.Add(fieldName);
			}
			else if (Declaration is IEventElement) {
				string fieldName;
				if (CanAccessFieldForEvent(Declaration, out fieldName))
					findList.Add(fieldName);
			}
			if (proxy == null)
				res = project.FilterDiskFiles(findList);
			else
				res = project.FilterDiskFile(findList, proxy);
			// An empty result is not cached, so the project stays out of the map, is skipped by
			// solution searches and is filtered again on the next call.
			if (res != null && res.Length != 0) {
				AddToFilteredFiles(project, res);
				return res;
			}
			return null;
		}
		void AddToFilteredFiles(IProjectElement project, FilteredSourceFile[] files) {
			// A project filtered again (for a proxy its files lack) replaces its files.
			if (!_ProjectsFilteredFiles.ContainsKey(project))
				_TotalCount += files.Length;
			_ProjectsFilteredFiles[project] = files;
		}
		/// <summary>
		/// Each candidate file loads its line filter and goes through SearchInScope, so each counts
		/// as one progress step.
		/// </summary>
		void SearchInDiskFiles(IProjectElement project) {
			FilteredSourceFile[] files = FilterDiskFiles(project);
			if (files == null) return;
			for (int i = 0, count = files.Length; i < count; i++) {
				FilteredSourceFile file = files[i];
				SearchInFilteredFile(file);
				if (_Stop) break;
			}
		}
		void SearchInFilteredFile(FilteredSourceFile file) {
			if (file == null) return;
			AssignFilterSettings(file);
			SearchInScope(file.File);
		}
		/// <summary>
		/// Releases the disk files of the scope's project, or of the scope itself when it is a
		/// project. PerformFar calls this after a search when UseProjectCache is on.
		/// </summary>
		void ReleaseProjectFiles(IElement scope) {
			if (scope == null) return;
			IProjectElement proj = scope is IProjectElement ? (IProjectElement)scope : scope.Project;
			if (proj != null)
				proj.ReleaseAllDiskFiles();
		}
		void ReleaseSolutionFiles(IElement scope) {
			if (scope is ISolutionElement) {
				ISolutionElement sol = (ISolutionElement)scope;
				foreach (IElement proj in sol.Projects)
					ReleaseProjectFiles(proj);
			}
			else
				ReleaseProjectFiles(scope);
		}
		void ReleaseSolutionFiles(IElementCollection scopes) {
			if (scopes == null) return;
			for (int i = scopes.Count, j = 0; j < i; j++)
				ReleaseSolutionFiles(scopes[j]);
		}
		/// <summary>
		/// Gives a constructor its class name and a CSS selector its class-selector name, or else
		/// its hash-selector name. FilterDiskFiles uses only the first name for attribute suffixes.
		/// </summary>
		protected virtual string[] GetDeclarationName(IElement declaration) {
			if (declaration == null) return null;
			string name = declaration.Name;
			if (declaration is IMethodElement) {
				IMethodElement m = (IMethodElement)declaration;
				if (m.IsConstructor && declaration.Parent != null)
					name = declaration.Parent.Name;
			}
			if (declaration is ICssSelector) {
				name = LiteModelUtils.GetCssClassSelectorName((ICssSelector)declaration);
				if (string.IsNullOrEmpty(name))
					name = LiteModelUtils.GetCssHashSelectorName((ICssSelector)declaration);
			}
			return new string[] { name };
		}
		/// <summary>
		/// Falls back to the given element when no snapshot counterpart exists.
		/// </summary>
		IElement FindElementInSnapshotStructure(IElement element) {
			IElement res = LiteModelUtils.FindElementInSnapshotStructure(element);
			if (res != null)
				return res;
			return element;
		}
		/// <summary>
		/// Solutions, projects and files are kept as they are. Other scopes are mapped into the
		/// snapshot model only when the project cache is used.
		/// </summary>
		IElement PrepareScope(IElement scope) {
			if (scope == null) return null;
			if (scope is ISourceFile || scope is IProjectElement || scope is ISolutionElement)
				return scope;
			if (!UseProjectCache)
				return scope;
			return FindElementInSnapshotStructure(scope);
		}
		IEnumerable<IElement> PrepareScopes(IElementCollection scopes) {
			if (scopes == null || scopes.Count == 0 ) yield break;
			for (int i = 0, count = scopes.Count; i < count; i++) {
				IElement scope = PrepareScope(scopes[i]);
				if (scope == null) continue;
				yield return scope;
			}
		}
		/// <summary>
		/// PerformFar passes Declaration, so a method resolves to its prototype and a variable to
		/// its field prototype. Null keeps the current declaration.
		/// </summary>
		IElement FindStartDeclaration(IElement active) {
			if (active == null) return null;
			if (active is IMethodElement) {
				IMethodPrototypeElement proto = Resolver.FindPrototype((IMethodElement)Declaration);
				if (proto != null)
					return proto;
			}
			else if (active is IBaseVariable) {
				IFieldElement field = Resolver.FindPrototype((IBaseVariable)active);
				if (field != null)
					return field;
			}
			return null;
		}
		/// <summary>
		/// Search syncs project symbols once, then disables syncing until the search ends.
		/// </summary>
		private void SyncProjectSymbols() {
			SolutionElement sol = ParserServices.SourceModelService.ActiveSolution;
			if (sol != null)
				sol.SyncProjectSymbols();
		}
		private void DisableProjectSymbolsSync() {
			SolutionElement sol = ParserServices.SourceModelService.ActiveSolution;
			if (sol != null)
				sol.DisableProjectSymbolsSync();
		}
		private void EnableProjectSymbolsSync() {
			SolutionElement sol = ParserServices.SourceModelService.ActiveSolution;
			if (sol != null)
				sol.EnableProjectSymbolsSync();
		}
		protected virtual bool CheckChildren(IElement declaration) {
			return true;
		}
		protected virtual bool DeclarationsMatch(IElement first, IElement second) {
			return DeclarationsMatch(first, second, true);
		}
		protected virtual bool DeclarationsMatch(IElement first, IElement second, bool checkOverriden) {
			return LiteModelUtils.DeclarationsMatch(Resolver, first, second, checkOverriden);
		}
		/// <summary>
		/// True as soon as any prototype matches. A null or empty array gives false.
		/// </summary>
		protected virtual bool DeclarationsMatch(IElement declaration, IElement[] prototypes) {
			if (prototypes == null || prototypes.Length == 0) return false;
			for (int i = prototypes.Length, j = 0; j < i; j++) {
				bool res = DeclarationsMatch(declaration, prototypes[j]);
				if (res) return res;
			}
			return false;
		}
		/// <summary>
		/// A case-insensitive check rejects early. With no active project the default comparison
		/// decides. A case-sensitive project then repeats the check with case, so "Foo" against
		/// "foo" passes the first step and fails the second.
		/// </summary>
		protected virtual bool NamesMatch(IElement element, string name) {
			bool res = LiteModelUtils.NamesMatch(element, name, false, true);
			if (!res)
				return false;
			if (_ActiveProject == null)
				return LiteModelUtils.NamesMatch(element, name);
			bool b = _ActiveProject.IsCaseSensitive(element);
			if (!b) return res;
			return LiteModelUtils.NamesMatch(element, name, _ActiveProject.IsCaseSensitive(element));
		}
		protected virtual bool NamesMatch(IElement element, IElement declaration) {
			bool res = LiteModelUtils.NamesMatch(element, declaration, false, true);
			if (!res)
				return false;
			if (_ActiveProject == null)
				return LiteModelUtils.NamesMatch(element, declaration);
			bool b = _ActiveProject.IsCaseSensitive(element);
			if (!b) return res;
			return LiteModelUtils.NamesMatch(element, declaration, _ActiveProject.IsCaseSensitive(element), true);
		}
		protected virtual bool NamesMatch(IElement element, IElement declaration, bool useTypeArgs) {
			bool res = LiteModelUtils.NamesMatch(element, declaration, false, useTypeArgs);
			if (!res)
				return false;
			if (_ActiveProject == null)
				return LiteModelUtils.NamesMatch(element, declaration, useTypeArgs);
			bool b = _ActiveProject.IsCaseSensitive(element);
			if (!b) return res;
			return LiteModelUtils.NamesMatch(element, declaration, _ActiveProject.IsCaseSensitive(element), useTypeArgs);
		}
		/// <summary>
		/// Always resets the collections and counters first, so an unsupported declaration or null
		/// scopes return a new empty collection. The resolver is bracketed here unless the caller
		/// owns it.
		/// </summary>
		protected virtual IElementCollection PerformFar(IElementCollection scopes, IElement declaration, int count) {
			_References = new IElementCollection();
			_ReferenceRanges = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_ProjectsFilteredFiles = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_TotalCount = 0;
			_ProcessedCount = 0;
			if (scopes == null || declaration == null || !Supports(declaration))
				return _References;
			if (!UsesExternalResolver)
				_Resolver.BeginResolve();
			try {
				_ReferencesCount = count;
				if (UseProjectCache) {
					IElement oldDecl;
					// A declaration seen earlier in this thread's cache reuses its snapshot
					// counterpart instead of looking it up again.
					if (_CacheProjectFilteredFiles && _CachedDeclarations.TryGetValue(declaration, out oldDecl)) {
						Declaration = oldDecl;
					}
					else {
						Declaration = FindElementInSnapshotStructure(declaration);
						if (_CacheProjectFilteredFiles) {
							if (!_CachedDeclarations.ContainsKey(declaration))
								_CachedDeclarations.Add(declaration, Declaration);
							else
								_CachedDeclarations[declaration] = Declaration;
						}
					}
				}
				else
					Declaration = declaration;
				// The snapshot counterpart is checked again, since it may be null or unsupported.
				if (Declaration == null || !Supports(Declaration))
					return _References;
				IElement activeStartDeclaration = FindStartDeclaration(Declaration);
				if (activeStartDeclaration != null)
					Declaration = activeStartDeclaration;
				IEnumerable<IElement> list = PrepareScopes(scopes);
				SearchInScopes(list);
				IElementCollection res = _References;
				return res;
			}
			finally {
				if (!UsesExternalResolver)
					_Resolver.EndResolve();
				// Disk files are released for the given scopes, not the prepared ones.
				if (UseProjectCache)
					ReleaseSolutionFiles(scopes);
				// Every per-search field is cleared, so the instance can run a new search
				// afterwards. The collection already returned keeps its contents.
				_References = null;
				_ReferencesCount = 0;
				_Stop = false;
				_ReferenceRanges = null;
				Declaration = null;
				_ProjectsFilteredFiles = null;
				_TotalCount = 0;
				_ProcessedCount = 0;
				ClearFilterSettings();
				_ActiveProject = null;
			}
		}
		protected virtual void OnStart(IElement declaration) {
			if (Start != null)
				Start(this, declaration);
		}
		protected virtual void OnReferenceFound(IElement reference) {
			if (ReferenceFound != null)
				ReferenceFound(this, reference);
		}
		protected virtual void OnStop(IElementCollection references) {
			if (Stop != null)
				Stop(this, references);
		}
		/// <summary>
		/// Only source files count. If more files are processed than were counted, for example 7 of
		/// 5, the total becomes 7 with zero remaining. An aborted viewer sets _Stop.
		/// </summary>
		protected virtual void OnItemProcessed(IElement element) {
			if (!(element is ISourceFile)) return;
			_ProcessedCount++;
			if (_Viewer != null) {
				int total = _TotalCount;
				int remained;
				if (_TotalCount < _ProcessedCount) {
					total = _ProcessedCount;
					remained = 0;
				}
				else
					remained = total - _ProcessedCount;
				if (remained < 0)
					remained = 0;
				Viewer.ItemProcessed(element, total, remained);
				if (!_Stop && Viewer.ProcessingAborted)
					_Stop = true;
			}
		}
		protected virtual void OnProcessingStarted() {
			if (_Viewer != null)
				_Viewer.ProcessingStarted(-1);
		}
		protected virtual void OnProcessingFinished() {
			if (_Viewer != null)
				_Viewer.ProcessingFinished();
		}
		public virtual IElementCollection Search(IElement scope, IElement declaration) {
			return Search(scope, declaration, 0);
		}
		/// <summary>
		/// A null scope becomes an empty scope list, which finds nothing.
		/// </summary>
		public virtual IElementCollection Search(IElement scope, IElement declaration, int count) {
			IElementCollection scopes = new IElementCollection();
			if (scope != null)
				scopes.Add(scope);
			return Search(scopes, declaration, count);
		}
		public virtual IElementCollection Search(IElementCollection scopes, IElement declaration) {
			return Search(scopes, declaration, 0);
		}
		/// <summary>
		/// Start and ProcessingStarted are raised before the search, and symbol syncing is enabled
		/// again afterwards. OnStop receives null if PerformFar throws.
		/// </summary>
		public virtual IElementCollection Search(IElementCollection scopes, IElement declaration, int count) {
			IElementCollection result = null;
			OnStart(declaration);
			OnProcessingStarted();
			SyncProjectSymbols();
			DisableProjectSymbolsSync();
			try {
				result = PerformFar(scopes, declaration, count);
			}
			finally {
				EnableProjectSymbolsSync();
				OnStop(result);
				OnProcessingFinished();
			}
			return result;
		}
		/// <summary>
		/// Turns on the cross-search cache that the calling thread's searchers share. It stays on
		/// until ClearSolutionSearchResults runs on that thread.
		/// </summary>
		public static void CacheSolutionSearchResults() {
			// Starts the thread's cache with an empty declaration map and no remembered solution
			// search.
			_CachedDeclarations = new Dictionary<IElement, IElement>();
			_CacheProjectFilteredFiles = true;
			_OldSolutionSearchDeclaration = null;
			_OldProjectFilteredFiles = null;
		}
		/// <summary>
		/// Turns caching off and drops the cached declarations and project map for this thread.
		/// </summary>
		public static void ClearSolutionSearchResults() {
			_CachedDeclarations.Clear();
			_CachedDeclarations = null;
			_CacheProjectFilteredFiles = false;
			_OldSolutionSearchDeclaration = null;
			_OldProjectFilteredFiles = null;
		}
		protected abstract bool CheckElement(IElement element, IElement declaration);
		public abstract bool Supports(IElement declaration);
		/// <summary>
		/// The setter also refreshes isIndexedProperty, so every declaration change updates line
		/// filtering.
		/// </summary>
		private IElement Declaration {
			get { return _Declaration; }
			set {
				_Declaration = value;
				IPropertyElement pe = _Declaration as IPropertyElement;
				isIndexedProperty = pe != null && pe.IsIndexed;
			}
		}
		protected ISourceTreeResolver Resolver {
			get { return _Resolver; }
		}
		protected IProjectElement ActiveProject {
			get { return _ActiveProject; }
		}
		public bool CheckOverriden {
			get { return _CheckOverriden; }
			set { _CheckOverriden = value; }
		}
		public DevExpress.CodeRush.Common.Processing.IProcessingViewer Viewer {
			get { return _Viewer; }
			set {
				if (_Viewer == value) return;
				_Viewer = value;
			}
		}
		public bool UseProjectCache {
			get { return _UseProjectCache; }
			set { _UseProjectCache = value; }
		}
		public bool UseFilters {
			get { return _UseFilters; }
			set { _UseFilters = value; }
		}
		public bool CheckReferenceLocation {
			get { return _CheckReferenceLocation; }
			set { _CheckReferenceLocation = value; }
		}
		/// <summary>
		/// When true, the caller must call BeginResolve and EndResolve itself, and PerformFar skips
		/// them.
		/// </summary>
		public bool UsesExternalResolver {
			get { return _UsesExternalResolver; }
			set { _UsesExternalResolver = value; }
		}
		public event FarStartHandler Start;
		public event FarReferenceFoundHandler ReferenceFound;
		public event FarStopHandler Stop;
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void Visit(IElement element) {
			if (element == null) return;
			SearchInScope(element);
		}
	}
}
