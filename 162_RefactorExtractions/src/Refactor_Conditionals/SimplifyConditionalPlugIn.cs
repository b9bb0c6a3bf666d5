/*
 * Offers a Simplify Expression refactoring that replaces an expression with its simplified form.
 * The target is the selected expression when a selection exists; otherwise it is the condition or
 * expression of the active If, ElseIf, While, Do, Return or expression element. CheckAvailability
 * offers the refactoring outside Razor views only, and only when simplifying a clone lowers
 * maintenance complexity and changes the expression. PreparePreview shows the new code and strikes
 * through the old range, while Apply replaces the text, formats it and restores the caret.
 * Simplification always runs on a clone that shares the original's parent.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Conditionals
{
    public class SimplifyConditionalPlugIn : StandardPlugIn
    {
        private IContainer components;
        private RefactoringProvider rpSimplifyConditional;
        public SimplifyConditionalPlugIn()
        {
            InitializeComponent();
            // Overwrites the description, display name and action hint set in InitializeComponent
            // with the values from SimplifyConditional, so it must run after the provider has been
            // created.
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText()
        {
            this.rpSimplifyConditional.Description = SimplifyConditional.Description;
            this.rpSimplifyConditional.DisplayName = SimplifyConditional.Name;
            this.rpSimplifyConditional.ActionHintText = SimplifyConditional.ActionHintText;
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SimplifyConditionalPlugIn));
            rpSimplifyConditional = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpSimplifyConditional)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();

            // 
            // rpSimplifyConditional
            // 
            this.rpSimplifyConditional.ActionHintText = "$Simplify Conditional";
            this.rpSimplifyConditional.ApplicationSphere.CodeMoving = false;
            this.rpSimplifyConditional.ApplicationSphere.CodeSimplification = true;
            this.rpSimplifyConditional.ApplicationSphere.MemberSignature = false;
            this.rpSimplifyConditional.AutoActivate = true;
            this.rpSimplifyConditional.AutoUndo = true;
            this.rpSimplifyConditional.CodeIssueMessage = null;
            this.rpSimplifyConditional.Description = "$Resolves this expression to its simplest form.";
            this.rpSimplifyConditional.NeedsSelection = false;
            this.rpSimplifyConditional.ParentMenu = null;
            this.rpSimplifyConditional.ProviderName = "Simplify Expression";
            this.rpSimplifyConditional.Register = true;
            this.rpSimplifyConditional.RequiresSubMenuChoice = false;
            this.rpSimplifyConditional.SupportsAsyncMode = false;
            this.rpSimplifyConditional.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSimplifyConditional_CheckAvailability);
            this.rpSimplifyConditional.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpSimplifyConditional_LanguageSupported);
            this.rpSimplifyConditional.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSimplifyConditional_Apply);
            this.rpSimplifyConditional.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSimplifyConditional_PreparePreview);
            ((ISupportInitialize)(this.rpSimplifyConditional)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        #endregion

        /// <summary>
        /// Gives the clone the original's parent, so the clone sits under the same node in the tree
        /// as the expression it was copied from.
        /// </summary>
        private Expression CloneExpression(Expression expression)
        {
            Expression expressionClone = expression.Clone() as Expression;
            expressionClone.SetParent(expression.Parent);
            return expressionClone;
        }
        /// <summary>
        /// Returns the If or ElseIf expression, the While or Do condition, the Return expression or
        /// the element itself when it is an expression. For any other element type, or for null, it
        /// returns null, which callers treat as nothing to simplify.
        /// </summary>
        private static Expression GetExpressionFromElement(LanguageElement active)
        {
            if (active == null)
                return null;
            switch (active.ElementType)
            {
                case LanguageElementType.If:
                    return (active as If).Expression;
                case LanguageElementType.ElseIf:
                    return (active as ElseIf).Expression;
                case LanguageElementType.While:
                    return (active as While).Condition;
                case LanguageElementType.Do:
                    return (active as Do).Condition;
                case LanguageElementType.Return:
                    return (active as Return).Expression;
                case LanguageElementType.Expression:
                    return active as Expression;
            }
            return null;
        }
        public static Expression GetTargetExpression(bool selectionExists, Expression selectedExpression, LanguageElement codeActive)
        {
            bool isFromSelection;
            return GetTargetExpression(selectionExists, selectedExpression, codeActive, out isFromSelection);
        }
        /// <summary>
        /// A selection always wins, even when selectedExpression is null; in that case the result
        /// is null and isFromSelection is still true.
        /// </summary>
        public static Expression GetTargetExpression(bool selectionExists, Expression selectedExpression, LanguageElement codeActive, out bool isFromSelection)
        {
            Expression targetExpression = null;
            if (selectionExists)
            {
                isFromSelection = true;
                targetExpression = selectedExpression;
            }
            else
            {
                isFromSelection = false;
                targetExpression = GetExpressionFromElement(codeActive);
            }
            return targetExpression;
        }
        /// <summary>
        /// Simplifies target, which every caller passes as the clone.
        /// </summary>
        private Expression Simplify(Expression expression, Expression target)
        {
            return target.Simplify();
        }
        /// <summary>
        /// Returns null for a null target; otherwise it simplifies a parented clone of the target.
        /// </summary>
        private Expression SimplifyExpression(Expression target)
        {
            if (target == null)
                return null;
            Expression expressionClone = CloneExpression(target);
            return Simplify(target, expressionClone);
        }
        /// <summary>
        /// Counts as simple when the simplified form is no less complex or is identical to the
        /// original. For example, complexities 5 and 5 count as simple, while 5 and 3 with a
        /// changed tree do not. A null expression counts as simple, so nothing is offered for it.
        /// </summary>
        private bool IsSimpleExpression(Expression expression)
        {
            if (expression == null)
                return true;
            Expression expressionClone = CloneExpression(expression);
            Expression simple = Simplify(expression, expressionClone);
            int actual = expression.GetMaintenanceComplexity();
            int simplicity = simple.GetMaintenanceComplexity();
            if (actual <= simplicity)
                return true;
            if (simple.IsIdenticalTo(expression))
                return true;
            return false;
        }
        private bool IsAvailable(SourcePoint caretPoint, LanguageElement codeActive, bool selectionExists, Expression selectedExpression)
        {
            if (CodeRush.Language.IsRazorView)
                return false;
            if (codeActive == null)
                return false;
            SourcePoint caret = CodeRush.Caret.SourcePoint;
            bool fromSelection;
            Expression target = GetTargetExpression(selectionExists, selectedExpression, codeActive, out fromSelection);
            // This check also rejects a null target, so target is non-null for the range checks
            // below.
            if (IsSimpleExpression(target))
                return false;
            // With a selection, the live editor caret must lie inside the target's range.
            if (fromSelection)
                return target.Range.Contains(caret);
            // Without a selection, the caret must be on the target's first line, between the start
            // of the active element and the start of the target. For example, in "if (a && true)"
            // the caret qualifies on the if keyword but not past the opening of the condition.
            int ln = caretPoint.Line;
            SourceRange r = target.Range;
            return ((ln == r.Start.Line) && (caretPoint >= codeActive.Range.Start) && (caretPoint <= target.Range.Start));
        }
        /// <summary>
        /// Leaves Availability untouched when the refactoring does not apply.
        /// </summary>
        private void rpSimplifyConditional_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {

            if (IsAvailable(ea.Caret, ea.CodeActive, ea.SelectionExists, ea.SelectedExpression))
                ea.Availability = RefactoringAvailability.Available;
        }
        private void rpSimplifyConditional_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            Expression target = GetTargetExpression(ea.SelectionExists, ea.SelectedExpression, ea.CodeActive);
            if (target == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendError("There is no conditional found to simplify.");
                return;
            }
            // With a non-empty selection, the caret goes back to the target's start instead of its
            // old position, because the selected text is replaced.
            SourcePoint restorePoint = ea.Caret;
            if (!ea.TextView.Selection.Range.IsEmpty)
                restorePoint = target.Range.Start;
            SourceRange range = target.Range;
            Expression simple = SimplifyExpression(target);
            // Returns without editing when simplification produced no change.
            if (simple.IsIdenticalTo(target))
                return;
            string existing = CodeRush.Language.GenerateExpressionCode(simple);
            // SetText returns the range of the inserted code, and only that range is reformatted.
            SourceRange newRange = ea.TextDocument.SetText(range, existing);
            ea.TextDocument.Format(newRange, false);
            CodeRush.Caret.MoveTo(restorePoint);
        }
        /// <summary>
        /// Unlike Apply, this handler does not check whether the simplified form differs; it draws
        /// the new code and an insert marker at the top of the range and strikes through the old
        /// range.
        /// </summary>
        private void rpSimplifyConditional_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Expression target = GetTargetExpression(ea.SelectionExists, ea.SelectedExpression, ea.CodeActive);
            if (target == null)
                return;
            Expression simple = SimplifyExpression(target);
            SourceRange range = target.Range;
            string existing = CodeRush.Language.GenerateExpressionCode(simple);
            ea.AddCodePreview(range.Top, existing);
            ea.AddInsertSymbol(range.Top);
            ea.AddStrikethrough(range);
        }
        /// <summary>
        /// Uses ProviderName as the lookup key, as in the Reverse Conditional plug-in.
        /// </summary>
        private void rpSimplifyConditional_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = DevExpress.CodeRush.Common.ProductManager.IsLanguageSupported(rpSimplifyConditional.ProviderName, ea.LanguageID);
        }
    }
}
