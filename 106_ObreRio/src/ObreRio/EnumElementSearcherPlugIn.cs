/*
 * Registers one CodeRush search provider that finds references to enum members in C#, Visual Basic
 * and XAML, for navigation and renaming. GetDeclaration resolves the active element, or in XAML
 * the element found at the caret, and keeps only IEnumElement declarations; the availability
 * check, the full search and the preview all build on it. GetRanges puts the member's name range
 * first and then adds the reference ranges within the scope from SearcherHelper.GetSearchScope.
 * The preview passes no reference collection and maps the ranges onto the text document.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
namespace ObreRio {
  public class EnumElementSearcherPlugIn : StandardPlugIn {
    private System.ComponentModel.IContainer components;
    private SearchProvider spEnumElement;

    #region Overrides
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Returns null for a null element, an empty caret, or a declaration that is not an enum
    /// element.
    /// </summary>
    private IElement GetDeclaration(LanguageElement activeElement, SourcePoint caret) {
      if (activeElement == null || caret.IsEmpty)
        return null;
      IElement referenceElement = activeElement;
      // In XAML files the element at the caret is resolved instead of the active element.
      if (SourceModelUtils.IsXamlFile(activeElement.FileNode))
        referenceElement = XamlResolvingHelper.FindXamlElement(activeElement, caret);
      IElement declaration = CodeRush.Source.GetDeclaration(referenceElement);
      if (!(declaration is IEnumElement))
        return null;
      return declaration;
    }

    /// <summary>
    /// Returns false inside a macro call or when no enum declaration resolves; a XAML attribute
    /// whose value range holds the selection returns true early, and otherwise the selection must
    /// lie in the active name.
    /// </summary>
    private bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
      if (ea == null || ea.InMacroCall)
        return false;
      LanguageElement ae = ea.CodeActive;
      IElement el = GetDeclaration(ae, ea.Caret);
      if (el == null)
        return false;
      // ae cannot be null here, because GetDeclaration returns null for a null element and the
      // method has already returned in that case.
      if (SourceModelUtils.IsXamlFile(ae.FileNode)) {
        // Since in XAML semantics of extension elements and their attributes 
        // (a concept like Attached Properties of Entity.Method for an Extender XAML Element)
        // are pretty complicated for an average user, it's better to allow
        // enum searcher be available when the Active Element's value range
        // is selected, even if it doesn't resolve to an enum member expression.
        HtmlAttribute attr = ae as HtmlAttribute;
        if (attr != null && ea.RangeContainsSelection(attr.ValueRange))
          return true;
      }
      return ea.CodeActiveNameContainsSelection;
    }

    private FileSourceRangeCollection GetRanges(IElementCollection references, LanguageElement element, SourcePoint caret) {
      return GetRanges(references, element, caret, false);
    }

    private FileSourceRangeCollection GetRanges(IElementCollection references, LanguageElement element, SourcePoint caret, bool isPreview) {
      FileSourceRangeCollection coll = new FileSourceRangeCollection();
      // The scope comes from SearcherHelper with isPreview passed on; a null scope makes the
      // method return an empty collection.
      LanguageElement searchScope = SearcherHelper.GetSearchScope(element, isPreview);
      IElement declaration = GetDeclaration(element, caret);
      if (searchScope == null || declaration == null)
        return coll;
      // The name range is added only if SearcherHelper returns one, and the declaration joins
      // references only together with it, so the member name leads the ranges.
      FileSourceRange fsrange = SearcherHelper.GetNameRange(declaration);
      if (fsrange != null) {
        coll.Add(fsrange);
        if (references != null)
          references.Add(declaration);
      }
      // The reference ranges come after the name range; for the preview, references is null and
      // only ranges are added.
      SearcherHelper.AddReferenceRanges(coll, references, declaration, searchScope, isPreview);
      return coll;
    }
    #endregion
    #region Event Handlers
    private void spEnumElement_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
      ea.Available = IsAvailable(ea);
    }

    private void spEnumElement_SearchReferences(object sender, SearchEventArgs ea) {
      IElementCollection references = new IElementCollection();
      ea.AddRanges(GetRanges(references, ea.CodeActive, ea.Caret));
      ea.AddReferences(references);
    }

    private void spEnumElement_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
      // Preview: no references are collected, and the file ranges are converted into ranges of
      // ea.TextDocument.
      FileSourceRangeCollection coll = GetRanges(null, ea.CodeActive, ea.Caret, true);
      ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, coll));
    }

    private void spEnumElement_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
      ea.RangeToSelect = SearcherHelper.GetRangeToSelect(ea.CodeActive, false);
    }

    private void spEnumElement_LanguageSupported(LanguageSupportedEventArgs ea) {
      string languageId = ea.LanguageID;
      // Only C#, Visual Basic and XAML set Handled to true; every other language leaves it false.
      ea.Handled = languageId == "CSharp"
        || languageId == "Basic"
        || languageId == "XAML";
    }
    #endregion

    #region Constructor & Dispose
    public EnumElementSearcherPlugIn() : base() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      spEnumElement = new SearchProvider();
      ((System.ComponentModel.ISupportInitialize)(spEnumElement)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // spEnumElement
      // 
      this.spEnumElement.Description = "";
      this.spEnumElement.ProviderName = "Enum Element References Searcher";
      this.spEnumElement.Register = true;
      this.spEnumElement.UseForNavigation = true;
      this.spEnumElement.UseForRenaming = true;
      this.spEnumElement.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spEnumElement_GetRangeToSelect);
      this.spEnumElement.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spEnumElement_SearchPreviewReferences);
      this.spEnumElement.LanguageSupported += new LanguageSupportedEventHandler(this.spEnumElement_LanguageSupported);
      this.spEnumElement.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spEnumElement_CheckAvailability);
      this.spEnumElement.SearchReferences += new SearchReferencesEventHandler(this.spEnumElement_SearchReferences);
      ((System.ComponentModel.ISupportInitialize)(spEnumElement)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion
    #endregion
  }
}
