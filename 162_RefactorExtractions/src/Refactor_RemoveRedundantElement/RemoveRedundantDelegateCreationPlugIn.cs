/*
 * Replaces a delegate creation expression such as new EventHandler(OnClick) with its first
 * argument, OnClick. GetActiveCreationExpression resolves the expression from the element under
 * the caret or its nearest enclosing creation. IsAvailable checks the selection, then asks whether
 * this provider's own issue applies. Apply generates the replacement with a caret marker and swaps
 * it in. PreparePreview shows the same code without the marker and strikes through the whole
 * expression.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
 
namespace Refactor_RemoveRedundantElement {
  public class RemoveRedundantDelegateCreationPlugIn : StandardPlugIn {
    private System.ComponentModel.IContainer components;
    private DevExpress.Refactor.Core.RefactoringProvider rpRemoveDelegateCreation;

    #region InitializePlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    #endregion

    #region FinalizePlugIn
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    #region IsValidSelection
    /// <summary>
    /// In the light bulb context, the selection must equal the expression's range exactly.
    /// Otherwise a caret anywhere inside the expression, including its arguments, is enough.
    /// </summary>
    private bool IsValidSelection(ObjectCreationExpression active, bool selectionExists, SourceRange selectionRange, SourcePoint caret) {
      if (active == null)
        return false;
      
      // Light bulb context
      if (selectionExists)
        return selectionRange == active.Range;

      // Provider context
      return active.Range.Contains(caret);
    }
    #endregion

    #region IsAvailable
    private bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
      ObjectCreationExpression active = GetActiveCreationExpression(ea.Element);
      if (active == null)
        return false;

      if (!IsValidSelection(active, ea.SelectionExists, ea.SelectionRange, ea.Caret))
        return false;

      // Passing the provider itself ties availability to the issue named by its CodeIssueMessage.
      return CodeRush.Content.IsAvailable(rpRemoveDelegateCreation, active);
    }
    #endregion

    #region GetActiveCreationExpression
    /// <summary>
    /// Tries the element itself first, then its nearest ObjectCreationExpression ancestor. It
    /// returns null for a null element or when neither is found.
    /// </summary>
    private ObjectCreationExpression GetActiveCreationExpression(LanguageElement element) {
      ObjectCreationExpression objCreationExpr = null;
      if (element == null)
        return objCreationExpr;
      objCreationExpr = element as ObjectCreationExpression;
      if (objCreationExpr == null)
        objCreationExpr = element.GetParent(LanguageElementType.ObjectCreationExpression) as ObjectCreationExpression;
      return objCreationExpr;
    }
    #endregion
    #region GetReplaceCode
    private string GetReplaceCode(ObjectCreationExpression active, bool isPreview) {
      if (active == null)
        return string.Empty;
      // This requires at least one argument, since only Arguments[0] is read; any further
      // arguments are dropped.
      Expression exprArg = active.Arguments[0];
      string code = CodeRush.Language.GenerateExpressionCode(exprArg);
      // Only real insertion needs the caret marker. The preview text is shown as is.
      if (isPreview)
        return code;
      else
        return TextCommands.Caret + code;
    }
    #endregion
    #region RemoveRedundantDelegateCreation
    private void RemoveRedundantDelegateCreation(TextDocument document, ObjectCreationExpression active, string newCode) {
      // An empty replacement stops the method before anything is deleted, so the expression is
      // never removed without its replacement.
      if (document == null || active == null || string.IsNullOrEmpty(newCode))
        return;
      // The copied range's Start is used after deletion as the point where the new code goes in.
      SourceRange elementRange = active.Range.Clone();
      document.DeleteText(elementRange);
      CodeRush.TextExpansions.Insert(document, elementRange.Start, newCode, false, true);
    }
    #endregion
    #region ApplyRefactoring
    private void ApplyRefactoring(TextDocument document, ObjectCreationExpression active) {
      if (document == null) {
        // Null inputs are logged with a stack trace and the edit is skipped, rather than raising
        // an error.
        Log.SendErrorWithStackTrace("Active TextDocument is null.");
        return;
      }
      if (active == null) {
        Log.SendErrorWithStackTrace("Active ObjectCreationExpression is null.");
        return;
      }
      string newCode = GetReplaceCode(active, false);
      RemoveRedundantDelegateCreation(document, active, newCode);
    }
    #endregion
    private void rpRemoveDelegateCreation_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      // Is the content provider available in this context?
      ea.Available = IsAvailable(ea);
    }
    private void rpRemoveDelegateCreation_Apply(object sender, ApplyContentEventArgs ea) {
      ObjectCreationExpression objCreationExpr = GetActiveCreationExpression(ea.Element);
      ApplyRefactoring(ea.TextDocument, objCreationExpr);
    }

    private void rpRemoveDelegateCreation_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
      ObjectCreationExpression active = GetActiveCreationExpression(ea.Element);
      if (active == null)
        return;
      SourceRange sourceRange = active.Range.Clone();
      string replaceCode = GetReplaceCode(active, true);
      ea.AddCodePreview(sourceRange.Top, replaceCode);
      ea.AddStrikethrough(sourceRange);
    }

    public RemoveRedundantDelegateCreationPlugIn() {
      InitializeComponent();
      // This is set after InitializeComponent, which assigns null. The message is also the issue
      // that IsAvailable checks through the provider.
      rpRemoveDelegateCreation.CodeIssueMessage = "Redundant delegate creation";
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveRedundantDelegateCreationPlugIn));
      this.rpRemoveDelegateCreation = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpRemoveDelegateCreation)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpRemoveDelegateCreation
      // 
      this.rpRemoveDelegateCreation.ActionHintText = "Remove Delegate Creation";
      this.rpRemoveDelegateCreation.ApplicationSphere.CodeMoving = false;
      this.rpRemoveDelegateCreation.ApplicationSphere.CodeSimplification = false;
      this.rpRemoveDelegateCreation.ApplicationSphere.MemberSignature = true;
      this.rpRemoveDelegateCreation.AutoActivate = true;
      this.rpRemoveDelegateCreation.AutoUndo = true;
      this.rpRemoveDelegateCreation.CodeIssueMessage = null;
      this.rpRemoveDelegateCreation.Description = "Removes delegate creation code leaving only the method reference.";
      this.rpRemoveDelegateCreation.NeedsSelection = false;
      this.rpRemoveDelegateCreation.ParentMenu = null;
      this.rpRemoveDelegateCreation.ProviderName = "Remove Redundant Delegate Creation";
      this.rpRemoveDelegateCreation.Register = true;
      this.rpRemoveDelegateCreation.RequiresSubMenuChoice = false;
      this.rpRemoveDelegateCreation.SupportsAsyncMode = false;
      this.rpRemoveDelegateCreation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveDelegateCreation_CheckAvailability);
      this.rpRemoveDelegateCreation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveDelegateCreation_Apply);
      this.rpRemoveDelegateCreation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveDelegateCreation_PreparePreview);
      ((System.ComponentModel.ISupportInitialize)(this.rpRemoveDelegateCreation)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
  }
}
