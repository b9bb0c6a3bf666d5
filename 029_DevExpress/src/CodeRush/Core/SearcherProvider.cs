/*
 * Exposes a searcher as a set of events that the host raises through plain method calls. Each
 * method builds a fresh event-args object, fills in its inputs, invokes the matching event and
 * copies results back out, so handlers talk to the host only through that args object. The
 * Available overloads all funnel into one four-argument method, and the SearchReferenceRanges and
 * SearchPreviewReferenceRanges overloads each narrow to one implementation. When an event has no
 * handler the methods return false, null or SourceRange.Empty rather than an empty result, so
 * callers must tell "not handled" apart from "found nothing". The flag properties are only stored
 * here.
 */
namespace DevExpress.CodeRush.Core {
    using DevExpress.CodeRush.StructuralParser;
    using System.Collections;
    using System.ComponentModel;
    using DevExpress.Refactor.Core;
    using System.Collections.Generic;
    
    /// <summary>
    /// Adds nothing to SearcherProvider; it is the name shown in code completion, because the base
    /// type carries EditorBrowsable(Never).
    /// </summary>
    [ToolboxItem(true)]
    public class SearchProvider : SearcherProvider {
    }

	[ToolboxItem(true), EditorBrowsable(EditorBrowsableState.Never)]
	public class SearcherProvider : ProviderBase	{
		#region Events
		[Category("Searching")]
		[Description("Handle this optional event if you want to restrict your searcher to one or more programming languages.If you do not handle this event, your searcher will be available in all programming languages.")]
		public event LanguageSupportedEventHandler LanguageSupported;

		/// <summary>
		/// Raised by the four-argument Available; handlers read Target, OnlyProjectDeclaration and
		/// the selection helpers on the args, then set Available and optionally
		/// HasOutsideProjectFiles.
		/// </summary>
		[Category("Searching")]
		[Description("Handle this event to indicate what conditions this provider is available or recommended under.")]
		public event CheckSearchAvailabilityEventHandler CheckAvailability;

        /// <summary>
        /// Raised by the last SearchReferenceRanges overload; handlers fill the SearchEventArgs
        /// through AddRange and AddReference, which skip null input.
        /// </summary>
        [Category("Searching")]
        [Description("Handle this event to search all references.")]
        public event SearchReferencesEventHandler SearchReferences;

        [Category("Searching")]
        [Description("Handle this event to search references necessary for preview (references in active file).")]
        public event SearchPreviewReferencesEventHandler SearchPreviewReferences;

        [Category("Searching")]
        [Description("Handle this event to get range which to need select after searching.")]
        public event GetRangeToSelectEventHandler GetRangeToSelect;

        /// <summary>
        /// Raised by GetAffectedProjectItems; handlers call AddProjectItemName, which ignores null
        /// or empty names.
        /// </summary>
        [Category("Searching")]
        [Description("Handle this event to get range which to need select after searching.")]
        public event GetAffectedProjectItemsEventHandler CollectAffectedProjectItems;
		#endregion
		#region Private members
		/// <summary>
		/// These four fields back the visible flag properties; no method in this class reads them.
		/// </summary>
		private bool _UseForRenaming;
		private bool _UseForNavigation;
        private bool _ActiveFileOnly;
        private bool _AffectProjectItems;
		#endregion
		#region Internal methods
		/// <summary>
		/// Discards the outside-project result; partial-selection matching is switched on by the
		/// three-argument out overload this forwards to.
		/// </summary>
		internal bool Available(bool onlyProjecDeclaration, SearchTarget target) {
			bool hasOutsideProjectFiles = false;
		    return Available(onlyProjecDeclaration, target, out hasOutsideProjectFiles);
		}
        /// <summary>
        /// Lets a caller turn off partial-selection matching, so a range must equal the selection
        /// exactly, while still discarding the outside-project result.
        /// </summary>
        internal bool Available(bool onlyProjecDeclaration, bool usePartialSelection, SearchTarget target) {
            bool hasOutsideProjectFiles = false;
		    return Available(onlyProjecDeclaration, usePartialSelection, target, out hasOutsideProjectFiles);
		}
		/// <summary>
		/// Fixes usePartialSelection to true, so a range counts when it contains the selection
		/// instead of having to equal it.
		/// </summary>
		internal bool Available(bool onlyProjecDeclaration, SearchTarget target, out bool hasOutsideProjectFiles) {
		    return Available(onlyProjecDeclaration, true, target, out hasOutsideProjectFiles);
		}
		/// <summary>
		/// Every Available overload ends here; hasOutsideProjectFiles is cleared first because an
		/// out parameter must be assigned on every path, including the no-handler return.
		/// </summary>
		internal bool Available(bool onlyProjecDeclaration, bool usePartialSelection, SearchTarget target, out bool hasOutsideProjectFiles) {
			hasOutsideProjectFiles = false;
			if (CheckAvailability == null)
				return false;
			CheckSearchAvailabilityEventArgs args = new CheckSearchAvailabilityEventArgs();
			args.OnlyProjectDeclaration = onlyProjecDeclaration;
		    // With true, RangeContainsSelection accepts any range that contains the selection;
		    // with false the range must equal it; when there is no selection only the caret
		    // position is tested.
		    args.UsePartialSelection = usePartialSelection;
			args.Target = target;
			// Runs before the event so that, when Element is a ServerControlElement, its active
			// part is already evaluated at the caret by the time handlers inspect it.
			args.ActivateXamlElementIfNeeded();
			// All attached handlers receive the same args object, so the Available value read
			// below is whatever the last handler to write it left.
			CheckAvailability(this, args);
			hasOutsideProjectFiles = args.HasOutsideProjectFiles;
			return args.Available;
		}
		/// <summary>
		/// Raises the LanguageSupport event
		/// </summary>
		/// <param name="languageID">A programming language id (Defined in the DevExpress.CodeRush.Common.Languages class.</param>
		/// <returns>True if something is handling the event, false if nothing handled the event.</returns>
		public override bool IsLanguageSupported(string languageID) {
			LanguageSupportedEventArgs LanguageSupportedEventArgs = GetLanguageSupportedArgs(languageID);
			LanguageSupportedEventArgs.Handled = true; // Most searchers support all languages, unless specified
            // A handler opts out by setting Handled to false; with no handler the preset true is
            // returned, so the searcher is offered in every language.
            if (LanguageSupported != null)
                LanguageSupported(LanguageSupportedEventArgs);
			return LanguageSupportedEventArgs.Handled;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Public entry point with default inputs: project declarations only, no particular target
		/// and partial-selection matching; the outside-project flag is dropped.
		/// </summary>
		public bool Available() {
			bool hasOutsideProjectFiles = false;
		    return Available(true, SearchTarget.None, out hasOutsideProjectFiles);
		}
		/// <summary>
		/// Same defaults as Available(), but also reports whether a handler flagged files outside
		/// the current project.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Available(out bool hasOutsideProjectFiles) {
		    return Available(true, SearchTarget.None, out hasOutsideProjectFiles);
        }
		/// <summary>
		/// Same defaults, with a target chosen by the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Available(SearchTarget target) {
			bool hasOutsideProjectFiles = false;
		    return Available(true, target, out hasOutsideProjectFiles);
		}
        ///<summary>
        ///Searches references necessary for preview.
        ///Application calls this method before showing preview codeRange (in old preview mode)
        ///</summary>
        public SourceRangeCollection SearchPreviewReferenceRanges() {
            return SearchPreviewReferenceRanges(SearchTarget.None);
        }
        ///<summary>
        ///Searches references necessary for preview.
        ///Application calls this method before showing preview codeRange (in old preview mode)
        ///</summary>
		public SourceRangeCollection SearchPreviewReferenceRanges(SearchTarget target) {
			// Returns null, not an empty collection, when no handler is attached.
			if (SearchPreviewReferences == null)
				return null;
			// AddRange on these args skips empty SourceRange values, so ranges added through
			// AddRange or AddRanges arrive non-empty.
			SearchForPreviewEventArgs args = new SearchForPreviewEventArgs(target);
			SearchPreviewReferences(this, args);
			return args.Ranges;
		}
		///<summary>
		///Searches all references.
		///Application calls this method before applying codeProvider and every time after code changing (when the scope code provider is the code active element
		///</summary>
		public FileSourceRangeCollection SearchReferenceRanges() {
            // Defaults to no outside-project search and SearchTarget.None.
            return SearchReferenceRanges(false, SearchTarget.None);
		}
		/// <summary>
		///Searches all references.
		///Application calls this method before showing preview codeRange (in new preview mode)
		/// </summary>
		public FileSourceRangeCollection SearchReferenceRanges(SearchTarget searchTarget) {
            return SearchReferenceRanges(false, searchTarget);
        }
        ///<summary>
        ///Searches all references.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FileSourceRangeCollection SearchReferenceRanges(bool searchInOutsideProjectFiles, SearchTarget searchTarget) {
		    // Discards the element references that handlers collected and keeps only the ranges.
		    IElementCollection references;
            return SearchReferenceRanges(searchInOutsideProjectFiles, searchTarget, out references);
		}
        ///<summary>
        ///Searches all references.
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FileSourceRangeCollection SearchReferenceRanges(bool searchInOutsideProjectFiles, SearchTarget searchTarget, out IElementCollection references) {
            // Cleared first so the out parameter is assigned on the no-handler path, where both
            // the ranges and the references come back null.
            references = null;
		    if (SearchReferences == null)
                return null;
            SearchEventArgs args = new SearchEventArgs(searchTarget);
		    args.SearchInOutsideProjectFiles = searchInOutsideProjectFiles;
            SearchReferences(this, args);
            // Both collections returned are the same objects the handlers filled through the args,
            // not copies.
            references = args.References;
            return args.Ranges;
        }
		/// <summary>
		/// Returns range which needs to select after refactoring
		/// </summary>
		public SourceRange GetSelectionRange() {
            // With no handler the empty range is returned, which callers can test with IsEmpty.
            if (GetRangeToSelect == null)
				return SourceRange.Empty;
			GetRangeToSelectEventArgs args = new GetRangeToSelectEventArgs();
			GetRangeToSelect(this, args);
			// If no handler assigns RangeToSelect, the field's default value comes back.
			return args.RangeToSelect;
		}

        /// <summary>
        /// Returns the names of files or folders we need to rename and the way we should rename them.
        /// </summary>
        public IEnumerable<ProjectItemInfo> GetAffectedProjectItems() {
            IEnumerable<ProjectItemInfo> names = null;
            // Returns null when the event is unhandled; a handler that adds nothing yields an
            // empty enumeration instead.
            if (CollectAffectedProjectItems == null)
                return null;
            GetAffectedProjectItemsEventArgs args = new GetAffectedProjectItemsEventArgs();
            CollectAffectedProjectItems(this, args);
            names = args.AffectedProjectItems;
            return names;
        }
        #endregion
        #region Internal properties
        /// <summary>
        /// Every searcher reports the fixed category "Searchers".
        /// </summary>
        protected internal override string ExtensionCategory { get { return "Searchers"; } }
        #endregion
        #region Visible properties
        /// <summary>
        /// ActiveFileOnly, AffectProjectItems, UseForRenaming and UseForNavigation are plain stored
        /// flags with designer categories; setting them triggers nothing in this class.
        /// </summary>
        [Category("Searching"), Description("Set ActiveFileOnly to true if the scope for this searcher provider is only active file (e.g. Local Searcher).")]
        public bool ActiveFileOnly {
			get { return _ActiveFileOnly; }
            set { _ActiveFileOnly = value; }
        }
        [Category("Searching"), Description("Set AffectProjectItems to true if this searcher provider needs to rename project items(files and folders) while working in the Rename mode.")]
        public bool AffectProjectItems {
            get { return _AffectProjectItems; }
            set { _AffectProjectItems = value; }
        }
		[Category("Usage"), Description("Set UseForRenaming to true if this searcher provider should be used in the refactoring \"Rename\".")]
		public bool UseForRenaming {
			get { return _UseForRenaming; }
			set { _UseForRenaming = value; }
		}
		[Category("Usage"), Description("Set UseForNavigation to true if this searcher provider should be used in the \"Tab to Next Reference\" plug-in.")]
		public bool UseForNavigation {
			get { return _UseForNavigation; }
			set { _UseForNavigation = value; }
		}
        #endregion
	}
}
