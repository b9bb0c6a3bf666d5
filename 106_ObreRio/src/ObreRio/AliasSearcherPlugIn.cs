/*
 * Registers one CodeRush search provider that finds the uses of a namespace alias in C# and Visual
 * Basic code, for both navigation and renaming. InitializeComponent creates the provider and wires
 * its events to the handlers here; the constructor calls it. The provider is available only when
 * the active node resolves to an IAliasDeclaration and the selection lies inside its name. The
 * full search and the preview both go through GetRanges, which first adds the alias name from its
 * NamespaceReference and then the references that ReferenceSearcher finds under the alias's
 * nearest enclosing block or source file. The preview passes no reference collection and turns the
 * file ranges into document ranges.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
namespace ObreRio {
  public class AliasSearcherPlugIn : StandardPlugIn {
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// The plug-in's only provider; it stays null until InitializeComponent runs from the
    /// constructor.
    /// </summary>
    private SearchProvider spAlias;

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
    /// Returns false inside a macro call or when the active code does not resolve to an alias
    /// declaration; otherwise the result depends only on whether the active name contains the
    /// selection.
    /// </summary>
    private bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
      if (ea == null || ea.InMacroCall)
        return false;
      IAliasDeclaration alias = SearcherHelper.GetDeclarationForActiveNode(ea.CodeActive, true) as IAliasDeclaration;
      if (alias == null)
        return false;
      return ea.CodeActiveNameContainsSelection;
    }

    /// <summary>
    /// The scope is the element's whole file node; a null element gives null, which makes GetRanges
    /// return an empty collection.
    /// </summary>
    private LanguageElement GetSearchScope(LanguageElement element) {
      if (element == null)
        return null;
      return element.FileNode;
    }

    // Given a FileSourceRangeCollection, an IElementCollection, and an IAliasDeclaration (which
    // should be part of a NamespaceReference), get the ranges of all references to the alias, adding them to the references, and
    // the ranges (for a rename) to the range collection.
    private void AddReferenceRanges(FileSourceRangeCollection coll, IElementCollection references, IAliasDeclaration alias, bool isPreview) {
      if (coll == null || alias == null)
        return;
      ReferenceSearcher refSearcher = new ReferenceSearcher();
      IElement scope = alias.Expression;
      // Climb from the alias expression to the first ancestor that has a block or is the source
      // file, so the search covers the region in which the alias is declared; if no such ancestor
      // exists the loop ends with scope null.
      while (scope != null && !(scope is IHasBlock) && !(scope is ISourceFile))
        scope = scope.Parent;
      // The visualizer is chosen by isPreview, so the preview and the full search differ here only
      // through SearcherHelper.
      IElementCollection aliasReferences = refSearcher.FindLiteReferences(scope, alias, 0, SearcherHelper.GetVisualizer(isPreview));
      // references is null for the preview, in which case only the ranges are collected.
      if (references != null)
        references.AddRange(aliasReferences);
      SearcherHelper.AddRanges(coll, aliasReferences);
    }

    // Given an alias, find the associated NamespaceReference
    private NamespaceReference FindAlias(IAliasDeclaration alias) {
      // Each link of the chain is checked, so an alias whose expression has no parent yields null
      // instead of throwing.
      if (alias == null || alias.Expression == null || alias.Expression.Parent == null)
        return null;
      return alias.Expression.Parent.ToLanguageElement() as NamespaceReference;
    }

    // Given a FileSourceRangeCollection, an IElementCollection, and an IAliasDeclaration (which
    // should be part of a NamespaceReference), add the range of the alias name to the references and the
    // range collection.
    private void AddAliasRange(FileSourceRangeCollection coll, IElementCollection references, IAliasDeclaration alias) {
      NamespaceReference nsReference = FindAlias(alias);
      if (nsReference == null)
        return;
      // The alias name range is paired with its file node to make a file-qualified range, the same
      // form the reference ranges take.
      SourceRange range = nsReference.AliasNameRange;
      FileSourceRange fsrange = new FileSourceRange(nsReference.FileNode, range);
      if (references != null)
        references.Add(nsReference);
      // coll is not checked for null here; GetRanges always passes a fresh collection.
      coll.Add(fsrange);
    }

    private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references) {
      // Full-search overload: isPreview is false, so the non-preview visualizer is used.
      return GetRanges(element, references, false);
    }

    private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, bool isPreview) {
      FileSourceRangeCollection coll = new FileSourceRangeCollection();
      LanguageElement searchScope = GetSearchScope(element);
      IAliasDeclaration alias = SearcherHelper.GetDeclarationForActiveNode(element, true) as IAliasDeclaration;
      // An empty collection, never null, is returned, so the handlers can add the result without
      // checking it.
      if (searchScope == null || alias == null)
        return coll;
      // Must run before AddReferenceRanges so the alias name leads the ranges; FindAlias may
      // return null here, in which case AddAliasRange adds nothing.
      AddAliasRange(coll, references, alias);
      AddReferenceRanges(coll, references, alias, isPreview);
      return coll;
    }
    #endregion
    #region Event Handlers
    private void spAlias_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
      ea.Available = IsAvailable(ea);
    }

    private void spAlias_SearchReferences(object sender, SearchEventArgs ea) {
      IElementCollection references = new IElementCollection();
      // One fresh collection receives the alias declaration and its references while the ranges
      // are built, and both go to the event args afterwards.
      ea.AddRanges(GetRanges(ea.CodeActive, references));
      ea.AddReferences(references);
    }

    private void spAlias_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
      // The preview passes null for references, so only ranges are built; they are then mapped
      // onto ea.TextDocument.
      FileSourceRangeCollection coll = GetRanges(ea.CodeActive, null, true);
      ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, coll));
    }

    private void spAlias_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
      ea.RangeToSelect = SearcherHelper.GetRangeToSelect(ea.CodeActive, false);
    }

    private void spAlias_LanguageSupported(LanguageSupportedEventArgs ea) {
      string languageId = ea.LanguageID;
      // Only the C# and Visual Basic language IDs set Handled to true; every other language leaves
      // it false.
      ea.Handled = languageId == "CSharp"
        || languageId == "Basic";
    }
    #endregion

    #region Constructor & Dispose
    public AliasSearcherPlugIn() : base() {
      InitializeComponent();
    }

    /// <summary>
    /// Designer components are released only on explicit disposal, and the base class is always
    /// called afterwards.
    /// </summary>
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
      spAlias = new SearchProvider();
      ((System.ComponentModel.ISupportInitialize)(spAlias)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // spAlias
      // 
      this.spAlias.ActiveFileOnly = false;
      this.spAlias.Description = "";
      this.spAlias.ProviderName = "Alias References Searcher";
      this.spAlias.Register = true;
      this.spAlias.UseForNavigation = true;
      this.spAlias.UseForRenaming = true;
      this.spAlias.LanguageSupported += new LanguageSupportedEventHandler(this.spAlias_LanguageSupported);
      this.spAlias.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spAlias_CheckAvailability);
      this.spAlias.SearchReferences += new SearchReferencesEventHandler(this.spAlias_SearchReferences);
      this.spAlias.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spAlias_SearchPreviewReferences);
      this.spAlias.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spAlias_GetRangeToSelect);
      ((System.ComponentModel.ISupportInitialize)(spAlias)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion
    #endregion
  }
}
