/*
 * Rewrites a lambda whose parameters carry explicit types into the same lambda with only parameter
 * names. CheckAvailability needs a lambda from GetActiveLambdaExpression, a caret or selection on
 * the lambda's head, and CodeRush content availability for this provider. PreparePreview and Apply
 * both build the new text with GetNewLambdaExpressionCode. The preview shows it over the
 * struck-out old text, and Apply deletes the old lambda and inserts the new code at its start.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantTypeSpecificationPlugIn : StandardPlugIn
    {
        private IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveTypeSpecification;

        public RemoveRedundantTypeSpecificationPlugIn()
        {
            InitializeComponent();
            // Names the code issue this provider is linked to.
            rpRemoveTypeSpecification.CodeIssueMessage = "Lambda parameter has redundant type specification";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            rpRemoveTypeSpecification = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((ISupportInitialize)(rpRemoveTypeSpecification)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            rpRemoveTypeSpecification.ActionHintText = "Remove Type Specification";
            rpRemoveTypeSpecification.AutoActivate = true;
            rpRemoveTypeSpecification.AutoUndo = true;
            rpRemoveTypeSpecification.Description = "Removes redundant lambda parameter explicit type specification.";
            rpRemoveTypeSpecification.ProviderName = "Remove Redundant Type Specification";
            rpRemoveTypeSpecification.Register = true;
            rpRemoveTypeSpecification.SupportsAsyncMode = false;
            rpRemoveTypeSpecification.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpRemoveTypeSpecification_Apply);
            rpRemoveTypeSpecification.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpRemoveTypeSpecification_CheckAvailability);
            rpRemoveTypeSpecification.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpRemoveTypeSpecification_PreparePreview);
            ((ISupportInitialize)(rpRemoveTypeSpecification)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        #region InitializePlugIn/FinalizePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region RemoveRedundantTypeSpecification
        /// <summary>
        /// Works on a clone and replaces each parameter with an implicitly typed one of the same
        /// name. So for "(int x, string y) =&gt; x" the generated code carries only x and y. A null
        /// lambda yields an empty string, which makes ReplaceLambdaExpression do nothing.
        /// </summary>
        string GetNewLambdaExpressionCode(LambdaExpression lambda)
        {
            if (lambda == null)
                return string.Empty;

            LambdaExpression newLambdaExpression = (LambdaExpression)(lambda.Clone());
            for (int i = 0; i < newLambdaExpression.ParameterCount; ++i)
            {
                LambdaImplicitlyTypedParam param = new LambdaImplicitlyTypedParam(newLambdaExpression.Parameters[i].Name);
                newLambdaExpression.Parameters[i] = param;
            }

            string result = CodeRush.Language.GenerateExpressionCode(newLambdaExpression);
            // Drops a trailing CRLF from the generated code so the inserted text adds no line
            // break after the lambda.
            if (result.EndsWith("\r\n"))
                return CodeRush.StrUtil.RemoveLastLineTerminator(result);
            return result;
        }

        bool IsValidSelection(LambdaExpression lambda, TextViewSelection selection, SourcePoint caret)
        {
            if (lambda == null || selection == null)
                return false;
            // The head runs from the lambda's start to its operator. When the operator range is
            // empty, it ends after the parameter list's closing parenthesis instead.
            SourcePoint opStart = lambda.OperatorRange.Start;
            if (opStart.IsEmpty)
                opStart = lambda.ParamCloseRange.End;
            var range = new SourceRange(lambda.Range.Start, opStart);
            // A selection must equal the head exactly; otherwise the caret must lie inside it.
            if (selection.Exists)
                return range == selection.LogicalRange;
            return range.Contains(caret);
        }

        void ReplaceLambdaExpression(TextDocument document, LambdaExpression lambda, string newCode)
        {
            if (document == null || lambda == null || string.IsNullOrEmpty(newCode))
                return;
            // The start point is taken from a clone made before the deletion, and the insert uses
            // that clone.
            SourceRange range = lambda.Range.Clone();
            document.DeleteText(range);
            CodeRush.TextExpansions.Insert(document, range.Start, newCode, false, true);
        }

        private void rpRemoveTypeSpecification_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
            if (lambda == null)
                return;
            // When the caller suppresses selection detection, the caret and selection test is
            // skipped.
            if (!ea.SupressSelectionDetecting && !IsValidSelection(lambda, ea.Selection, ea.Caret))
                return;
            if (CodeRush.Content.IsAvailable(rpRemoveTypeSpecification, lambda))
                ea.Available = true;
        }

        private void rpRemoveTypeSpecification_Apply(object sender, ApplyContentEventArgs ea)
        {
            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
            if (lambda == null)
                return;

            string newCode = GetNewLambdaExpressionCode(lambda);
            ReplaceLambdaExpression(ea.TextDocument, lambda, newCode);
        }

        private void rpRemoveTypeSpecification_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
            if (lambda == null)
                return;

            var range = lambda.Range.Clone();
            var newCode = GetNewLambdaExpressionCode(lambda);
            // Shows the new code at the top line of the old range while striking through the old
            // text.
            ea.AddCodePreview(range.Top, newCode);
            ea.AddStrikethrough(range);
        }

        #endregion
    }
}
