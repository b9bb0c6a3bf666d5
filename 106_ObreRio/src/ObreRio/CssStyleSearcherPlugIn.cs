/*
 * Two CodeRush search providers, one qualified and one universal, find CSS style references in
 * HTML, HTML/XML and CSS documents. They share the handlers for searching, preview, range
 * selection and language support and differ only in their availability check, while the shared
 * search handler tells them apart by comparing its sender with spCssStyleUniversal. All range and
 * reference work is done by CssStyleReferenceSearcherHelper.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
namespace ObreRio {
  /// <summary>
  /// Search providers for qualified and universal CSS style references in markup and style sheets;
  /// navigation only, since UseForRenaming is off.
  /// </summary>
  public class CssStyleSearcherPlugIn : StandardPlugIn {
    private System.ComponentModel.IContainer components;
    private SearchProvider spCssStyleQualified;
    /// <summary>
    /// spCssStyle_SearchReferences compares its sender with this field by reference; any other
    /// sender gets the qualified search.
    /// </summary>
    private SearchProvider spCssStyleUniversal;

    #region Overrides
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Availability for the qualified provider; the universal provider has its own check below.
    /// </summary>
    private void spCssStyle_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
      ea.Available = CssStyleReferenceSearcherHelper.IsAvailableQualified(ea);
    }

    private void spCssStyleUniversal_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
      ea.Available = CssStyleReferenceSearcherHelper.IsAvailableUniveral(ea);
    }

    private void spCssStyle_SearchReferences(object sender, SearchEventArgs ea) {
      IElementCollection references = new IElementCollection();
      // The search kind follows the sender's identity, and both kinds receive the caret and the
      // flag for searching files outside the project.
      FileSourceRangeCollection coll = sender == spCssStyleUniversal ? CssStyleReferenceSearcherHelper.GetUniversalRanges(references, ea.CodeActive, ea.Caret, ea.SearchInOutsideProjectFiles)
        : CssStyleReferenceSearcherHelper.GetQualifiedRanges(references, ea.CodeActive, ea.Caret, ea.SearchInOutsideProjectFiles);
      // A null or empty result returns before anything is added, so references are never reported
      // without ranges.
      if (coll == null || coll.Count == 0)
        return;
      ea.AddRanges(coll);
      ea.AddReferences(references);
    }

    private void spCssStyle_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
      // No preview; there's only one range in a "preview" range!
    } 

    private void spCssStyle_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
      // The selected range is worked out from the caret position, not only from the active
      // element.
      ea.RangeToSelect = CssStyleReferenceSearcherHelper.GetRangeToSelect(ea.CodeActive, ea.Caret);
    }

    private void spCssStyle_LanguageSupported(LanguageSupportedEventArgs ea) {
      string languageId = ea.LanguageID;
      // Only these three language IDs set Handled to true; C# and Visual Basic are not handled by
      // these providers.
      ea.Handled = languageId == "HTML"
        || languageId == "HTML/XML"
        || languageId == "CSS";
    }
    #endregion

    #region Constructor & Dispose
    public CssStyleSearcherPlugIn() : base() {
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
      spCssStyleQualified = new SearchProvider();
      spCssStyleUniversal = new SearchProvider();
      ((System.ComponentModel.ISupportInitialize)(spCssStyleQualified)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(spCssStyleUniversal)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // spCssStyleQualified
      // 
      this.spCssStyleQualified.Description = "";
      this.spCssStyleQualified.ProviderName = "Css Style References Searcher (Qualified)";
      this.spCssStyleQualified.Register = true;
      this.spCssStyleQualified.UseForNavigation = true;
      this.spCssStyleQualified.UseForRenaming = false;
      this.spCssStyleQualified.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spCssStyle_GetRangeToSelect);
      this.spCssStyleQualified.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spCssStyle_SearchPreviewReferences);
      this.spCssStyleQualified.LanguageSupported += new LanguageSupportedEventHandler(this.spCssStyle_LanguageSupported);
      this.spCssStyleQualified.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spCssStyle_CheckAvailability);
      this.spCssStyleQualified.SearchReferences += new SearchReferencesEventHandler(this.spCssStyle_SearchReferences);
      // 
      // spCssStyleUniversal
      // 
      this.spCssStyleUniversal.Description = "";
      this.spCssStyleUniversal.ProviderName = "Css Style References Searcher (Universal)";
      this.spCssStyleUniversal.Register = true;
      this.spCssStyleUniversal.UseForNavigation = true;
      this.spCssStyleUniversal.UseForRenaming = false;
      this.spCssStyleUniversal.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spCssStyle_GetRangeToSelect);
      this.spCssStyleUniversal.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spCssStyle_SearchPreviewReferences);
      this.spCssStyleUniversal.LanguageSupported += new LanguageSupportedEventHandler(this.spCssStyle_LanguageSupported);
      this.spCssStyleUniversal.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spCssStyleUniversal_CheckAvailability);
      this.spCssStyleUniversal.SearchReferences += new SearchReferencesEventHandler(this.spCssStyle_SearchReferences);
      ((System.ComponentModel.ISupportInitialize)(spCssStyleQualified)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(spCssStyleUniversal)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion
    #endregion
  }
}
