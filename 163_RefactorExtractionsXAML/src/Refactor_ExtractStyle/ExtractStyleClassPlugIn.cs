/*
 * Provides the "Extract Style (class)" refactoring on top of the shared base. It registers a
 * refactoring provider whose availability, preview and apply events call the base logic, and it
 * fills the base hooks with class-based attribute and style definitions. The refactoring is
 * offered only in ASP languages, only for a valid selection in a style attribute, only when the
 * file has an html element, and only when the element has no class or CssClass attribute yet.
 * Apply runs inside a multi-file compound action that is closed even if Apply throws.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core.ASP;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_ExtractStyle
{
  public class ExtractStyleClassPlugIn : ExtractStyleBasePlugIn
  {
    /// <summary>
    /// Created in InitializeComponent, so it is null until that call has run.
    /// </summary>
    private DevExpress.Refactor.Core.RefactoringProvider rpExtractStyleClass;
    private System.ComponentModel.IContainer components;

    public ExtractStyleClassPlugIn()
    {
      // Required for Windows.Forms Class Composition Designer support
      InitializeComponent();

      LoadUserInterfaceText();
    }
    /// <summary>
    /// Must run after InitializeComponent, because it writes to the provider created there. It
    /// replaces the designer's placeholder texts with the UI strings.
    /// </summary>
    public void LoadUserInterfaceText()
    {
      rpExtractStyleClass.Description = DevExpress.Refactor.Core.UI.ExtractStyleClass.Description;
      rpExtractStyleClass.DisplayName = DevExpress.Refactor.Core.UI.ExtractStyleClass.Name;

      rpExtractStyleClass.ActionHintText = DevExpress.Refactor.Core.UI.ExtractStyleClass.Name;
    }
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required by the Class Composition Designer - do not modify
    /// the following code.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.rpExtractStyleClass = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleClass)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpExtractStyleClass
      // 
      this.rpExtractStyleClass.ActionHintText = "$Extract Style (class)";
      this.rpExtractStyleClass.AutoActivate = true;
      this.rpExtractStyleClass.AutoUndo = true;
      this.rpExtractStyleClass.Description = "$Converts an inline style to a named class style.";
      this.rpExtractStyleClass.ProviderName = "Extract Style (class)";
      this.rpExtractStyleClass.Register = true;

      this.rpExtractStyleClass.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractStyleClass_CheckAvailability);
      this.rpExtractStyleClass.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractStyleClass_PreparePreview);
      this.rpExtractStyleClass.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractStyleClass_LanguageSupported);
      this.rpExtractStyleClass.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractStyleClass_Apply);
      this.OptionsChanged += new OptionsChangedEventHandler(this.ExtractStyleClassPlugIn_OptionsChanged);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleClass)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    protected override AttributeDefinition CreateAttributeDefinition(string Value)
    {
      return new AttributeClassDefinition(Value);
    }
    protected override void InsertAttributeDefinition(TextDocument doc, HtmlAttribute attribute, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint, bool isPartialSelection)
    {
      base.InsertAttributeDefinition(doc, attribute, attributeDef, NewAttributeSourcePoint, isPartialSelection);
    }
    protected override SourceRange GetIDNameRange(HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint)
    {
      // For an insertion point at offset 10 and a class value "box", the range runs on that line
      // from offset 17 to offset 20.
      if (attributeDef == null || NewAttributeSourcePoint == SourcePoint.Empty)
          return SourceRange.Empty;
      int line = NewAttributeSourcePoint.Line;
      int start = NewAttributeSourcePoint.Offset + 7;
      return new SourceRange(line, start, line, start + attributeDef.Value.Length);
    }
    protected override StyleDefinition CreateStyleDefinition(TextDocument doc, HtmlAttribute attribute, TextViewSelection selection)
    {
      // The style name comes from AspHelper.GetStyleName for the parent element's name. The style
      // body is the whole value or only the selected part, as GetStyleCode decides.
      if (doc == null || attribute == null)
        return null;
      LanguageElement parent = attribute.Parent;
		return new StyleClassDefinition(doc, AspHelper.GetStyleName(doc, parent.Name), GetStyleCode(attribute, selection), parent.Name, Options);
    }
    private bool HasClassAttribute(HtmlAttribute attribute)
    {
      // Server controls are checked for CssClass and plain HTML elements for class. Other parents
      // count as having no class.
      if (attribute == null)
        return false;
      ServerControlElement control = attribute.Parent as ServerControlElement;
      if (control != null)
        return control.Attributes["CssClass"] != null;
      HtmlElement element = attribute.Parent as HtmlElement;
      return element != null && element.Attributes["class"] != null;
    }
    private void rpExtractStyleClass_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
    {
      // Availability is left unchanged unless every condition holds.
      HtmlAttribute attribute = GetStyleAttribute(ea.Element);
      if (attribute == null)
        return;
      if (IsValidStyleAttributeSelection(attribute, ea.TextView.Selection) && AspHelper.HasHtmlElement(attribute.FileNode, true)
          && !HasClassAttribute(attribute))
        ea.Availability = RefactoringAvailability.Available;
    }

    private void rpExtractStyleClass_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
    {
      // Groups the edits in both documents under one action name, so they can be undone together.
      ICompoundAction act = CodeRush.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.ExtractStyleClass.Name, true);
      try
      {
        Apply(ea);
      }
      finally
      {
        act.Close();
      }
    }

    private void rpExtractStyleClass_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
    {
      // Marks the language as handled only for ASP language IDs.
      ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
    }

    private void rpExtractStyleClass_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
    {
      PreparePreview(ea);
    }

    private void ExtractStyleClassPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      ESOptionsChanged(ea);
    }
  }
}
