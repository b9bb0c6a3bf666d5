/*
 * Runs "find references" for Atg grammar elements, such as parser rules, token declarations, token
 * aliases and references to them, in documents whose language is "Plain Text". InitializeComponent
 * creates one SearchProvider and wires its events to the spAtg_ handlers. When a search runs, the
 * handlers pass the element under the caret to GetRanges. GetRanges gathers every matching
 * reference in the same source file with GetAtgReferences, then uses GetDeclaration and the
 * Get*Declaration lookups to add the declaration names. Matching is by exact name and stays within
 * the element's own file.
 */
namespace ObreRio.Searchers {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    public class AtgSearcherPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            // The overrides only call the base class; the search provider is built and its events
            // wired in the constructor, through InitializeComponent.
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Returns true only for the three declaration kinds. A null element, and an AtgReference
        /// too, returns false, so callers must test references separately.
        /// </summary>
        private bool IsAtgDefinition(LanguageElement element) {
            if (element == null)
                return false;

            switch (element.ElementType) {
                case LanguageElementType.AtgParserRule:
                case LanguageElementType.AtgTokenAlias:
                case LanguageElementType.AtgTokenDeclaration:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Search is offered when the active element is an Atg reference or one of the declaration
        /// kinds from IsAtgDefinition; any other element, or none at all, disables it.
        /// </summary>
        private bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
            LanguageElement element = ea.CodeActive;
            if (element == null)
                return false;

            switch (element.ElementType) {
                case LanguageElementType.AtgReference:
                    return true;
            }

            if (IsAtgDefinition(element))
                return true;

            return false;
        }
        /// <summary>
        /// Uses an exact, case-sensitive string comparison. A null or empty name on either side
        /// never matches, so unnamed elements are never paired with each other.
        /// </summary>
        private bool ElementNameIsMatching(LanguageElement element, string name) {
            if ((element == null) || CodeRush.StrUtil.IsNullOrEmpty(name))
                return false;

            if ((element == null) || CodeRush.StrUtil.IsNullOrEmpty(element.Name))
                return false;

            return element.Name == name;
        }
        /// <summary>
        /// Adds the name range of each AtgReference in fileNode whose name equals name. The element
        /// is also added to references when that collection is supplied; the preview path passes
        /// null.
        /// </summary>
        private void GetAtgReferences(FileSourceRangeCollection collection, IElementCollection references, SourceFile fileNode, string name) {
            if ((collection == null) || (fileNode == null) || CodeRush.StrUtil.IsNullOrEmpty(name))
                return;

            // The enumerator is driven by hand, not with foreach, so the finally block below must
            // dispose it.
            IEnumerator enumerator = new ElementEnumerable(fileNode, LanguageElementType.AtgReference, true).GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    // Each element found for the AtgReference type is cast to AtgFactor; an
                    // element of another class would throw InvalidCastException here.
                    AtgFactor factor = (AtgFactor)enumerator.Current;
                    if (ElementNameIsMatching(factor, name)) {
                        // Only the name span is recorded, not the whole factor, so highlighting
                        // covers just the identifier.
                        collection.Add(new FileSourceRange(fileNode, factor.NameRange));
                        if (references != null)
                            references.Add(factor);
                    }
                }
            } finally {
                // Runs on every exit, including a normal end of the loop and an exception, just as
                // foreach would dispose the enumerator.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }
        /// <summary>
        /// Returns the first parser rule in fileNode with this name, in enumeration order, or null
        /// when there is none or the input is null or empty.
        /// </summary>
        private LanguageElement GetParserRule(SourceFile fileNode, string elementName) {
            if ((fileNode == null) || CodeRush.StrUtil.IsNullOrEmpty(elementName))
                return null;

            IEnumerator enumerator = new ElementEnumerable(fileNode, LanguageElementType.AtgParserRule, true).GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    AtgParserRule rule = (AtgParserRule)enumerator.Current;
                    if (ElementNameIsMatching(rule, elementName))
                        return rule;
                }
            } finally {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return null;
        }
        /// <summary>
        /// Same search as GetParserRule, but over token declarations.
        /// </summary>
        private LanguageElement GetTokenDeclaration(SourceFile fileNode, string elementName) {
            if ((fileNode == null) || CodeRush.StrUtil.IsNullOrEmpty(elementName))
                return null;

            IEnumerator enumerator = new ElementEnumerable(fileNode, LanguageElementType.AtgTokenDeclaration, true).GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    AtgTokenDeclaration declaration = (AtgTokenDeclaration)enumerator.Current;
                    if (ElementNameIsMatching(declaration, elementName))
                        return declaration;
                }
            } finally {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return null;
        }
        /// <summary>
        /// Same search again, over token aliases; GetRanges also calls it on its own.
        /// </summary>
        private LanguageElement GetTokenAliasDeclaration(SourceFile fileNode, string elementName) {
            if ((fileNode == null) || CodeRush.StrUtil.IsNullOrEmpty(elementName))
                return null;

            IEnumerator enumerator = new ElementEnumerable(fileNode, LanguageElementType.AtgTokenAlias, true).GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    AtgTokenAlias declaration = (AtgTokenAlias)enumerator.Current;
                    if (ElementNameIsMatching(declaration, elementName))
                        return declaration;
                }
            } finally {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return null;
        }
        /// <summary>
        /// A declaration passed in is returned as it is. For a reference, the declaration is looked
        /// up by name in the reference's own file only.
        /// </summary>
        private LanguageElement GetDeclaration(LanguageElement element) {
            if (element == null)
                return null;

            // Check whether our element is declaration
            if (IsAtgDefinition(element))
                return element;

            // Get SourceFile node
            SourceFile fileNode = element.FileNode;
            if (fileNode == null)
                return null;

            string elementName = element.Name;
            LanguageElement declaration = null;
            // Find ATG element declaration
            declaration = GetParserRule(fileNode, elementName);
            if (declaration != null)
                return declaration;

            declaration = GetTokenDeclaration(fileNode, elementName);
            if (declaration != null)
                return declaration;

            declaration = GetTokenAliasDeclaration(fileNode, elementName);
            if (declaration != null)
                return declaration;

            return null;
        }

        /// <summary>
        /// Overload for the full search; it passes false for isPreview.
        /// </summary>
        private FileSourceRangeCollection GetRanges(IElementCollection references, LanguageElement element) {
            return GetRanges(references, element, false);
        }
        /// <summary>
        /// Returns null when the element or its file node is missing. Otherwise it returns a
        /// collection, possibly empty, of reference ranges followed by declaration ranges. No
        /// duplicates are removed.
        /// </summary>
        private FileSourceRangeCollection GetRanges(IElementCollection references, LanguageElement element, bool isPreview) {
            if (element == null)
                return null;

            SourceFile fileNode = element.FileNode;
            if (fileNode == null)
                return null;

            FileSourceRangeCollection fileRanges = new FileSourceRangeCollection();

            string elementName = element.Name;

            // References are collected by the element's own name. This also works when the element
            // is itself a declaration, because a declaration and its references share the name.
            GetAtgReferences(fileRanges, references, fileNode, elementName);

            LanguageElement declaration = GetDeclaration(element);
            if (declaration != null) {
                // A parser rule adds only its own name range, even if a token of the same name
                // exists.
                if (declaration is AtgParserRule) {
                    DocumentElement parserRule = (DocumentElement)declaration;
                    fileRanges.Add(new FileSourceRange(fileNode, parserRule.NameRange));
                    if (references != null)
                        references.Add(parserRule);
                }
                else{
                    // In a token case both kinds are looked up again by name. For example, when
                    // "number" is declared both as an alias and as a token, both name ranges are
                    // added, alias first.
                    AtgTokenAlias alias = (AtgTokenAlias)GetTokenAliasDeclaration(fileNode, elementName);
                    if (alias != null) {
                        fileRanges.Add(new FileSourceRange(fileNode, alias.NameRange));
                        if (references != null)
                            references.Add(alias);
                    }

                    AtgTokenDeclaration declarationCore = (AtgTokenDeclaration)GetTokenDeclaration(fileNode, elementName);
                    if (declarationCore != null) {
                        fileRanges.Add(new FileSourceRange(fileNode, declarationCore.NameRange));
                        if (references != null)
                            references.Add(declarationCore);
                    }
                }
            }
            return fileRanges;
        }

        private void spAtg_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }

        private void spAtg_SearchReferences(object sender, SearchEventArgs ea) {
            IElementCollection references = new IElementCollection();
            // A new element collection is filled alongside the ranges so that the same elements
            // can be reported as references.
            FileSourceRangeCollection fileRanges = GetRanges(references, ea.CodeActive);
            // If nothing matched, the method returns early and reports no references, so no empty
            // result is added to the event.
            if ((fileRanges == null) || (fileRanges.Count == 0))
                return;
            ea.AddRanges(fileRanges);
            ea.AddReferences(references);
        }

        private void spAtg_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
            // Null is passed for references, so only ranges are gathered. They are turned into
            // ranges of the previewed text document before they are added.
            FileSourceRangeCollection fileRanges = GetRanges(null, ea.CodeActive, true);
            if ((fileRanges == null) || (fileRanges.Count == 0))
                return;
            ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, fileRanges));
        }

        private void spAtg_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
            // Choosing the range to select is left entirely to SearcherHelper, based on the active
            // element.
            ea.RangeToSelect = SearcherHelper.GetRangeToSelect(ea.CodeActive);
        }

        private void spAtg_LanguageSupported(LanguageSupportedEventArgs ea) {
            // The provider answers only when the language ID is exactly "Plain Text"; IsAvailable
            // then limits it further to Atg elements.
            ea.Handled = ea.LanguageID == "Plain Text";
        }

        public AtgSearcherPlugIn() {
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
        /// <summary>
        /// The single search provider; its settings and event handlers are set in
        /// InitializeComponent.
        /// </summary>
        private SearchProvider spAtg;
        protected override void Dispose(bool disposing) {
            // Owned components are disposed only on an explicit Dispose, not during finalization.
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Configures the provider to search across all files, not just the active one, and to
        /// serve navigation and renaming, then attaches all five handlers between BeginInit and
        /// EndInit.
        /// </summary>
        private void InitializeComponent() {

            this.spAtg = new SearchProvider();
            ((System.ComponentModel.ISupportInitialize)(this.spAtg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // spAtg
            // 
            this.spAtg.ActiveFileOnly = false;
            this.spAtg.Description = "";
            this.spAtg.ProviderName = "ATG References Searcher";
            this.spAtg.Register = true;
            this.spAtg.UseForNavigation = true;
            this.spAtg.UseForRenaming = true;
            this.spAtg.LanguageSupported += new LanguageSupportedEventHandler(this.spAtg_LanguageSupported);
            this.spAtg.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spAtg_CheckAvailability);
            this.spAtg.SearchReferences += new SearchReferencesEventHandler(this.spAtg_SearchReferences);
            this.spAtg.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spAtg_SearchPreviewReferences);
            this.spAtg.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spAtg_GetRangeToSelect);
            ((System.ComponentModel.ISupportInitialize)(this.spAtg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
