/*
 * Offers one refactoring that removes three kinds of redundant code: a constructor initializer, a
 * Format call and a ToString call. CheckAvailability admits the element only when the selection or
 * caret fits it and one of three named code issues is reported on it. Apply and PreparePreview
 * both ask GetRemoveRange for the text to delete and for any code to keep, so the preview and the
 * edit stay in step. The kept code carries a caret marker for insertion, and the preview strips
 * that marker.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantCallPlugIn : StandardPlugIn
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveRedundantCall;

        #region InitializePlugIn

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region GetRemoveRange
        /// <summary>
        /// Returns the span to delete and, through leaveCode, any code to put back at its start.
        /// Any element type other than the two handled yields SourceRange.Empty, and callers then
        /// do nothing.
        /// </summary>
        private SourceRange GetRemoveRange(LanguageElement active, out string leaveCode)
        {
            leaveCode = string.Empty;
            if (active == null)
                return SourceRange.Empty;
            switch (active.ElementType)
            {
                // The span runs from the end of the constructor's parameter parentheses, so the
                // separator before the initializer goes too: in "C() : base() {" the text " :
                // base()" is removed. Without an enclosing Method, only the initializer itself is
                // removed.
                case LanguageElementType.ConstructorInitializer:
                    Method currentMethod = active.GetParent(LanguageElementType.Method) as Method;
                    if (currentMethod != null)
                        return new SourceRange(currentMethod.ParensRange.End, active.Range.End);

                    return active.Range.Clone();
                case LanguageElementType.MethodCallExpression:

                    MethodCallExpression call = active as MethodCallExpression;
                    // Upper-casing makes the match case-insensitive, so "Format" and "format" both
                    // take the FORMAT branch.
                    string name = call.Name.ToUpper();
                    if (name == "FORMAT")
                    {
                        // The whole call is deleted and its first argument is written back in its
                        // place. For example, String.Format("abc") becomes "abc". With no
                        // arguments, leaveCode stays empty and the call is simply deleted.
                        if (call.ArgumentsCount > 0)
                        {
                            Expression arg = call.Arguments[0];
                            leaveCode = TextCommands.Caret + CodeRush.Language.GenerateExpressionCode(arg);
                        }
                        return active.Range.Clone();
                    }
                    else if (name == "TOSTRING")
                    {
                        // When the qualifier is a method reference such as x.ToString, its own
                        // qualifier x is taken. Deleting from the end of x to the end of the call
                        // turns x.ToString() into x.
                        Expression qualifier = call.Qualifier;
                        if (qualifier is MethodReferenceExpression)
                            qualifier = (qualifier as MethodReferenceExpression).Qualifier;
                        return new SourceRange(qualifier.Range.End, call.Range.End);
                    }
                    return active.Range.Clone();
                default:
                    return SourceRange.Empty;
            }
        }
        #endregion

        #region IsValidSelection
        private bool IsValidSelection(LanguageElement active, TextViewSelection selection, SourcePoint caret)
        {
            if (active == null || selection == null)
                return false;

            // With a selection, it must cover exactly the element's range. A partial or wider
            // selection disables the refactoring.
            if (selection.Exists)
                return active.Range == selection.LogicalRange;

            switch (active.ElementType)
            {
                case LanguageElementType.ConstructorInitializer:
                    return active.Range.Contains(caret);
                case LanguageElementType.MethodCallExpression:
                    // The caret must lie between the start of the call and the end of its name. In
                    // String.Format("a"), a caret inside ("a") does not qualify.
                    SourceRange contentRange = new SourceRange(active.Range.Start, active.NameRange.End);
                    return contentRange.Contains(caret);
                default:
                    return false;
            }
        }
        #endregion

        #region RemoveRedundantCall
        private void RemoveRedundantCall(TextDocument document, LanguageElement active)
        {
            if (document == null || active == null)
                return;
            string leaveCode;
            SourceRange removeRange = GetRemoveRange(active, out leaveCode);
            if (removeRange.IsEmpty)
                return;
            // Deletion leaves the text before removeRange.Start unmoved, so that point is still
            // where the kept code belongs. The text expansion then turns the caret marker into the
            // caret position.
            document.DeleteText(removeRange);
            if (leaveCode != string.Empty)
                CodeRush.TextExpansions.Insert(document, removeRange.Start, leaveCode, false, true);
        }
        #endregion

        private void rpRemoveRedundantCall_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            LanguageElement current = GetActiveElement(ea.Element);
            if (current == null)
                return;
            if (!IsValidSelection(current, ea.TextView.Selection, ea.Caret))
                return; 
                
            // Only the first matching issue sets the hint, so the order of these checks decides
            // which text is shown.
            if (CodeRush.Content.IsAvailable("Redundant base constructor call", current, false))
            {
                ea.HintText = "Removes redundant base constructor call.";
                ea.Available = true;
            }
            else if (CodeRush.Content.IsAvailable("Redundant String.Format call", current, false))
            {
                ea.HintText = "Removes redundant String.Format call with single argument.";
                ea.Available = true;
            }
            else if (CodeRush.Content.IsAvailable("Redundant ToString() call", current, false))
            {
                ea.HintText = "Removes redundant ToString call.";
                ea.Available = true;
            }
        }

        private void rpRemoveRedundantCall_Apply(object sender, ApplyContentEventArgs ea)
        {
            LanguageElement current = GetActiveElement(ea.Element);
            if (current == null)
                return;
            RemoveRedundantCall(ea.TextDocument, current);
        }

        private void rpRemoveRedundantCall_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement current = GetActiveElement(ea.Element);
            if (current == null)
                return;
            
            string code;
            SourceRange removeRange = GetRemoveRange(current, out code);
            if (!removeRange.IsEmpty)
                ea.AddStrikethrough(removeRange);
            if (!CodeRush.StrUtil.IsNullOrEmpty(code))
            {
                // The caret marker is only for insertion, so the preview shows the plain code at
                // the top of the struck-through span.
                code = code.Replace(TextCommands.Caret, string.Empty);
                ea.AddCodePreview(removeRange.Top, code);
            }
        }

        public RemoveRedundantCallPlugIn()
        {
            InitializeComponent();
            // These names must match the issue strings tested in CheckAvailability letter for
            // letter.
            rpRemoveRedundantCall.SolvedIssues.Add( "Redundant base constructor call" );
            rpRemoveRedundantCall.SolvedIssues.Add("Redundant String.Format call");
            rpRemoveRedundantCall.SolvedIssues.Add("Redundant ToString() call");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the three handlers; AutoUndo groups each Apply into one undo step.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveRedundantCallPlugIn));
            this.rpRemoveRedundantCall = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantCall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveRedundantCall
            // 
            this.rpRemoveRedundantCall.ActionHintText = "Remove Call";
            this.rpRemoveRedundantCall.ApplicationSphere.CodeMoving = false;
            this.rpRemoveRedundantCall.ApplicationSphere.CodeSimplification = true;
            this.rpRemoveRedundantCall.ApplicationSphere.MemberSignature = false;
            this.rpRemoveRedundantCall.AutoActivate = true;
            this.rpRemoveRedundantCall.AutoUndo = true;
            this.rpRemoveRedundantCall.CodeIssueMessage = null;
            this.rpRemoveRedundantCall.Description = "Removes redundant call to a base constructor as well as redundant String.Format call with single string parameter or a ToString call.";
            this.rpRemoveRedundantCall.NeedsSelection = false;
            this.rpRemoveRedundantCall.ParentMenu = null;
            this.rpRemoveRedundantCall.ProviderName = "Remove Redundant Call";
            this.rpRemoveRedundantCall.Register = true;
            this.rpRemoveRedundantCall.RequiresSubMenuChoice = false;
            this.rpRemoveRedundantCall.SupportsAsyncMode = false;
            this.rpRemoveRedundantCall.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveRedundantCall_CheckAvailability);
            this.rpRemoveRedundantCall.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveRedundantCall_Apply);
            this.rpRemoveRedundantCall.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveRedundantCall_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantCall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
