/*
 * Expands unary operator expressions for visualization. Every expansion first records the operator
 * text as a decor. Unary minus and unary plus are treated as transparent: expansion and both
 * validity checks are delegated to the operand. Any other operator has its operand replaced by
 * template code inside a sanitized copy of the expression. That template is also recorded as the
 * operand's tree node, and the generated sanitized code becomes the templated code.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    internal class UnaryOperatorProcessor : BasePreRoslynExpressionProcessor<UnaryOperatorExpression>
    {
        protected override void ExpandCore(ExpressionInfo info, UnaryOperatorExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // The operator decor is added before branching, so it is present whether or not the
            // operand is passed through.
            info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));

            if (SkipThrough(expression))
            {
                // For -x, expansion simply continues into x, and no template or templated code is
                // produced at this level.
                ExpressionUtils.Expand(expression.Expression, info, cache, vsDebugger);
            }
            else
            {
                // This cast throws unless the debugger's code generator is a
                // PreRoslynRuntimeCodeGenerator.
                PreRoslynRuntimeCodeGenerator rtCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
                UnaryOperatorExpression sanitizedExpression = (UnaryOperatorExpression)rtCodeGenerator.SanitizeExpression(expression, cache);

                string templateCode = info.CreateTemplateCode();
                // The operand inside the sanitized expression is swapped for the template code, so
                // the generated code refers to the template instead of the operand's source text.
                BasePreRoslynExpressionProcessor<UnaryOperatorExpression>.ReplaceWithTemplate(sanitizedExpression.Expression, templateCode);

                // The node pairs the original, unsanitized operand with the same template string
                // used in the sanitized expression.
                info.Add(new PreRoslynExpressionTreeNodeData(expression.Expression, templateCode));
                info.TemplatedCode = rtCodeGenerator.GenerateSanitizedExpression(sanitizedExpression);
            }
        }


        protected override bool IsValidTopExpressionCore(UnaryOperatorExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // For "-x" this holds only if x is itself a valid top expression. For "!x" it is
            // always true.
            return !SkipThrough(expression) || ExpressionUtils.IsValidTopExpression(expression.Expression, cache, vsDebugger);
        }


        protected override bool CanBeVisualizedCore(UnaryOperatorExpression expression, IDeclarationCache cache)
        {
            return !SkipThrough(expression) || ExpressionUtils.CanBeVisualized(expression.Expression, cache);
        }


        protected override void FillExpressionInfo(ExpressionInfo info, UnaryOperatorExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }

        /// <summary>
        /// Only unary minus and unary plus pass through. Any other UnaryOperatorType goes down the
        /// templated path.
        /// </summary>
        private bool SkipThrough(UnaryOperatorExpression expression)
        {
            return expression.UnaryOperator == UnaryOperatorType.Minus || expression.UnaryOperator == UnaryOperatorType.UnaryPlus;
        }
    }
}
