/*
 * Finds references to JavaScript identifiers, both in JavaScript files and in JavaScript inside
 * HTML documents. Availability and search both resolve the active element the same way: first
 * through ScriptScopeModel's nearest local declaration, then through GetValuableElement if that
 * fails. GetRanges then asks SearcherHelper for the reference ranges within the declaration's
 * scope, falling back to the whole solution, and adds the declaration's own name range.
 */
namespace ObreRio.Searchers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    public class JavaSearcherPlugin : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// True when the element's file is a JavaScript file, or when LiteModelUtils reports that
        /// the element sits in JavaScript; a null element gives false.
        /// </summary>
        private bool InJavaScript(LanguageElement element)
        {
            return element != null && (SourceModelUtils.IsJavaScriptFile(element.FileNode) || LiteModelUtils.InJavaScript(element));
        }

        private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourcePoint caret, SourceRange selection)
        {
            return GetRanges(element, references, caret, selection, false);
        }
        /// <summary>
        /// The out parameter nearestInner gives the scope that bounds the reference search.
        /// </summary>
        private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourcePoint caret, SourceRange selection, bool isPreview)
        {
            FileSourceRangeCollection fileRanges = new FileSourceRangeCollection();

            IElement nearestInner;
            IElement lDeclaration = ScriptScopeModel.Instance.GetNearestLocalDeclaration(element, out nearestInner);

            // With no enclosing scope found, references are searched across the whole active
            // solution.
            if (nearestInner == null)
                nearestInner = CodeRush.Source.ActiveSolution;
            // The fallback used when no local declaration exists; IsAvailable uses the same
            // fallback, so both agree on the target.
            if (lDeclaration == null)
                lDeclaration = ScriptScopeModel.GetValuableElement(element);
            // Reference ranges come first; the declaration's own name range is appended after
            // them.
            SearcherHelper.AddReferenceRanges(fileRanges, references, lDeclaration, nearestInner, isPreview);
            
            FileSourceRange nameRange = SearcherHelper.GetNameRange(lDeclaration);
            if (nameRange != null)
                fileRanges.Add(nameRange);

            if (references != null)
            {
                // Any snapshot copy of the declaration is removed before the declaration itself is
                // added. This way the declaration appears once, as itself.
                IElement snapShotElement = LiteModelUtils.FindElementInSnapshotStructure(lDeclaration);

                if (snapShotElement != null && references.Contains(snapShotElement))
                    references.Remove(snapShotElement);

                if (!references.Contains(lDeclaration))
                    references.Add(lDeclaration);
            }

            return fileRanges;
        }

        /// <summary>
        /// Each check returns false as soon as it fails. The order is: macro calls, non-JavaScript
        /// code, unsuitable usage, no active element, and a selection outside that element. Only
        /// then is the declaration resolved and its element type tested.
        /// </summary>
        private bool IsAvailable(CheckSearchAvailabilityEventArgs ea)
        {
            if (ea == null || ea.InMacroCall)
                return false;
            if (!InJavaScript(ea.CodeActive))
                return false;
            if (!ScriptScopeModel.IsSuitableUsage(ea.CodeActive))
                return false;

            LanguageElement element = SearcherHelper.GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange);
            if (element == null)
                return false;

            if (!SearcherHelper.ActiveNodeContainsRange(element, ea.SelectionRange))
                return false;

            IElement nearestInner;
            // The scope from the out parameter is not needed here; only the resolved declaration
            // decides availability.
            IElement lDeclaration = ScriptScopeModel.Instance.GetNearestLocalDeclaration(element, out nearestInner);
            if (lDeclaration == null)
                lDeclaration = ScriptScopeModel.GetValuableElement(element);

            return ScriptScopeModel.HasSuitableElementType(lDeclaration);
        }

        private SourceRange GetRangeToSelect(LanguageElement element, SourcePoint caret, SourceRange selection)
        {
            // Resolves the element under the caret or selection in the same way as the search,
            // then asks SearcherHelper for its range to select.
            LanguageElement nodeActive = SearcherHelper.GetActiveElement(element, caret, selection);
            return SearcherHelper.GetRangeToSelectForActiveNode(nodeActive);
        }

        private void ehCheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        private void ehGetRangeToSelect(object sender, GetRangeToSelectEventArgs ea)
        {
            ea.RangeToSelect = GetRangeToSelect(ea.CodeActive, ea.Caret, ea.SelectionRange);
        }

        private void ehLanguageSupported(LanguageSupportedEventArgs ea)
        {
            string id = ea.LanguageID;

            // Accepts the three language IDs "HTML/XML", "HTML" and "JavaScript". Script blocks
            // inside HTML documents are then filtered by InJavaScript.
            ea.Handled = id == "HTML/XML" || id == "HTML" || id == "JavaScript";
        }

        private void ehSearchPreviewReferences(object sender, SearchForPreviewEventArgs ea)
        {
            
        }

        private void ehSearchReferences(object sender, SearchEventArgs ea)
        {
            IElementCollection refs = new IElementCollection();
            // The active element is resolved from caret and selection again here, so the search
            // starts from the same node that IsAvailable checked.
            LanguageElement element = SearcherHelper.GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange);

            FileSourceRangeCollection fileRanges = GetRanges(element, refs, ea.Caret, ea.SelectionRange);

            ea.AddRanges(fileRanges);
            ea.AddReferences(refs);
        }

        public JavaSearcherPlugin()
        {
            // Required by ZenmeRix¨ Designer
            InitializeComponent();
        }

        // ZenmeRix-generated code...
        #region Component Designer generated code
        /// <summary> 
        /// Required method for ZenmeRix Designer support - do not modify 
        /// the contents of this method with the CodeRush.
        /// </summary>
        private IContainer components;
        private SearcherProvider spJavaObjectMembers;
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Configures the provider to search across all files and to serve navigation and renaming,
        /// then wires its event handlers between BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.spJavaObjectMembers = new DevExpress.CodeRush.Core.SearcherProvider();
            ((System.ComponentModel.ISupportInitialize)(this.spJavaObjectMembers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // spJavaObjectMembers
            // 
            this.spJavaObjectMembers.ActiveFileOnly = false;
            this.spJavaObjectMembers.Description = "";
            this.spJavaObjectMembers.ProviderName = "Java Object Members References Searcher";
            this.spJavaObjectMembers.Register = true;
            this.spJavaObjectMembers.UseForNavigation = true;
            this.spJavaObjectMembers.UseForRenaming = true;
            this.spJavaObjectMembers.LanguageSupported += new LanguageSupportedEventHandler(this.ehLanguageSupported);
            this.spJavaObjectMembers.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.ehCheckAvailability);
            this.spJavaObjectMembers.SearchReferences += new SearchReferencesEventHandler(this.ehSearchReferences);
            this.spJavaObjectMembers.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.ehSearchPreviewReferences);
            this.spJavaObjectMembers.GetRangeToSelect += new GetRangeToSelectEventHandler(this.ehGetRangeToSelect);
            ((System.ComponentModel.ISupportInitialize)(this.spJavaObjectMembers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
