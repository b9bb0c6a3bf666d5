/*
 * Registers a CodeRush search provider that finds the declaration and references of a variable
 * that is either a field or declared directly in a class, interface or struct. The host calls the
 * provider's events. CheckAvailability decides whether the element at the caret resolves to such a
 * variable. SearchReferences and SearchPreviewReferences both go through GetRanges, which collects
 * the declaration's name, its implementations or prototypes, and its usages within a search scope.
 * The constructor must run InitializeComponent so the provider exists and its handlers are wired
 * before the host raises any event.
 */
namespace ObreRio
{
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.Refactor.Core;

    public class FieldSearcherPlugIn : StandardPlugIn
    {
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// A null parent gives false, so a non-field variable with no parent is rejected.
        /// </summary>
        bool IsValidDeclarationParent(IElement parent)
        {
            if (parent == null)
                return false;
            return parent.ElementType == LanguageElementType.Class || parent.ElementType == LanguageElementType.Interface || parent.ElementType == LanguageElementType.Struct;
        }
        /// <summary>
        /// Returns null both for a null element and for a declaration that is not an IBaseVariable,
        /// so callers need only one null check.
        /// </summary>
        IBaseVariable GetDeclaration(LanguageElement active)
        {
            if (active == null)
                return null;
            IElement result = SearcherHelper.GetDeclarationForActiveNode(active);
            if (!(result is IBaseVariable))
                return null;
            return (IBaseVariable)result;
        }
        /// <summary>
        /// Each check must pass in turn: not inside a macro call, an element at the caret or
        /// selection, a selection lying within that element, a variable declaration, and that
        /// variable being a field or declared in a type; the first failure makes the search
        /// unavailable.
        /// </summary>
        bool IsAvailable(CheckSearchAvailabilityEventArgs ea)
        {
            if (ea == null || ea.InMacroCall)
                return false;
            LanguageElement active = SearcherHelper.GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange);
            if (active == null)
                return false;
            if (!SearcherHelper.ActiveNodeContainsRange(active, ea.SelectionRange))
                return false;
            IBaseVariable declaration = GetDeclaration(active);
            if (declaration == null)
                return false;
            if (!declaration.IsField && !IsValidDeclarationParent(declaration.Parent))
                return false;
            return true;
        }
        /// <summary>
        /// Prototypes are appended to the reference list only when the resolver returns a non-empty
        /// array, while their name ranges are added whenever the array is not null.
        /// </summary>
        void AddPrototypeNameRange(FileSourceRangeCollection coll, IElementCollection references, IBaseVariable declaration)
        {
            if (coll == null || declaration == null)
                return;
            SourceTreeResolver resolver = new SourceTreeResolver();
            IFieldElement[] prototypes = resolver.FindPrototypes(declaration);
            if (references != null && prototypes != null && prototypes.Length != 0)
                references.AddRange(prototypes);
            AddNameRanges(coll, prototypes);
        }
        /// <summary>
        /// Null elements and elements without a name range are skipped instead of being added.
        /// </summary>
        void AddNameRanges(FileSourceRangeCollection coll, IEnumerable<IElement> elements)
        {
            if (elements == null)
                return;
            foreach (IElement element in elements)
            {
                if (element != null)
                {
                    FileSourceRange range = SearcherHelper.GetNameRange(element);
                    if (range != null)
                        coll.Add(range);
                }
            }
        }
        /// <summary>
        /// When the searcher finds nothing, the declaration itself is recorded as the reference.
        /// Name ranges still come only from the found elements, because the caller has already
        /// added the declaration's own name.
        /// </summary>
        void AddImplementationNameRange(FileSourceRangeCollection coll, IElementCollection references, IFieldElement declaration, IElement scope)
        {
            SourceTreeResolver resolver = new SourceTreeResolver();
            FieldImplementationSearcher searcher = new FieldImplementationSearcher(resolver);
            IElementCollection elements = searcher.Search(scope, declaration);
            if (references != null)
            {
                if (elements != null && elements.Count > 0)
                    references.AddRange(elements);
                else
                {
                    if (declaration != null)
                        references.Add(declaration);
                }
            }
            AddNameRanges(coll, elements);
        }
        /// <summary>
        /// The declaration's name range is added first. A field then adds its implementations
        /// within the scope, and any other variable adds its prototypes; IFieldElement is tested
        /// before IBaseVariable, so a field always takes the implementation path.
        /// </summary>
        void AddFieldDeclarationNameRange(FileSourceRangeCollection coll, IElementCollection references, IElement declaration, IElement scope)
        {
            if (coll == null || declaration == null)
                return;
            FileSourceRange range = SearcherHelper.GetNameRange(declaration);
            if (range != null)
                coll.Add(range);
            if (declaration is IFieldElement)
                AddImplementationNameRange(coll, references, (IFieldElement)declaration, scope);
            else if (declaration is IBaseVariable)
                AddPrototypeNameRange(coll, references, (IBaseVariable)declaration);
        }
        /// <summary>
        /// Full search overload: it always passes isPreview as false.
        /// </summary>
        FileSourceRangeCollection GetRanges(IElementCollection references, LanguageElement element, SourcePoint caret, SourceRange selection)
        {
            return GetRanges(references, element, caret, selection, false);
        }
        /// <summary>
        /// An empty collection is returned when no active element or variable declaration resolves;
        /// isPreview is passed on to both the scope lookup and the reference collection.
        /// </summary>
        FileSourceRangeCollection GetRanges(IElementCollection references, LanguageElement element, SourcePoint caret, SourceRange selection, bool isPreview)
        {
            FileSourceRangeCollection result = new FileSourceRangeCollection();
            LanguageElement active = SearcherHelper.GetActiveElement(element, caret, selection);
            if (active == null)
                return result;
            IBaseVariable declaration = GetDeclaration(active);
            if (declaration == null)
                return result;
            LanguageElement scope = SearcherHelper.GetSearchScope(element, isPreview);
            // Declaration-side ranges go in before the usage ranges, so the result starts with the
            // declaration's own name.
            AddFieldDeclarationNameRange(result, references, declaration, scope);
            SearcherHelper.AddReferenceRanges(result, references, declaration, scope, isPreview);
            return result;
        }
        SourceRange GetRangeToSelect(LanguageElement element, SourcePoint caret, SourceRange selection)
        {
            LanguageElement active = SearcherHelper.GetActiveElement(element, caret, selection);
            return SearcherHelper.GetRangeToSelectForActiveNode(active);
        }
        private void spField_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }
        private void spField_SearchReferences(object sender, SearchEventArgs ea)
        {
            IElementCollection references = new IElementCollection();
            ea.AddRanges(GetRanges(references, ea.CodeActive, ea.Caret, ea.SelectionRange));
            ea.AddReferences(references);
        }
        private void spField_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea)
        {
            // A preview passes no reference list, so only ranges are gathered, then turned into
            // ranges of the given text document.
            FileSourceRangeCollection ranges = GetRanges(null, ea.CodeActive, ea.Caret, ea.SelectionRange, true);
            ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, ranges));
        }
        private void spField_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea)
        {
            ea.RangeToSelect = GetRangeToSelect(ea.CodeActive, ea.Caret, ea.SelectionRange);
        }
        /// <summary>
        /// Only the listed language IDs are claimed; any other ID sets Handled to false.
        /// </summary>
        private void spField_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            switch (ea.LanguageID)
            {
                case "CSharp":
                case "C/C++":
                case "Basic":
                case "HTML/XML":
                case "HTML":
                case "CSS":
                    ea.Handled = true;
                    break;
                default:
                    ea.Handled = false;
                    break;
            }
        }
        public FieldSearcherPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The component container is disposed only on explicit disposal, never from a finalizer
        /// path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The provider's flags and handlers are set between BeginInit and EndInit calls, so
        /// registration for navigation and renaming takes effect together with the wired events.
        /// </summary>
        void InitializeComponent()
        {
            spField = new SearchProvider();
            ((System.ComponentModel.ISupportInitialize)spField).BeginInit();
            BeginInit();
            spField.Description = "";
            spField.ProviderName = "Field References Searcher";
            spField.Register = true;
            spField.UseForNavigation = true;
            spField.UseForRenaming = true;

            this.spField.GetRangeToSelect += spField_GetRangeToSelect;
            this.spField.SearchPreviewReferences += spField_SearchPreviewReferences;
            this.spField.LanguageSupported += spField_LanguageSupported;
            this.spField.CheckAvailability += spField_CheckAvailability;
            this.spField.SearchReferences += spField_SearchReferences;

            ((System.ComponentModel.ISupportInitialize)spField).EndInit();
            EndInit();
        }
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The single provider whose events all route to the handlers above.
        /// </summary>
        private SearchProvider spField;
    }
}
