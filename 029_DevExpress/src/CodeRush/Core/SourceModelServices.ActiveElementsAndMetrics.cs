/*
 * Answers editor questions about code structure through the parser's resolver, with each resolver
 * call wrapped in BeginResolve and EndResolve. It finds declarations, base types and word ranges,
 * edits a method's prototype in its own file, and forwards far cache events. It also looks up code
 * metric plug-ins, reads EnvDTE project settings and opens decoupled storage for a solution or
 * project. The many Active properties all start from the active text document or the caret and
 * climb the element tree to the member, method, class or comment that encloses it. The Resolver
 * property fetches the resolver from ParserServices on first use and keeps it for later calls.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using EnvDTE;
using System;
using Log = DevExpress.CodeRush.Diagnostics.Parser.Log;
using Property = DevExpress.CodeRush.StructuralParser.Property;

namespace DevExpress.CodeRush.Core {
	public sealed partial class SourceModelServices : Service, DevExpress.CodeRush.StructuralParser.ISourceModelService, DevExpress.CodeRush.StructuralParser.ISolutionParseControllerListener {
		//--------------------------------------------------------------------------
		// DevExpress.CodeRush.StructuralParser.ISourceModelService
		//--------------------------------------------------------------------------
		#region Declarations
		//------------------------------------------------------------------------------
		public IElement GetDeclaration(IElement element, bool restore) {
			// A null element returns null before any resolver is touched, so no BeginResolve needs
			// a matching EndResolve.
			if(element == null)
				return null;
			//
			SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
			if (resolver == null) {
				var options = GetServicesResolverOptions();
				resolver = new SourceTreeResolver(options);
			}
			// BeginResolve must always be paired with EndResolve, so the lookup sits in a try
			// whose finally closes the session even if the lookup throws.
			resolver.BeginResolve();
			try {
				IElement result = resolver.GetDeclaration(element);
				// With restore set, the resolved element is mapped through
				// GetLanguageElementIfPossible; otherwise the resolver's raw result is returned.
				if (restore)
					return GetLanguageElementIfPossible(result);
				else
					return result;
			}
			finally {
				resolver.EndResolve();
			}
		}
		//------------------------------------------------------------------------------
		public IElement GetDeclaration(IElement start, string identifier) {
			// Convenience overload that always asks for the restored element.
			return GetDeclaration(start, identifier, true);
		}
		//------------------------------------------------------------------------------
		public IElement GetDeclaration(IElement start, string identifier, bool restore) {
			// A null start, or a null or empty identifier, returns null without opening a resolve
			// session.
			if(start == null || identifier == null || identifier.Length == 0)
				return null;
			IElement result = null;
			Resolver.BeginResolve();
			try {
				// Plain names are looked up by name from start's scope; generic names such as
				// List<int> are first parsed into a type reference expression and resolved as a
				// type.
				if(!this.IsGenericTypeName(identifier))
					result = Resolver.ResolveFirst(start, identifier);
				else {
					TypeReferenceExpression typeRefExpr = GetTypeRefExpression(identifier);
					// Returning here still runs the finally block, so the resolve session is
					// closed.
					if(typeRefExpr == null)
						return null;
					// Parenting the expression to start makes it resolve in start's scope; if
					// start is not a LanguageElement, the "as" cast passes null as the parent.
					typeRefExpr.SetParent(start as LanguageElement);
					result = Resolver.FindFirstDeclaration(typeRefExpr);
				}
				if (restore)
					return GetLanguageElementIfPossible(result);
				else
					return result;
			}
			finally {
				Resolver.EndResolve();
			}
		}
		//------------------------------------------------------------------------------
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public DevExpress.CodeRush.StructuralParser.DefineDirective GetDefineDirectiveDeclaration(SourceFile file, SourcePoint point) {
			// Needs both a file and a non-empty point.
			if(file == null || point.IsEmpty)
				return null;
			// A #define directive at the point wins; only when there is none is the point read as
			// a macro use and its definition looked up.
			DevExpress.CodeRush.StructuralParser.DefineDirective result = GetDefineDirective(file, point);
			if(result != null)
				return result;
			MacroInfo info = SourceModelUtils.GetMacroInfo(file, point);
			if(info == null)
				return null;
			return GetMacroDefinition(file, info);
		}
		//------------------------------------------------------------------------------
		public ITypeElement[] GetBaseTypes(ITypeElement element) {
			if(element == null)
				return null;
			// Same session bracket as GetDeclaration, so EndResolve runs even when resolution
			// throws.
			Resolver.BeginResolve();
			try {
				return Resolver.ResolveBaseTypes(element);
			}
			finally {
				Resolver.EndResolve();
			}
		}
		//------------------------------------------------------------------------------
		public ITypeElement[] GetAllBaseTypes(ITypeElement element) {
			// Differs from GetBaseTypes only in calling ResolveAllBaseTypes instead of
			// ResolveBaseTypes.
			if(element == null)
				return null;
			Resolver.BeginResolve();
			try {
				return Resolver.ResolveAllBaseTypes(element);
			}
			finally {
				Resolver.EndResolve();
			}
		}
		//------------------------------------------------------------------------------
		public SourceRange GetStartWordRange(LanguageElement element) {
			// A null element gives an empty range rather than throwing.
			if(element == null)
				return SourceRange.Empty;
			// The word is taken at the element's start point, so this works for any element that
			// begins with a word.
			return GetWordRangeAt(element.Range.Start);
		}
		//------------------------------------------------------------------------------
		public SourceRange GetWordRangeAt(SourcePoint point) {
			// The text is read from the active text document, not from the file that owns the
			// point, so the point must refer to that document.
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if (doc == null)
				return SourceRange.Empty;
			string l, r;
			// The line is split at the point into left and right text, and the word characters are
			// counted backward from the point on the left side and forward from it on the right
			// side.
			doc.GetSurroundingText(point, out l, out r);
			int leftWordCharCount = GetWordLeftCharCount(l);
			int rightWordCharCount = GetWordRightCharCount(r);
			// If the left count is 2, the right count is 1 and the point is at offset 10, the
			// range runs from offset 8 to offset 11; it never spans more than one line.
			return new SourceRange(point.Line, point.Offset - leftWordCharCount, point.Line, point.Offset + rightWordCharCount);
		}
		//------------------------------------------------------------------------------
		public LanguageElement GetLanguageElement(IElement element) {
			// Returns null when the restored element is not a LanguageElement.
			return GetLanguageElementIfPossible(element) as LanguageElement;
		}
		#endregion
		//--------------------------------------------------------------------------
		#region Prototypes
		//--------------------------------------------------------------------------
		IMethodPrototypeElement GetPrototype(Method target) {
			// Returns null for no target, or when the prototype has no file or no range, so
			// callers may safely index Files[0] and Ranges[0].
			if(target == null)
				return null;
			// Goes straight to the parser's resolver without a BeginResolve and EndResolve
			// session.
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IMethodPrototypeElement prototype = resolver.FindPrototype(target);
			if (prototype == null || prototype.Files == null || prototype.Files.Count == 0 || prototype.Ranges == null || prototype.Ranges.Count == 0)
				return null;
			return prototype;
		}
		//--------------------------------------------------------------------------
		public void AddPrototype(Method target, string methodPrototype) {
			if(target == null || methodPrototype == null || methodPrototype.Length == 0)
				return;
			IMethodPrototypeElement prototype = GetPrototype(target);
			if(prototype == null)
				return;
			// Only the first range and first file of the prototype are used, even if it has more.
			SourcePoint start = (SourcePoint)prototype.Ranges[0].Start;
			string indentStr = string.Empty;
			// Uses the file's open text buffer, or opens one, because the indentation must be read
			// from the buffer text.
			ITextBuffer tb = CodeRush.TextBuffers[prototype.Files[0].Name];
			if (tb == null)
				tb = CodeRush.TextBuffers.Open(prototype.Files[0].Name);
			if (tb == null)
				return;
			// The text before the prototype on its line is taken and reduced to its leading
			// whitespace, so the new prototype is indented like the existing one.
			indentStr = tb.GetText(start.Line, 1, start.Line, start.Offset);
			indentStr = CodeRush.StrUtil.GetLeadingWhiteSpace(indentStr);
			SourcePoint end = (SourcePoint)prototype.Ranges[0].End;
			// An empty range at the old prototype's end is an insertion point, so nothing is
			// overwritten.
			SourceRange r = new SourceRange(end, end);
			// The new prototype goes on its own line, after a CRLF and the copied indent.
			string s = string.Format("\r\n{0}{1}", indentStr, methodPrototype);
			// ChangeFile reports the ranges it touched; a null or empty result means there is
			// nothing to link.
			FileSourceRangeCollection modified = CodeRush.File.ChangeFile(prototype.Files[0].Name, new SourceRange[] { r }, s);
			if(modified == null || modified.Count == 0)
				return;
			for(int i = 0; i < modified.Count; i++) {
				FileSourceRange fileRange = modified[i];
				// Ranges carried in each entry's Data are registered as a multi-link in the
				// prototype file's buffer, using the text each range now holds; entries without
				// such data are skipped.
				SourceRange[] ranges = fileRange.Data as SourceRange[];
				if(ranges != null)
					foreach(SourceRange range in ranges) {
						string st = tb.GetText(range);
						CodeRush.LinkedIdentifiers.AddMultiLink(tb, range, st);
					}
			}
		}
		//--------------------------------------------------------------------------
		public void ReplacePrototype(Method target, string methodPrototype) {
			// Same guards as AddPrototype: no target, an empty text or no prototype location is a
			// silent no-op.
			if(target == null || methodPrototype == null || methodPrototype.Length == 0)
				return;
			IMethodPrototypeElement prototype = GetPrototype(target);
			if(prototype == null)
				return;
			// A trailing line terminator is removed so the replacement does not add a line break
			// after the prototype range it replaces.
			if(ParserServices.StringService.EndsWithLineTerminator(methodPrototype))
				methodPrototype = ParserServices.StringService.RemoveLastLineTerminator(methodPrototype);
			// The whole first range of the prototype is replaced with the new text.
			SourceRange r = (SourceRange)prototype.Ranges[0];
			CodeRush.File.ChangeFile(prototype.Files[0].Name, new SourceRange[] { r }, methodPrototype);
		}
		#endregion
		//--------------------------------------------------------------------------
		#region ISolutionParseControllerListener methods
		//--------------------------------------------------------------------------
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void OnFarCacheChanged() {
			// Running asynchronous far engine work is aborted before listeners hear that the cache
			// changed.
			AsyncFarEngine.Instance.Abort();
			EventNexus.OnFarCacheChanged();
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void OnFarCacheInSync() {
			EventNexus.OnFarCacheInSync();
		}
		#endregion
		//--------------------------------------------------------------------------
		#region ICodeMetrics methods
		//--------------------------------------------------------------------------
		public ICodeMetricProvider[] GetAllCodeMetricProviders() {
			// Collects every plug-in extension registered under "Code Metrics"; ArrayList.ToArray
			// throws InvalidCastException if any of them is not an ICodeMetricProvider.
			System.Collections.ArrayList providers = new System.Collections.ArrayList(CodeRush.PlugInExtensions["Code Metrics"]);
			return (ICodeMetricProvider[])providers.ToArray(typeof(ICodeMetricProvider));
		}
		//--------------------------------------------------------------------------
		public ICodeMetricProvider GetCodeMetricProvider(string name) {
			// An empty name is logged as an error and gives null; a name with no match gives null
			// without logging.
			if(CodeRush.StrUtil.IsNullOrEmpty(name)) {
				Log.SendError("Could not retrieve code metric provider because 'name' is null or empty.");
				return null;
			}
			PlugInExtension[] extensions = CodeRush.PlugInExtensions.Find("Code Metrics", name);
			if(extensions == null || extensions.Length == 0)
				return null;
			// When several extensions share the name, the first one is used; the "as" cast gives
			// null if it is not a metric provider.
			return extensions[0] as ICodeMetricProvider;
		}
		//--------------------------------------------------------------------------
		public int GetCodeMetricValue(string metricName, LanguageElement element) {
			// Each failure is logged and gives 0, so callers cannot tell a failure from a metric
			// whose real value is 0.
			if(CodeRush.StrUtil.IsNullOrEmpty(metricName)) {
				Log.SendError("Could not retrieve metric value because 'metricName' is null or empty.");
				return 0;
			}
			if(element == null) {
				Log.SendError("Could not retrieve metric value because 'element' is null.");
				return 0;
			}
			ICodeMetricProvider provider = GetCodeMetricProvider(metricName);
			if(provider == null) {
				Log.SendError("Could not retrieve metric because no code metric provider with the name '{0}' was found.", metricName);
				return 0;
			}
			return provider.GetValue(element);
		}
		//--------------------------------------------------------------------------
		public ICodeMetricProvider[] GetSupportedCodeMetricProviders(string languageId) {
			// No language id means no filter, so every metric provider is returned.
			if(CodeRush.StrUtil.IsNullOrEmpty(languageId))
				return GetAllCodeMetricProviders();
			System.Collections.ArrayList providers = new System.Collections.ArrayList(CodeRush.PlugInExtensions["Code Metrics", languageId]);
			return (ICodeMetricProvider[])providers.ToArray(typeof(ICodeMetricProvider));
		}
		#endregion
		#region EnvDTE
		/// <summary>
		/// Matches the EnvDTE project by its Name against the ProjectElement's name and returns the
		/// first match; project must not be null, which GetProjectConfigurationName checks.
		/// </summary>
		EnvDTE.Project GetEnvDTEProject(ProjectElement project) {
			if (CodeRush.Solution == null)
				return null;
			Solution solution = CodeRush.Solution.Active;
			if (solution == null)
				return null;
			System.Collections.ArrayList projects = EnvDTEUtils.GetProjects(solution);
			if (projects == null)
				return null;
			for (int i = 0, count = projects.Count; i < count; i++) {
				EnvDTE.Project p = projects[i] as EnvDTE.Project;
				if (p != null && p.Name == project.Name)
					return p;
			}
			return null;
		}
		//--------------------------------------------------------------------------
		public string GetProjectConfigurationName(ProjectElement project) {
			// Each missing link in the chain, from project to DTE project, configuration manager
			// and active configuration, gives an empty string rather than null.
			if (project == null)
				return string.Empty;
			EnvDTE.Project p = GetEnvDTEProject(project);
			if (p == null)
				return string.Empty;
			ConfigurationManager cm = p.ConfigurationManager;
			if (cm == null)
				return string.Empty;
			Configuration c = cm.ActiveConfiguration;
			if (c == null)
				return string.Empty;
			return c.ConfigurationName;
		}
		#endregion
		//--------------------------------------------------------------------------
		#region GetReferencedDeclarations
		public ReferenceDeclarationMapping GetReferencedDeclarationInRange(LanguageElement scope, SourceRange range) {
			// A null scope or an empty range gives null.
			if(scope == null || range.IsEmpty)
				return null;
			// The filter keeps only references inside range; the scope resolver then resolves them
			// within scope and maps each one to its declaration.
			IElementFilter filter = new ReferenceFilter(range);
			ScopeReferencesResolver resolver = new ScopeReferencesResolver(filter);
			ScopeResolveResult resolveResult = resolver.Resolve(scope);
			if(resolveResult == null)
				return null;
			else
				return resolveResult.GetReferenceDeclarationMapping();
		}
		#endregion
		#region IServicesSourceModel implementation
		/// <summary>
		/// Finds the DTE project by the file's project name, then the item by the file's path;
		/// either lookup failing gives null.
		/// </summary>
		EnvDTE.ProjectItem GetProjectItem(SourceFile fileNode) {
			if(fileNode == null || fileNode.Project == null)
				return null;
			ProjectElement projectNode = fileNode.Project as ProjectElement;
			EnvDTE.Project dteProject = CodeRush.Solution.FindEnvDTEProject(projectNode.Name);
			if (dteProject == null)
				return null;
			return CodeRush.Solution.FindProjectItemByPath(dteProject, fileNode.Name);
		}
		//--------------------------------------------------------------------------
		public SourceFileBuildAction GetBuildAction(SourceFile fileNode) {
			if(fileNode == null)
				return SourceFileBuildAction.None;
			EnvDTE.ProjectItem projectItem = GetProjectItem(fileNode);
			// The item from GetProjectItem may be null and is passed to EnvDTEUtils as it is.
			return EnvDTEUtils.GetBuildAction(projectItem);
		}
		//--------------------------------------------------------------------------
		public string GetCustomToolOutput(SourceFile fileNode) {
			if(fileNode == null)
				return string.Empty;
			EnvDTE.ProjectItem projectItem = GetProjectItem(fileNode);
			return EnvDTEUtils.GetCustomToolOutputProperty(projectItem);
		}
		#endregion
		#region ISourceModelService Members

		/// <summary>
		/// Unlike GetStorage(category, page), these overloads throw on bad input instead of
		/// returning null; the storage root is the solution's storage base path combined with
		/// StrSettings.
		/// </summary>
		public IDecoupledStorage GetStorage(SolutionElement solution, string page) {
			if (solution == null)
				throw new ArgumentNullException("solution");
			if (System.String.IsNullOrEmpty(page))
				throw new System.InvalidOperationException("Storage page must be specified.");
			string basePath = solution.GetStorageBasePath();
			if (System.String.IsNullOrEmpty(basePath))
				throw new System.InvalidOperationException("Can't get solution specific storage base path.");
			string root = System.IO.Path.Combine(basePath, StrSettings);
			return DecoupledStorage.Create(root, page);
		}

		/// <summary>
		/// Same as the solution overload above, with an extra category level passed to
		/// DecoupledStorage.Create.
		/// </summary>
		public IDecoupledStorage GetStorage(SolutionElement solution, string category, string page) {
			if (solution == null)
				throw new ArgumentNullException("solution");
			if (System.String.IsNullOrEmpty(page))
				throw new System.InvalidOperationException("Storage page must be specified.");
			string basePath = solution.GetStorageBasePath();
			if (System.String.IsNullOrEmpty(basePath))
				throw new System.InvalidOperationException("Can't get solution specific storage base path.");
			string root = System.IO.Path.Combine(basePath, StrSettings);
			return DecoupledStorage.Create(root, category, page);
		}

		/// <summary>
		/// Same checks as the solution overloads, but the base path comes from the project, so each
		/// project gets its own settings folder.
		/// </summary>
		public IDecoupledStorage GetStorage(ProjectElement project, string page) {
			if (project == null)
				throw new ArgumentNullException("project");
			if (System.String.IsNullOrEmpty(page))
				throw new System.InvalidOperationException("Storage page must be specified.");
			string basePath = project.GetStorageBasePath();
			if (System.String.IsNullOrEmpty(basePath))
				throw new System.InvalidOperationException("Can't get project specific storage base path.");
			string root = System.IO.Path.Combine(basePath, StrSettings);
			return DecoupledStorage.Create(root, page);
		}

		public IDecoupledStorage GetStorage(ProjectElement project, string category, string page) {
			if (project == null)
				throw new ArgumentNullException("project");
			if (System.String.IsNullOrEmpty(page))
				throw new System.InvalidOperationException("Storage page must be specified.");
			string basePath = project.GetStorageBasePath();
			if (System.String.IsNullOrEmpty(basePath))
				throw new System.InvalidOperationException("Can't get project specific storage base path.");
			string root = System.IO.Path.Combine(basePath, StrSettings);
			return DecoupledStorage.Create(root, category, page);
		}

		/// <summary>
		/// Has no solution or project base path; an empty page gives null, and an empty category
		/// picks the constructor that takes only a page.
		/// </summary>
		public IDecoupledStorage GetStorage(string category, string page) {
			if (System.String.IsNullOrEmpty(page))
				return null;
			if (System.String.IsNullOrEmpty(category))
				return new DecoupledStorage(page);
			else
				return new DecoupledStorage(category, page);
		}

		#endregion

		#region ISourceModel implementation
		#region ISourceModel Members
		/// <summary>
		/// Fetched from ParserServices on first access and cached in _Resolver; once set, it is
		/// kept even if ParserServices later hands out a different resolver.
		/// </summary>
		ISourceTreeResolver Resolver {
			get {
				if (_Resolver == null)
					_Resolver = ParserServices.SourceTreeResolver;
				return _Resolver;
			}
		}
		//--------------------------------------------------------------------------
		public LanguageElement ActiveFileNode {
			get {
				// With no documents service or no active text document, there is no active file
				// node.
				if (CodeRush.Documents == null)
					return null;
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if (document == null)
					return null;
				//
				return document.FileNode;
			}
		}
		//--------------------------------------------------------------------------
		public SourceFile ActiveSourceFile {
			get { return ActiveFileNode as SourceFile; }
		}
		//--------------------------------------------------------------------------
		public ProjectElement ActiveProject {
			get {
				LanguageElement file = ActiveFileNode;
				return (file != null) ? file.Project as ProjectElement : null;
			}
		}
		//--------------------------------------------------------------------------
		public ProjectElement ActiveProjectWithoutParse {
			get {
				LanguageElement file = ActiveFileNodeWithoutParse;
				return (file != null) ? file.Project as ProjectElement : null;
			}
		}
		//--------------------------------------------------------------------------
		public LanguageElement ActiveFileNodeWithoutParse {
			get {
				// Returns the document's FileNodeWithoutParse instead of FileNode.
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if (document == null)
					return null;
				return document.FileNodeWithoutParse;
			}
		}
		//--------------------------------------------------------------------------
		public IdentifierList Identifiers {
			// Returns a new, empty list on each access.
			get { return new IdentifierList(); }
		}
		//--------------------------------------------------------------------------
		[Obsolete("Use CodeRush.Source.ActiveFileNode instead.")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public LanguageElement FileNode {
			get { return ActiveFileNode; }
		}
		//--------------------------------------------------------------------------
		public LanguageElement GetCodeActive(LanguageElement activeElement, SourcePoint caret) {
			// In case of ASP, if caret is into html portion, return code portion like if it was empty.
			LanguageElement result = activeElement;
			// A null element gives null.
			if(result == null)
				return null;
			// Elements outside any ASP code embedding are returned unchanged.
			if(!SourceModelUtils.IsInsideAspCodeEmbedding(result))
				return result;
			LanguageElement httpEmbedding = null;
			// An element inside an embedding, other than the AspCodeEmbedding itself, is kept as
			// the fallback; when the element is the embedding itself, the fallback stays null.
			if(!(result is AspCodeEmbedding))
				httpEmbedding = result;
			IAspSourceFile file = ActiveFileNode as IAspSourceFile;
			if(file == null || file.Code == null)
				return httpEmbedding;
			// Otherwise the element at the caret inside the ASP file's code tree is returned.
			return file.Code.GetChildAt(caret);
		}
		//--------------------------------------------------------------------------
		public LanguageElement CodeActive { get { return GetCodeActive(this.Active, CodeRush.Caret.SourcePoint); } }
		//--------------------------------------------------------------------------
		public LanguageElement Active { get { return GetActive(true); } }
		//--------------------------------------------------------------------------
		public LanguageElement ActiveWithoutParse { get { return GetActive(false); } }
		//--------------------------------------------------------------------------
		public BaseVariable ActiveDeclaration {
			get {
				LanguageElement le = Active;
				if(le == null)
					return null;
				// A caret on a method or property itself is not a declaration, so null is returned
				// before the parent walk.
				if((le.ElementType == LanguageElementType.Method) || (le.ElementType == LanguageElementType.Property))
					return null;
				// Climbs parents to the first variable, enum item, event or field; for example, a
				// caret on a field's initializer walks up to the field.
				while(le != null) {
					if(le.ElementType == LanguageElementType.Variable || le.ElementType == LanguageElementType.EnumItem || le.ElementType == LanguageElementType.Event || le.ElementType == LanguageElementType.Field)
						return le as BaseVariable;
					le = le.Parent;
				}
				return null;
			}
		}
		//--------------------------------------------------------------------------
		public string ActiveMemberName {
			get {
				LanguageElement le = this.ActiveMember;
				// An empty string, never null, is returned when there is no active member; the
				// Name properties below follow the same rule.
				if(le == null)
					return ("");
				return (le.Name);
			}
		}
		//--------------------------------------------------------------------------
		public string ActiveMethodName {
			get {
				Method le = this.ActiveMethod;
				if(le == null || le.Name == null)
					return ("");
				return (le.Name);
			}
		}
		//--------------------------------------------------------------------------
		public string ActiveMethodOrPropertyAccessorName {
			get {
				LanguageElement le = this.ActiveMethodOrPropertyAccessor;
				if(le == null || le.Name == null)
					return ("");
				return (le.Name);
			}
		}
		//--------------------------------------------------------------------------
		public string ActiveClassName {
			get {
				Class le = this.ActiveClass;
				if(le == null || le.Name == null)
					return ("");
				return (le.Name);
			}
		}
		//--------------------------------------------------------------------------
		public string ActiveTypeName {
			get {
				LanguageElement le = this.ActiveType;
				if(le == null || le.Name == null)
					return (string.Empty);
				return (le.Name);
			}
		}
		//--------------------------------------------------------------------------
		public Comment ActiveComment {
			get {
				LanguageElement le = this.Active;
				if(le is Comment)
					return (Comment)le;
				// Inside an XML doc node, the enclosing XmlDocComment is used; otherwise the
				// region child node at the active view's caret is checked for a comment.
				if (IsXmlDocNode(le)) {
					Comment cmt = le.GetParent(LanguageElementType.XmlDocComment) as Comment;
					if (cmt != null)
						return cmt;
				}
				TextView view = CodeRush.TextViews.Active;
				if (view == null)
					return null;
				LanguageElement node = GetRegionChildNodeAt(view.Caret.Line, view.Caret.Offset);
				if (node is Comment)
					return (Comment)node;
				return null;
			}
		}
		//--------------------------------------------------------------------------
		public XmlDocComment ActiveXMLDocComment {
			get {
				LanguageElement le = this.Active;
				if(le == null)
					return null;
				// XML doc content climbs to its XmlDocComment; a newline is then stepped back over
				// toward the previous sibling.
				if(IsXmlDocNode(le))
					le = le.GetParent(LanguageElementType.XmlDocComment);
				if(le == null)
					return null;
				while(le.ElementType == LanguageElementType.Newline) { //Ignore newlines between comments.
					le = le.PreviousSibling;
					if(le == null)
						return null;
				}
				// When the caret is not on a doc comment, the documentable element is found and
				// its previous siblings are searched; meeting another documentable element first
				// means the comment belongs to that element, so null is returned.
				if(le.ElementType != LanguageElementType.XmlDocComment) {
					le = le.GetElementThatCanBeDocumented();
					if(le == null)
						return null;
					le = le.PreviousSibling;
					while(le != null) {
						if(le.CanBeDocumented)
							return null;
						if(le.ElementType == LanguageElementType.XmlDocComment)
							break;
						le = le.PreviousSibling;
					}
					if(le == null)
						return null;
				}
				if(le.ElementType != LanguageElementType.XmlDocComment)
					return null;
				//
				LanguageElement startElement = le;
				LanguageElement elem = startElement.PreviousSibling;
				while(elem != null && elem.ElementType == LanguageElementType.XmlDocComment) {
					startElement = elem;
					elem = elem.PreviousSibling;
				}
				return startElement as XmlDocComment;
			}
		}
		//--------------------------------------------------------------------------
		public string ActiveNamespaceName {
			get {
				Namespace le = this.ActiveNamespace;
				if(le == null || le.Name == null)
					return ("");
				return (le.Name);
			}
		}
		//--------------------------------------------------------------------------
		public LanguageElement ActiveMember {
			get {
				LanguageElement activeElement = this.Active;
				// XML nodes inside doc comments climb to their comment, and a comment is replaced
				// by the element it documents, so a caret in a member's doc comment still finds
				// that member.
				while(activeElement is XmlNode)
					activeElement = activeElement.Parent;
				if(activeElement is Comment) {
					Comment comment = (Comment)activeElement;
					activeElement = comment.TargetNode;
				}
				// Climbs until the parent is a type and returns that child: for a statement in a
				// method of class C, the walk reaches the method, whose parent is C, and returns
				// the method.
				while(activeElement != null) {
					LanguageElement parent = activeElement.Parent;
					if(IsType(parent))
						return activeElement;
					activeElement = parent;
				}
				return null;
			}
		}
		//--------------------------------------------------------------------------
		public Method GetActiveMethod(LanguageElement activeElement) {
			// The enclosing method is found by GetMethod on the given element rather than on the
			// current Active, so callers can pass any element.
			LanguageElement le = activeElement;
			if (le == null)
				return null;
			return le.GetMethod();
		}
		//--------------------------------------------------------------------------
		public Method ActiveMethod { get { return GetActiveMethod(this.Active); } }
		//--------------------------------------------------------------------------
		public Property ActiveProperty {
			get {
				// The same null guard and lookup pattern is used for the active property, accessor
				// and class, each through its own Get call on the active element.
				LanguageElement le = this.Active;
				if(le == null)
					return null;
				return le.GetProperty();
			}
		}
		//--------------------------------------------------------------------------
		public PropertyAccessor ActivePropertyAccessor {
			get {
				LanguageElement le = this.Active;
				if(le == null)
					return null;
				return le.GetPropertyAccessor();
			}
		}
		//--------------------------------------------------------------------------
		public Class ActiveClass {
			get {
				LanguageElement le = this.Active;
				if(le == null)
					return null;
				return le.GetClass();
			}
		}
		//--------------------------------------------------------------------------
		#endregion
		#endregion
	}
}
