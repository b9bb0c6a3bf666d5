/*
 * Finds references to a declaration by handing the search to the first searcher in a fixed,
 * ordered list whose Supports method accepts that declaration. Constructors choose or build a
 * source tree resolver, and Initialize stores it and fills the searcher list; every search, event
 * subscription and option forwarding relies on that list. Option properties keep their value here
 * and forward changes to the searchers, while event handlers are not stored here but attached
 * straight to every searcher. The LanguageElement overloads run the lite search and convert its
 * results back into language elements.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Common.Processing;
namespace DevExpress.CodeRush.StructuralParser
{
	public class ReferenceSearcher {
		#region Fields
		ISourceTreeResolver _Resolver;
		ArrayList _Searchers;
		bool _CheckOverriden = true;
		bool _UseProjectCache = true;
		bool _UseFilters = true;
		bool _CheckReferenceLocation = true;
		bool _UsesExternalResolver;
		#endregion
		#region Constructors
		public ReferenceSearcher() : 
			this(ParserServices.SourceModelService, ParserServices.LanguageService) {
		}
		public ReferenceSearcher(ILanguageService languageService) : 
			this(ParserServices.SourceModelService, languageService) {
		}
		/// <summary>
		/// A resolver registered in ParserServices takes precedence, and then the given services
		/// are not used; otherwise a SourceTreeResolver with default options is built over them.
		/// </summary>
		public ReferenceSearcher(ISourceModelService sourceModelService, ILanguageService languageService) {
			ISourceTreeResolver sourceResolver = null;
			if (ParserServices.HasSourceTreeResolver) 
				sourceResolver = ParserServices.SourceTreeResolver;
			if (sourceResolver == null) {
				SourceTreeResolverOptions options = new SourceTreeResolverOptions();
				sourceResolver = new SourceTreeResolver(options, sourceModelService, languageService);
			}
			Initialize(sourceResolver);
		}
		public ReferenceSearcher(ISourceTreeResolver resolver) {
			Initialize(resolver);
		}
		/// <summary>
		/// The resolver must be stored before LoadSearchers, because each searcher is constructed
		/// with _Resolver.
		/// </summary>
		void Initialize(ISourceTreeResolver resolver) {
			_Resolver = resolver;

			LoadSearchers();
		}
		/// <summary>
		/// Order matters: GetAppropriateSearcher returns the first entry whose Supports accepts the
		/// declaration, so when two searchers accept the same element, the one added earlier, for
		/// example JavaScriptSearcher before LocalSearcher, handles it.
		/// </summary>
		void LoadSearchers() {
			_Searchers = new ArrayList();

			_Searchers.Add(new JavaScriptSearcher(_Resolver));
			_Searchers.Add(new ParamSearcher(_Resolver));
			_Searchers.Add(new LocalSearcher(_Resolver));
			_Searchers.Add(new FieldSearcher(_Resolver));
			_Searchers.Add(new PropertySearcher(_Resolver));
			_Searchers.Add(new MethodCallSearcher(_Resolver));
			_Searchers.Add(new ObjectCreationSearcher(_Resolver));
			_Searchers.Add(new TypeSearcher(_Resolver));
			_Searchers.Add(new TypeDefSearcher(_Resolver));
			_Searchers.Add(new EventSearcher(_Resolver));
			_Searchers.Add(new TypeParameterSearcher(_Resolver));
			_Searchers.Add(new NamespaceSearcher(_Resolver));
			_Searchers.Add(new PreprocessorDirectiveSearcher(_Resolver));
			_Searchers.Add(new AliasDeclarationSearcher(_Resolver));
			_Searchers.Add(new CssStyleSearcher(_Resolver));
			_Searchers.Add(new XamlResourceReferencesSearcher(_Resolver));
			_Searchers.Add(new XamlXmlnsAliasSearcher(_Resolver));
		}
		#endregion
		/// <summary>
		/// A null result makes the FindLiteReferences overloads return a new empty collection
		/// instead of searching.
		/// </summary>
		ISearcher GetAppropriateSearcher(IElement declaration) {
			foreach (ISearcher searcher in _Searchers)
				if (searcher.Supports(declaration))
					return searcher;
			return null;
		}
		/// <summary>
		/// A handler is attached to every searcher in the list, so it is raised by whichever
		/// searcher ends up running; the remove methods detach it from all of them the same way.
		/// </summary>
		void AddStartHandler(FarStartHandler handler) {
			foreach(ISearcher searcher in _Searchers)
				searcher.Start+=handler;
		}
		void RemoveStartHandler(FarStartHandler handler) {
			foreach (ISearcher searcher in _Searchers)
				searcher.Start-=handler;
		}
		void AddReferenceFoundHandler(FarReferenceFoundHandler handler) {
			foreach (ISearcher searcher in _Searchers)
				searcher.ReferenceFound+=handler;
		}
		void RemoveReferenceFoundHandler(FarReferenceFoundHandler handler) {
			foreach (ISearcher searcher in _Searchers)
				searcher.ReferenceFound-=handler;
		}
		void AddStopHandler(FarStopHandler handler) {
			foreach (ISearcher searcher in _Searchers)
				searcher.Stop+=handler;
		}
		void RemoveStopHandler(FarStopHandler handler) {
			foreach (ISearcher searcher in _Searchers)
				searcher.Stop-=handler;
		}
		/// <summary>
		/// Returns without doing anything when the list has not been built; otherwise it walks the
		/// list by index using the count taken before the loop.
		/// </summary>
		void ForAllSearchers(Action<SearcherBase> action) {
			if (_Searchers == null)
				return;
			int count = _Searchers.Count;
			for(int i = 0; i < count; i++) {
				SearcherBase searcher = _Searchers[i] as SearcherBase;
				action(searcher);
			}
		}

		#region Obsolete
		/// <summary>
		/// Kept only as forwarders to FindReferences and hidden from editor completion.
		/// </summary>
		[Obsolete("Use FindReferences instead"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public LanguageElementCollection FindAllReferences(LanguageElement scope, LanguageElement declaration) {
			return FindReferences(scope, declaration);
		}
		[Obsolete("Use FindReferences instead"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public LanguageElementCollection FindAllReferences(LanguageElementCollection scopes, LanguageElement declaration) {
			return FindReferences(scopes, declaration);
		}
		#endregion
		#region Languages elements
		public LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration) {
			return FindReferences(scope, declaration, 0);
		}
		/// <summary>
		/// The count argument goes unchanged to the chosen searcher's Search; the shorter overloads
		/// pass 0.
		/// </summary>
		public LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration, int count) {
			IElementCollection liteReferences = FindLiteReferences(scope, declaration, count);
			LanguageElementCollection references = LanguageElementRestorer.ConvertToLanguageElements(liteReferences);
			// The lite search takes a local's own symbol among its references; the declaration is none.
			references.Remove(declaration);
			return references;
		}
		public LanguageElementCollection FindReferences(LanguageElementCollection scopes, LanguageElement declaration) {
			return FindReferences(scopes, declaration, 0);
		}
		/// <summary>
		/// A null scope collection or declaration returns LanguageElementCollection.Empty; the
		/// scopes are copied into an IElementCollection for the lite search, and unlike the
		/// single-scope overload the declaration is not removed from the results.
		/// </summary>
		public LanguageElementCollection FindReferences(LanguageElementCollection scopes, LanguageElement declaration, int count) {
			if (scopes == null || declaration == null)
				return LanguageElementCollection.Empty;
			IElementCollection scopesLite = new IElementCollection();
			scopesLite.AddRange(scopes);
			IElementCollection liteReferences =  FindLiteReferences(scopesLite, declaration, count);
			return LanguageElementRestorer.ConvertToLanguageElements(liteReferences);
		}
		#endregion

		public IElementCollection FindLiteReferences(IElement scope, IElement declaration) {
			return FindLiteReferences(scope, declaration, 0, null);
		}
		public IElementCollection FindLiteReferences(IElement scope, IElement declaration, int count) {
			return FindLiteReferences(scope, declaration, count, null);
		}
		/// <summary>
		/// When a viewer is given, it is assigned to the chosen searcher and stays set there for
		/// later searches, since this class never resets it.
		/// </summary>
		public IElementCollection FindLiteReferences(IElement scope, IElement declaration, int count, IProcessingViewer processingViewer) {
			ISearcher searcher = GetAppropriateSearcher(declaration);
			if (searcher == null)
				return new IElementCollection();
			if (processingViewer != null)
				searcher.Viewer = processingViewer;
			return searcher.Search(scope, declaration, count);
		}

		public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration) {
			return FindLiteReferences(scopes, declaration, 0);
		}
		public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration, int count) {
			return FindLiteReferences(scopes, declaration, count, null);
		}
		public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration, int count, IProcessingViewer processingViewer) {
			ISearcher searcher = GetAppropriateSearcher(declaration);
			if (searcher == null)
				return new IElementCollection();
			if (processingViewer != null)
				searcher.Viewer = processingViewer;
			return searcher.Search(scopes, declaration, count);
		}

		#region Propeties

		/// <summary>
		/// Each option setter returns early when the value is unchanged, so only a real change
		/// reaches the searchers; the initial true or false values held here are not pushed at
		/// construction, and the searchers keep their own values until a setter changes this one.
		/// </summary>
		public bool CheckOverriden {
			get { return _CheckOverriden; }
			set {
				if (_CheckOverriden == value)
					return;
				_CheckOverriden = value;
				ForAllSearchers(searcher => {
					searcher.CheckOverriden = _CheckOverriden;
				});
			}
		}
		/// <summary>
		/// Forwarded to every searcher in the same way as CheckOverriden.
		/// </summary>
		public bool UseProjectCache {
			get { return _UseProjectCache; }
			set {
				if (_UseProjectCache == value)
					return;
				_UseProjectCache = value;
				ForAllSearchers(searcher => {
					searcher.UseProjectCache = _UseProjectCache;
				});
			}
		}
		/// <summary>
		/// Forwarded to every searcher in the same way as CheckOverriden.
		/// </summary>
		public bool UseFilters {
			get { return _UseFilters; }
			set {
				if (_UseFilters == value)
					return;
				_UseFilters = value;
				ForAllSearchers(searcher => {
					searcher.UseFilters = _UseFilters;
				});
			}
		}
		/// <summary>
		/// Forwarded to every searcher in the same way as CheckOverriden.
		/// </summary>
		public bool CheckReferenceLocation {
			get { return _CheckReferenceLocation; }
			set {
				if (_CheckReferenceLocation == value)
					return;
				_CheckReferenceLocation = value;
				ForAllSearchers(searcher => {
					searcher.CheckReferenceLocation = _CheckReferenceLocation;
				});
			}
		}
		/// <summary>
		/// Starts false, unlike the other options, and is forwarded only when it changes.
		/// </summary>
		public bool UsesExternalResolver {
			get { return _UsesExternalResolver; }
			set {
				if (_UsesExternalResolver == value)
					return;
				_UsesExternalResolver = value;
				ForAllSearchers(searcher => {
					searcher.UsesExternalResolver = _UsesExternalResolver;
				});
			}
		}
		#endregion
		#region Events

		/// <summary>
		/// Custom accessors keep no delegate of their own: subscribing adds the handler to each
		/// searcher's Start event, and unsubscribing removes it from each one.
		/// </summary>
		public event FarStartHandler Start {
			add { AddStartHandler(value); }
			remove { RemoveStartHandler(value); }
		}
		/// <summary>
		/// Handlers receive each reference that the running searcher reports through its own
		/// ReferenceFound event.
		/// </summary>
		public event FarReferenceFoundHandler ReferenceFound {
			add { AddReferenceFoundHandler(value); }
			remove { RemoveReferenceFoundHandler(value); }
		}
		/// <summary>
		/// Stop handlers are attached to and detached from the searchers in the same way as Start
		/// handlers.
		/// </summary>
		public event FarStopHandler Stop {
			add { AddStopHandler(value); }
			remove { RemoveStopHandler(value); }
		}
		#endregion
	}
}
