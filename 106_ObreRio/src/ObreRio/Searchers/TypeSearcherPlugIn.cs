/*
 * Registers a CodeRush search provider that finds references to types and is used for navigation
 * and renaming. InitializeComponent attaches the provider's events to handlers in this class. The
 * availability check resolves the element under the caret or selection to a type declaration.
 * Constructors and destructors resolve to their declaring type, other elements to the declaration
 * the caret points at, and the result is then mapped through the project cache. The search
 * handlers run the same resolution and hand the type to
 * SearcherHelper.AddTypeDeclarationReferences to collect ranges. Only the provider component is
 * shared between the handlers.
 */
namespace ObreRio.Searchers {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

    public class TypeSearcherPlugIn : StandardPlugIn {
        
        #region Component Designer generated code

        private IContainer components = null;
        /// <summary>
        /// Every search event reaches this class through this provider, and its handlers are
        /// attached during construction.
        /// </summary>
        private DevExpress.CodeRush.Core.SearchProvider spType;

        #region InitializeComponent

        /// <summary>
        /// ProviderName is the key that other code uses to fetch a searcher, just as GetRanges
        /// fetches "Method References Searcher" by its name.
        /// </summary>
        private void InitializeComponent() {
            this.spType = new DevExpress.CodeRush.Core.SearchProvider();
            ((System.ComponentModel.ISupportInitialize)(this.spType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // spType
            // 
            this.spType.Description = "";
            this.spType.ProviderName = "Type References Searcher";
            this.spType.Register = true;
            this.spType.UseForNavigation = true;
            this.spType.UseForRenaming = true;
            this.spType.GetRangeToSelect += new DevExpress.CodeRush.Core.GetRangeToSelectEventHandler(this.spType_GetRangeToSelect);
            this.spType.SearchPreviewReferences += new DevExpress.CodeRush.Core.SearchPreviewReferencesEventHandler(this.spType_SearchPreviewReferences);
            this.spType.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.spType_LanguageSupported);
            this.spType.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spType_CheckAvailability);
            this.spType.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spType_SearchReferences);
            ((System.ComponentModel.ISupportInitialize)(this.spType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #endregion

        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region IsValidLocationInHtmlElement
        /// <summary>
        /// Server controls use TagNameRange and plain HTML elements use NameRange. A caret point
        /// must fall inside the opening or closing tag name. A range selection must equal one of
        /// those tag names exactly, so selecting part of a name is rejected.
        /// </summary>
        bool IsValidLocationInHtmlElement(HtmlElement htmlElement, SourceRange selection) {
            if(htmlElement == null || selection.IsEmpty)
                return false;
            ServerControlElement serverControl = htmlElement as ServerControlElement;
            SourceRange startTag = serverControl == null ? htmlElement.NameRange : serverControl.TagNameRange;
            SourceRange endTag = serverControl == null ? htmlElement.CloseTagNameRange : serverControl.CloseTagNameRange;

            if(selection.IsPoint)
                return startTag.Contains(selection.Start) || endTag.Contains(selection.Start);
            else
                return startTag.Equals(selection.LogicalRange) || endTag.Equals(selection.LogicalRange);
        }
        #endregion

        #region IsValidLocation
        /// <summary>
        /// Checks run in a fixed order: HTML elements, then attributes (only when the active
        /// language is XAML), then the general containment test for every other element.
        /// </summary>
        private bool IsValidLocation(LanguageElement element, CheckSearchAvailabilityEventArgs ea) {
            if (element == null || ea == null)
                return false;
            HtmlElement htmlElement = element as HtmlElement;
            if(htmlElement != null) {
                return IsValidLocationInHtmlElement(htmlElement, ea.SelectionRange);

            }
            HtmlAttribute htmAttribute = element as HtmlAttribute;
            if(htmAttribute != null && ea.ActiveLanguage ==  "XAML") {
                SourceRange nameRange = htmAttribute.NameRange;
                SourceRange valueRange = htmAttribute.ValueRange;
                // The caret must sit in the attribute's name or its value. Any selection must also
                // lie wholly inside one of them, so a selection that spans both is rejected.
                if(!(nameRange.Contains(ea.Caret) || valueRange.Contains(ea.Caret)))
                    return false;
                if(ea.SelectionExists && (!nameRange.Contains(ea.SelectionRange) && !valueRange.Contains(ea.SelectionRange)))
                    return false;
                return true;
            }
            return SearcherHelper.ActiveNodeContainsRange(element, ea.SelectionRange);
        }
        #endregion

        #region IsInsideParsedFile
        /// <summary>
        /// Returns true only if some ancestor is an IParsedFile, which is what separates source
        /// declarations from ones that have no file. The hashtable records visited parents so that
        /// a cyclic parent chain ends the walk instead of looping forever.
        /// </summary>
        bool IsInsideParsedFile(ITypeElement element) {
            if(element == null)
                return false;
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            for(IElement e = element.Parent; e != null; e = e.Parent) {
                if(ht.ContainsKey(e))
                    break;
                ht.Add(e, null);
                if(e is IParsedFile)
                    return true;
            }
            return false;
        }
        #endregion

        #region GetTypeDeclaration
        /// <summary>
        /// For example, with the caret on the constructor Foo() this resolves to class Foo. An
        /// alias declaration yields null, so an alias is not searched as a type. The project-cache
        /// lookup at the end maps the element found to the declaration kept in the cache.
        /// </summary>
        private ITypeElement GetTypeDeclaration(LanguageElement element, SourcePoint caret) {
            if(element == null)
                return null;
            ITypeElement type = null;
            if(IsConstructorOrDestructor(element))
                type = element.Parent as ITypeElement;
            else {
                IElement scope = SearcherHelper.GetDeclarationForActiveNode(element, caret, true);
                if(scope is IAliasDeclaration)
                    return null;
                if(IsConstructorOrDestructor(scope))
                    type = scope.Parent as ITypeElement;
                else
                    type = scope as ITypeElement;
            }
            ITypeElement result = SearcherHelper.GetDeclarationFromProjectCache(element, type) as ITypeElement; //originalTypeElement
            return result;
        }
        #endregion

        #region IsConstructorReference
        /// <summary>
        /// Matches a call named New, compared case-insensitively, whose qualifier is a this or base
        /// reference, which is the shape of a constructor chaining call.
        /// </summary>
        private bool IsConstructorReference(LanguageElement element) {
            IHasQualifier hasQualifier = element as IHasQualifier;
            if(hasQualifier == null)
                return false;
            if(String.Compare(element.Name, "New", true) != 0)
                return false;
            Expression expr = hasQualifier.Qualifier;
            if(expr == null)
                return false;
            return expr is ThisReferenceExpression || expr is BaseReferenceExpression;
        }
        #endregion

        #region IsFinalizer
        /// <summary>
        /// A name that begins with '!' counts as a finalizer. A null or empty name does not.
        /// </summary>
        private bool IsFinalizer(IMethodElement method) {
            string name = method.Name;
            return !String.IsNullOrEmpty(name) && name[0] == '!';
        }
        #endregion
        #region IsConstructorOrDestructor
        private bool IsConstructorOrDestructor(IElement element) {
            if(element == null)
                return false;
            IMethodElement method = element as IMethodElement;
            return method != null && (method.IsConstructor || method.IsDestructor || IsFinalizer(method));
        }
        #endregion

        #region IsAvailable
        /// <summary>
        /// Macro calls are rejected. So are this/base references and constructor initializers,
        /// because they do not name a type.
        /// </summary>
        private bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
            if(ea == null || ea.InMacroCall)
                return false;
            LanguageElement element = SearcherHelper.GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange);
            if(element is ThisReferenceExpression || element is BaseReferenceExpression || element is ConstructorInitializer)
                return false;
            // Constructors, destructors and constructor references qualify only when searching for
            // declarations, and never when the language is Basic.
            if(this.IsConstructorOrDestructor(element) || this.IsConstructorReference(element))
                if(ea.Target != SearchTarget.Declaration || CodeRush.Language.IsBasic)
                    return false;
            TypeReferenceExpression type = element as TypeReferenceExpression;
            // Array, pointer and reference forms of a type reference are rejected rather than
            // resolved to their element type.
            if(type != null) {
                if(type.IsArrayType || type.IsPointerType || type.IsReferenceType)
                    return false;
            }
            ITypeElement typeElement = GetTypeDeclaration(element, ea.Caret);
            if(IsInsideParsedFile(typeElement))
                return IsValidLocation(element, ea);
            //here typeElement.DocumentRange, equals to empty
            //so the next function will always return false for built-in types
            //so let's use other information.
            if(typeElement == null || (ea.OnlyProjectDeclaration && typeElement.Project == null))
                return false;
            return IsValidLocation(element, ea);
        }
        #endregion

        #region GetElement
        /// <summary>
        /// In new Foo(), if the caller already holds the type reference, it is kept so the search
        /// targets Foo rather than the creation expression. In a constraint such as where T : Foo,
        /// the search moves to the constrained type Foo.
        /// </summary>
        private LanguageElement GetElement(LanguageElement element, SourcePoint caret, SourceRange selection) {
            LanguageElement activeElement = SearcherHelper.GetActiveElement(element, caret, selection);
            if(activeElement is ObjectCreationExpression && element is TypeReferenceExpression)
                return element;
            if(activeElement is NamedTypeParameterConstraint) { 
                NamedTypeParameterConstraint parameterConstraint = activeElement as NamedTypeParameterConstraint;
                activeElement = parameterConstraint.TypeReference;
            }
            return activeElement;
        }
        #endregion
        #region GetRanges
        /// <summary>
        /// Same as the full overload, with isPreview false, which is the normal search case.
        /// </summary>
        private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourcePoint caret, SourceRange selection, SearchTarget target) {
            return GetRanges(element, references, caret, selection, target, false);
        }
        private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourcePoint caret, SourceRange selection, SearchTarget target, bool isPreview) {
            FileSourceRangeCollection ranges = new FileSourceRangeCollection();
            LanguageElement searchScope = SearcherHelper.GetSearchScope(element, isPreview);
            LanguageElement activeElement = GetElement(element, caret, selection);
            // On an object creation, reference searches go to the method searcher first. If that
            // searcher finds any constructor ranges, an empty collection is returned so the type
            // searcher adds nothing of its own.
            if(target != SearchTarget.Declaration) {//object creation search scope - Method References Searcher plugin
                if(activeElement is ObjectCreationExpression || activeElement.Parent is ObjectCreationExpression) {
                    SearcherProvider methodSearcher = CodeRush.Searchers.Get("Method References Searcher");
                    FileSourceRangeCollection methodRanges = methodSearcher.SearchReferenceRanges(target);
                    if(methodRanges != null && methodRanges.Count > 0)
                        return ranges;
                }
            }
            // activeElement is resolved again here, so the redirects made in GetElement carry
            // through to the type that is searched.
            ITypeElement type = GetTypeDeclaration(activeElement, caret);
            SearcherHelper.AddTypeDeclarationReferences(ranges, references, type, searchScope, target, isPreview);
            return ranges;
        }
        #endregion

        #region GetRangeToSelect
        /// <summary>
        /// For an HTML element, the start or end tag name under the caret is selected, and empty
        /// tag ranges are skipped. Any other element falls back to the helper's range for the
        /// active node.
        /// </summary>
        private SourceRange GetRangeToSelect(LanguageElement element, SourcePoint caret, SourceRange selectionRange) {
            LanguageElement activeElement = SearcherHelper.GetActiveElement(element, caret, selectionRange);
            HtmlElement htmlElement = activeElement as HtmlElement;
            if(htmlElement != null) {
                ServerControlElement serverControl = htmlElement as ServerControlElement;
                SourceRange startTag = serverControl == null ? htmlElement.NameRange : serverControl.TagNameRange;
                SourceRange endTag = serverControl == null ? htmlElement.CloseTagNameRange : serverControl.CloseTagNameRange;

                if(!startTag.IsEmpty && startTag.Contains(caret))
                    return startTag;
                if(!endTag.IsEmpty && endTag.Contains(caret))
                    return endTag;
            }
            return SearcherHelper.GetRangeToSelectForActiveNode(activeElement);
        }
        #endregion

        #region spType_CheckAvailability
        void spType_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckSearchAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }
        #endregion

        #region spType_SearchReferences
        void spType_SearchReferences(object sender, SearchEventArgs ea) {
            IElementCollection references = new IElementCollection();
            // GetRanges fills the references collection as it runs. The XAML helper reads those
            // references to add end-tag ranges, so it must run after GetRanges.
            FileSourceRangeCollection ranges = GetRanges(ea.CodeActive, references, ea.Caret, ea.SelectionRange, ea.SearchTarget);
            ranges = XamlSearcherHelper.AddEndTagRangesIfNeed(references, ranges, ea.SearchTarget);
            ea.AddRanges(ranges);
            ea.AddReferences(references);
        }
        #endregion

        #region spType_SearchPreviewReferences
        void spType_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
            // A preview collects no references, so null is passed. The file ranges are then
            // converted into ranges of the open text document.
            FileSourceRangeCollection ranges = GetRanges(ea.CodeActive, null, ea.Caret, ea.SelectionRange, ea.SearchTarget, true);
            ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, ranges));
        }
       #endregion

        #region spType_GetRangeToSelect
        void spType_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
            ea.RangeToSelect = GetRangeToSelect(ea.CodeActive, ea.Caret, ea.SelectionRange);
        }
        #endregion

        #region spType_LanguageSupported
        void spType_LanguageSupported(LanguageSupportedEventArgs ea) {
            string language = ea.LanguageID;
            // Any other language ID leaves Handled false, so the provider does not take part for
            // that language.
            ea.Handled = (language == "CSharp" ||
                          language == "Basic" ||
                          language == "XAML" ||
                          language == "C/C++");
        }
        #endregion

        public TypeSearcherPlugIn() {
            // Required for Designer support - do not remove!
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            // Owned components are released only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion

    }

}
