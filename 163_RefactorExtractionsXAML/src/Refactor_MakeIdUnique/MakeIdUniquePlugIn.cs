/*
 * A CodeRush refactoring that offers to give an HTML or server-control tag a new ID attribute when
 * another element in the same file has the same ID value. The availability check only passes when
 * there is no selection and the caret is within the start of the tag. It then walks the whole file
 * tree recursively and collects every element whose ID matches into the shared _Collection list.
 * Apply and PreparePreview both ask the file node for a unique ID based on the element's name.
 * They then replace the old ID attribute's range with ` ID="newID"`.
 */
#region Using

using System;
using System.Collections;
using System.ComponentModel;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core.ASP;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

using DevExpress.Refactor.Core;

#endregion

namespace Refactor_MakeIdUnique {
  #region Plugin class

  public class MakeIdUniquePlugIn : StandardPlugIn {

    #region Constructor and resources loader

    /// <summary>
    /// InitializeComponent must run first, because it creates rpMakeIdUnique, and
    /// LoadUserInterfaceText writes to that provider.
    /// </summary>
    public MakeIdUniquePlugIn() {
      InitializeComponent();
      LoadUserInterfaceText();
    }

    /// <summary>
    /// Replaces the "$"-prefixed texts set in InitializeComponent with strings from the refactoring
    /// UI resources.
    /// </summary>
    public void LoadUserInterfaceText() {
      rpMakeIdUnique.Description = DevExpress.Refactor.Core.UI.MakeIdUnique.Description;
      rpMakeIdUnique.DisplayName = DevExpress.Refactor.Core.UI.MakeIdUnique.Name;
      rpMakeIdUnique.ActionHintText = DevExpress.Refactor.Core.UI.MakeIdUnique.ActionHintText;
    }
    #endregion

    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }

    /// <summary>
    /// Filled by FindElementsWithSameId and rebuilt by each HasConflictID call; CheckAvailability
    /// sets it to null, so it holds results only right after HasConflictID.
    /// </summary>
    private ArrayList _Collection = new ArrayList();
    /// <summary>
    /// Holds the ID attribute range replaced by the last ReplaceID call.
    /// </summary>
    private SourceRange _InsertionRange;

    #region HasSameId
    /// <summary>
    /// Uses an exact, case-sensitive comparison; a null element, empty value or missing ID
    /// attribute gives false.
    /// </summary>
    private bool HasSameID(HtmlElement element, string value) {
      if (element == null || string.IsNullOrEmpty(value)) return false;
      if (!element.HasIDAttribute()) return false;
      if (element.GetIDAttribute().Value == value) return true;
      return false;
    }
    #endregion

    #region FindElementsWithSameId
    /// <summary>
    /// Depth-first walk that tests the starting element itself too, so the active element always
    /// lands in its own result list.
    /// </summary>
    private void FindElementsWithSameId(LanguageElement mainElement, string value) {
      if (mainElement == null || string.IsNullOrEmpty(value)) return;
      if (mainElement is HtmlElement)
        if (HasSameID((HtmlElement)mainElement, value))
          _Collection.Add((HtmlElement)mainElement);
      if (mainElement.NodeCount == 0) return;
      foreach (LanguageElement childElement in mainElement.Nodes) 
        FindElementsWithSameId(childElement, value); 
    }
    #endregion

    #region HasConflictId
    /// <summary>
    /// Because the active element counts itself, a conflict needs more than one match: two tags
    /// with ID="btn" give a count of 2 and true, while a lone ID gives 1 and false.
    /// </summary>
    private bool HasConflictID(HtmlElement active) {
      if (active == null) return false;
      HtmlAttribute attribute = active.GetIDAttribute();
      if (attribute == null) return false;
      // A new list is needed here because CheckAvailability leaves the field null, and Add on null
      // would throw.
      _Collection = new ArrayList();
      FindElementsWithSameId(active.FileNode, attribute.Value);
      if (_Collection.Count > 1) 
        return true;       
      return false;
    }
    #endregion

    #region GetAvailability
    /// <summary>
    /// When the caret is on a child such as an attribute rather than the tag itself, the parent is
    /// used as the element.
    /// </summary>
    private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
      if (ea.SelectionExists) return RefactoringAvailability.Unavailable;
      LanguageElement active = ea.CodeActive;
      if (active == null) return RefactoringAvailability.Unavailable;
      HtmlElement element;
      if (active is HtmlElement) 
        element = active as HtmlElement;
      else 
        element = active.Parent as HtmlElement;
      if (element == null) return RefactoringAvailability.Unavailable;
      int currentOffset = ea.Caret.Offset;
      HtmlAttributeCollection attributes = element.Attributes;
      int currentLine = ea.Caret.Line;
      if (attributes.Count > 0) {
        // With attributes, the caret must be at or before the end of the last attribute, both by
        // offset and by line, which keeps it inside the start tag.
        if (currentOffset <= attributes[attributes.Count - 1].Range.End.Offset) {
          if (currentLine <= attributes[attributes.Count - 1].Range.End.Line) {
          } else return RefactoringAvailability.Unavailable;
        } else return RefactoringAvailability.Unavailable;
      } else {
        // Without attributes, the caret must be on the tag name's last line and no further than
        // the name's end.
        if (currentOffset <= active.NameRange.End.Offset) {
          if (currentLine == active.NameRange.End.Line) {
          } else return RefactoringAvailability.Unavailable;
        } else return RefactoringAvailability.Unavailable;
      }
      if (HasConflictID(element)) return RefactoringAvailability.Available;
      return RefactoringAvailability.Unavailable;
    }
    #endregion

    #region GetActive
    /// <summary>
    /// Resolves the caret element to itself or its parent, as GetAvailability does; a null result
    /// makes Apply and the preview do nothing.
    /// </summary>
    private HtmlElement GetActive(LanguageElement element) {
      if (element is HtmlElement) return element as HtmlElement;
      if (element.Parent is HtmlElement) return element.Parent as HtmlElement;
      if (element is ServerControlElement) return element as HtmlElement;
      if (element.Parent is ServerControlElement) return element.Parent as ServerControlElement;
      return null;
    }
    #endregion

    #region ReplaceID
    private void ReplaceID(HtmlElement element, TextDocument document, string newID) {
      if (element == null || document == null || string.IsNullOrEmpty(newID)) return;
      // The insertion point is the deleted range's start, so the new attribute takes the old one's
      // place; the text carries a leading space, and the element is reformatted afterwards.
      _InsertionRange = element.GetIDAttribute().Range;
      document.DeleteText(_InsertionRange);
      document.InsertText(_InsertionRange.Start, " ID=\"" + newID + "\"");
      document.Format(element.Range);
    }
    #endregion

    #region rpMakeIdUnique_CheckAvailability
    private void rpMakeIdUnique_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      _Collection = null;
      ea.Availability = GetAvailability(ea);
    }
    #endregion   
    #region rpMakeIdUnique_Apply
    private void rpMakeIdUnique_Apply(object sender, ApplyRefactoringEventArgs ea) {
      // get the active element
      HtmlElement active = GetActive(ea.CodeActive);
      // The new ID is derived by the file node from the element's name, not from the old ID value.
      if (active == null) return;
      // find unique ID
      string newID = ea.CodeActive.FileNode.GetUniqueID(active.Name);
      // replace ID
      ReplaceID(active, ea.TextDocument, newID);
      // Reparses so the syntax tree reflects the edited text.
      CodeRush.Source.ParseIfTextChanged();     
    }
    #endregion
    #region rpMakeIdUnique_PreparePreview
    private void rpMakeIdUnique_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
      // check available
      HtmlElement active = GetActive(ea.CodeActive);
      if (active == null) return;
      // get info for refactoring
      string newID = ea.CodeActive.FileNode.GetUniqueID(active.Name);
      // new add prefix
      string insertText = " ID=\"" + newID + "\"";
      // Shows the same text ReplaceID writes at the attribute's start and strikes through the old
      // attribute range.
      SourcePoint point = active.GetIDAttribute().Range.Start;
      ea.AddCodePreview(point, insertText);
      // delete prefix
      SourceRange RangeOld = active.GetIDAttribute().Range;
      ea.AddStrikethrough(RangeOld);
    }
    #endregion
    #region rpMakeIdUnique_LanguageSupported
    private void rpMakeIdUnique_LanguageSupported(LanguageSupportedEventArgs ea) {
      // Only the HTML, HTML/XML and CSS language IDs enable this provider.
      ea.Handled = (ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS");
    }
    #endregion   
    #region Component Designer generated code
    private System.ComponentModel.IContainer components = null;
    private DevExpress.Refactor.Core.RefactoringProvider rpMakeIdUnique;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      this.rpMakeIdUnique = new DevExpress.Refactor.Core.RefactoringProvider(components);
      ((System.ComponentModel.ISupportInitialize)(this.rpMakeIdUnique)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpMakeIdUnique
      // 
      this.rpMakeIdUnique.ActionHintText = "$MakeIdUnique";
      this.rpMakeIdUnique.AutoActivate = true;
      this.rpMakeIdUnique.AutoUndo = true;
      this.rpMakeIdUnique.Description = "$Makes an ID unique. Available on tags with IDs that conflict with another tag’s " +
          "ID.";
      this.rpMakeIdUnique.ProviderName = "Make ID Unique";
      this.rpMakeIdUnique.Register = true;
      this.rpMakeIdUnique.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMakeIdUnique_LanguageSupported);
      this.rpMakeIdUnique.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeIdUnique_Apply);
      this.rpMakeIdUnique.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeIdUnique_CheckAvailability);
      this.rpMakeIdUnique.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeIdUnique_PreparePreview);
      ((System.ComponentModel.ISupportInitialize)(this.rpMakeIdUnique)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }
    #endregion
  }
  #endregion
}
