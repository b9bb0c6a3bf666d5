using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Declarations
{
    /// <summary>
    /// Provides refactorings for suspicious equality operators in JavaScript code.
    /// </summary>
    public partial class ShadyBinaryOperatorPlugIn : StandardPlugIn
    {

        public override void InitializePlugIn()
        {
            // The base class is initialized before the provider's text is replaced, so these
            // values override the ones set in the designer.
            base.InitializePlugIn();
            LoadUserInterfaceText();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void LoadUserInterfaceText()
        {
            // The provider's description, name and hint come from RemoveValueComparisonOperator,
            // which overrides the designer strings.
            rpRemoveComparisonOperator.Description = RemoveValueComparisonOperator.Description;
            rpRemoveComparisonOperator.DisplayName = RemoveValueComparisonOperator.Name;
            rpRemoveComparisonOperator.ActionHintText = RemoveValueComparisonOperator.ActionHintText;
            rpRemoveComparisonOperator.SolvedIssues.Add("Suspicious equal-to operator usage");
            rpRemoveComparisonOperator.SolvedIssues.Add("Suspicious unequal-to operator usage");
        }

        /// <summary>
        /// Declared but not referenced in this class.
        /// </summary>
        private delegate bool OperatorCheck(IBinaryOperatorExpression expr);

        /// <summary>
        /// Gets the binary operator expression from an element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The IBinaryOperatorExpression</returns>
        private IBinaryOperatorExpression GetBinaryOperatorExpression(LanguageElement element) {
            if (element == null)
                return null;

            // A caret inside an operand, even an arithmetic one, still finds the enclosing loose comparison.
            for (LanguageElement current = element; current != null; current = current.Parent)
            {
                IBinaryOperatorExpression comparison = current as IBinaryOperatorExpression;
                if (CheckEqualityOperator(comparison) || CheckInequalityOperator(comparison))
                    return comparison;
            }

            if (element is IBinaryOperatorExpression)
                return (IBinaryOperatorExpression)element;

            // Without such a comparison, the nearest binary-expression ancestor is returned.
            // Null is returned when there is none.
            return element.GetParent(LanguageElementType.BinaryOperatorExpression) as IBinaryOperatorExpression;
        }

        /// <summary>
        /// Determines whether the specified IBinaryOperatorExpression is a comparison operator expression
        /// where the expression uses an "==" operator.
        /// </summary>
        /// <param name="expr">The IBinaryOperatorExpression.</param>
        /// <returns>
        /// 	<c>true</c> if the specified expr uses the value equality operator; otherwise, <c>false</c>.
        /// </returns>
        private bool CheckEqualityOperator(IBinaryOperatorExpression expr) {
            if (expr == null)
                return false;

            bool ok = expr.BinaryOperator == BinaryOperatorType.ValueEquality;
 
            return ok;
        }

        /// <summary>
        /// Determines whether the specified IBinaryOperatorExpression is a comparison operator expression
        /// where the expression uses an "!=" operator.
        /// </summary>
        /// <param name="expr">The IBinaryOperatorExpression.</param>
        /// <returns>
        /// 	<c>true</c> if the specified expr uses the value inequality operator; otherwise, <c>false</c>.
        /// </returns>
        private bool CheckInequalityOperator(IBinaryOperatorExpression expr)
        {
            if (expr == null)
                return false;

            bool ok = expr.BinaryOperator == BinaryOperatorType.ValueInequality;

            return ok;
        }

        private bool CheckAvailability(LanguageElement element)
        {
            if (element == null)
                return false;


            IBinaryOperatorExpression binExpr = GetBinaryOperatorExpression(element);

            // Also rejects comparisons outside JavaScript, such as in HTML files, whose script
            // blocks are the only part that qualifies.
            if (binExpr == null || !LiteModelUtils.InJavaScript(binExpr))
                return false;

            // Only loose == and != qualify. Expressions that are already strict, and other
            // operators, are rejected.
            if (CheckEqualityOperator(binExpr) == false && CheckInequalityOperator(binExpr) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Never returns null. A missing document, a missing expression or an unparsed file gives
        /// an empty collection, which previews and applies as no change.
        /// </summary>
        private FileChangeCollection GetChanges(TextDocument document, IBinaryOperatorExpression expr)
        {

            FileChangeCollection c = new FileChangeCollection();

            if (document == null || expr == null)
                return c;

            SourceFile file = document.FileNode as SourceFile;
            BinaryOperatorExpression item = expr.ToLanguageElement() as BinaryOperatorExpression;

            if (item == null || file == null)
                return c;

            // A clone is edited so that the live syntax tree stays untouched until the change is
            // applied. Only the operator is swapped, so the operands keep their form.
            BinaryOperatorExpression resultExpression = item.Clone() as BinaryOperatorExpression;

            // Any other operator is left unchanged, so the replacement text repeats the original.
            if (resultExpression.BinaryOperator == BinaryOperatorType.ValueEquality)
                resultExpression.BinaryOperator = BinaryOperatorType.StrictEquality;
            else if (resultExpression.BinaryOperator == BinaryOperatorType.ValueInequality)
                resultExpression.BinaryOperator = BinaryOperatorType.StrictInequality;

            // Code is always generated as JavaScript, even when the document is HTML. Only the
            // expression's range is replaced, so HTML around it is kept.
            string generatedString = CodeRush.Language.GenerateElement(resultExpression, LanguageNames.JavaScript);
            FileChange initChange = new FileChange(file.FilePath, item.Range, generatedString);
            c.Add(initChange);

            return c;
        }

        private void PreviewChanges(PrepareContentPreviewEventArgs ea)
        {
            // Preview and apply resolve the expression from the same active element, so the
            // preview shows exactly what apply writes.
            FileChangeCollection c = GetChanges(ea.TextDocument, GetBinaryOperatorExpression(ea.CodeActive));
            if (c != null)
                ea.AddPreviewForChanges(c);
        }

        private void ApplyChanges(ApplyContentEventArgs ea)
        {
            FileChangeCollection c = GetChanges(ea.TextDocument, GetBinaryOperatorExpression(ea.CodeActive));
            if (c != null)
                CodeRush.File.ApplyChanges(c, false);
        }
        #region Code Provider Handlers

        /// <summary>
        /// LanguageSupported event handler.  Return true if the Refactoring should be supported for the current language.
        /// </summary>
        private void rpRemoveExactComparisonOperator_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = false;

            // Declines any language the product does not enable for this provider, before HTML and
            // JavaScript are checked.
            if (!ProductManager.IsLanguageSupported(rpRemoveComparisonOperator.ProviderName, ea.LanguageID))
                return;

            // HTML is accepted so that embedded script is covered. Availability is still decided
            // per expression.
            ea.Handled = (ea.LanguageID == LanguageNames.HTML || ea.LanguageID == LanguageNames.JavaScript);
        }

        private void rpRemoveExactComparisonOperator_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Called for each candidate element. It must stay cheap and free of side effects
            // because it runs before the user picks the action.
            ea.Available = CheckAvailability(ea.Element);
        }

        private void rpRemoveExactComparisonOperator_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyChanges(ea);
        }

        private void rpRemoveExactComparisonOperator_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreviewChanges(ea);
        }

        #endregion

    }
}
