/*
 * Provides the ASP "Extract Style (id)" refactoring, which turns an inline style attribute into a
 * style named after the element's id. The designer-built RefactoringProvider raises the events
 * handled here. CheckAvailability decides whether to offer the refactoring. Apply runs the
 * inherited Apply inside one compound action. PreparePreview and option changes pass straight to
 * the base class. The protected overrides supply the id-specific parts the base class works with:
 * building the style definition, deciding whether an id attribute is inserted, and locating the id
 * value's text range.
 */
namespace Refactor_ExtractStyle {
  using System.ComponentModel;
  using System.Windows.Forms;
  using DevExpress.CodeRush.Core;
  using DevExpress.CodeRush.PlugInCore;
  using DevExpress.CodeRush.StructuralParser;
  using DevExpress.Refactor;
  using DevExpress.Refactor.Core;
  using DevExpress.Refactor.Core.ASP;
  using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

  public class ExtractStyleIdPlugIn : ExtractStyleBasePlugIn {
    private DevExpress.Refactor.Core.RefactoringProvider rpExtractStyleId;
    private System.ComponentModel.IContainer components;

    public ExtractStyleIdPlugIn() 
      :base() {
      //
      // Required for Win Form Designer support
      //
      InitializeComponent();
      // This must follow InitializeComponent, which creates rpExtractStyleId, and it replaces the
      // designer's "$"-prefixed placeholder texts with the UI strings.
      LoadUserInterfaceText();
    }
    #region LoadUserInterfaceText
    public void LoadUserInterfaceText() {
      rpExtractStyleId.Description = DevExpress.Refactor.Core.UI.ExtractStyleID.Description;
      rpExtractStyleId.DisplayName = DevExpress.Refactor.Core.UI.ExtractStyleID.Name;
      rpExtractStyleId.ActionHintText = DevExpress.Refactor.Core.UI.ExtractStyleID.Name;
    }
    #endregion
    #region InitializePlugIn/FinalizePlugIn
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      // Reapplies the UI text after base initialization, in addition to the call in the
      // constructor.
      LoadUserInterfaceText();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion
    #region Component Designer generated code
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      rpExtractStyleId = new DevExpress.Refactor.Core.RefactoringProvider(components);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleId)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpExtractStyleId
      // 
      this.rpExtractStyleId.ActionHintText = "$Extract Style (id)";
      this.rpExtractStyleId.AutoActivate = true;
      this.rpExtractStyleId.AutoUndo = true;
      this.rpExtractStyleId.Description = "$Converts an inline style to a named id style.";
      this.rpExtractStyleId.ProviderName = "Extract Style (id)";
      this.rpExtractStyleId.Register = true;
      this.rpExtractStyleId.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractStyleId_CheckAvailability);
      this.rpExtractStyleId.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractStyleId_PreparePreview);
      this.rpExtractStyleId.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractStyleId_LanguageSupported);
      this.rpExtractStyleId.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractStyleId_Apply);
      // 
      // ExtractStyleIdPlugIn
      // 
      this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ExtractStyleIdPlugIn_OptionsChanged);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleId)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    #region Refactoring handling
    /// <summary>
    /// Returns true only when the style attribute's parent element has an id and a style for that
    /// id value already exists in the element's file. A null attribute or a parent that is not an
    /// HtmlElement gives false. CheckAvailability withholds the refactoring when this is true.
    /// </summary>
    private bool HasIDAttributeWithStyleDefinition(HtmlAttribute styleAttribute) {
      if(styleAttribute == null)
        return false;
      HtmlElement element = styleAttribute.Parent as HtmlElement;
      if(element != null) {
        HtmlAttribute attribute = element.Attributes["id"];
        if(attribute != null) {
          if(AspHelper.StyleNameDefinitionExists(element.FileNode, attribute.Value))
            return true;
        }
      }
      return false;
    }
    protected override DevExpress.Refactor.Core.ASP.StyleDefinition CreateStyleDefinition(DevExpress.CodeRush.Core.TextDocument doc, DevExpress.CodeRush.StructuralParser.HtmlAttribute attribute, DevExpress.CodeRush.Core.TextViewSelection selection) {
      if(doc == null || attribute == null)
        return null;
      HtmlElement element = attribute.Parent as HtmlElement;
      string styleName = string.Empty;
      // An existing id value becomes the style name; otherwise a name is generated from the
      // document and the element's tag name.
      if(AspHelper.HasIDAttribute(element)) {
        styleName = element.Attributes["id"].Value;
      } else {
        styleName = AspHelper.GetStyleName(doc, element.Name);
      }
      return new StyleIDDefinition(doc, styleName, GetStyleCode(attribute, selection), element.Name, Options);
    }
    protected override void InsertAttributeDefinition(DevExpress.CodeRush.Core.TextDocument doc, DevExpress.CodeRush.StructuralParser.HtmlAttribute attribute, AttributeDefinition attributeDef, DevExpress.CodeRush.StructuralParser.SourcePoint NewAttributeSourcePoint, bool isPartialSelection) {
      // A new id attribute is inserted only for elements that have no id; an existing id is kept,
      // and its value was already used as the style name.
      if(!AspHelper.HasIDAttribute(attribute.Parent as HtmlElement))
        base.InsertAttributeDefinition(doc, attribute, attributeDef, NewAttributeSourcePoint, isPartialSelection);
    }
    protected override DevExpress.CodeRush.StructuralParser.SourceRange GetIDNameRange(DevExpress.CodeRush.StructuralParser.HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, DevExpress.CodeRush.StructuralParser.SourcePoint NewAttributeSourcePoint) {
      // If any of the inputs is missing, the result is an empty range.
      if(attribute == null | attributeDef == null | NewAttributeSourcePoint == DevExpress.CodeRush.StructuralParser.SourcePoint.Empty)
        return DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
      // With an existing id, the range is that attribute's current value.
      if(currentElementHasID) {
        return ((HtmlElement)attribute.Parent).Attributes["id"].ValueRange;
      } else {
        int line = NewAttributeSourcePoint.Line;
        int offset = NewAttributeSourcePoint.Offset + 4;
        return new SourceRange(line, offset, line, offset + attributeDef.Value.Length);
      }
    }
    /// <summary>
    /// Wraps the style name as an id attribute definition.
    /// </summary>
    protected override AttributeDefinition CreateAttributeDefinition(string Value) {
      return new AttributeIDDefinition(Value);
    }
    #endregion

    #region Refactoring Events
    private void rpExtractStyleId_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
      HtmlAttribute styleAttribute = GetStyleAttribute(ea.Element);
      if(styleAttribute == null || ea.TextView == null)
        return;
      // All three checks must pass: the selection of the style attribute is valid, the file has an
      // HTML element, and the element has no id whose style already exists. Otherwise Availability
      // is left unchanged.
      if(IsValidStyleAttributeSelection(styleAttribute, ea.TextView.Selection))
      if(AspHelper.HasHtmlElement(styleAttribute.FileNode, true))
      if(!HasIDAttributeWithStyleDefinition(styleAttribute))
        ea.Availability = RefactoringAvailability.Available;
    }
    private void rpExtractStyleId_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
      // Groups the edits made by Apply, across files, into one named compound action; closing it
      // in finally ends the group even when Apply throws.
      DevExpress.ZenmeRix.TextBuffers.ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.ExtractStyleID.Name,true);
      try{
        Apply(ea);
      }finally{
        action.Close();
      }
    }
    private void rpExtractStyleId_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
      // Limits the refactoring to ASP languages.
      ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
    }
    private void rpExtractStyleId_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
      PreparePreview(ea);
    }
    #endregion
    private void ExtractStyleIdPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea) {
      ESOptionsChanged(ea);
    }
  }
}
