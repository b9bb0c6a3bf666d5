/*
 * Expands logical negations such as !x. Because SkipThrough returns true for every expression, the
 * inner operand is expanded in place of the inversion and its templated code is negated through
 * the code generator. Validity and visualizability are taken from the operand, and the operator
 * itself is added as a decoration.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class LogicalInversionProcessor : BasePreRoslynExpressionProcessor<LogicalInversion>
    {
        protected override void ExpandCore(ExpressionInfo info, LogicalInversion expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // The operator decoration is added before the operand is expanded, so it comes ahead
            // of the operand's entries in the info.
            info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));
            if (SkipThrough(expression))
            {
                ExpressionUtils.Expand(expression.Expression, info, cache, vsDebugger);
                // Negate wraps the operand's templated code, so for !x the final code is the
                // negation of whatever code x's processor produced.
                info.TemplatedCode = vsDebugger.CodeGenerator.Negate(info.TemplatedCode, cache);
                return;
            }
            PreRoslynRuntimeCodeGenerator codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            LogicalInversion sanitizedExpression = (LogicalInversion)codeGenerator.SanitizeExpression(expression, cache);
            string expressionTemplate = info.CreateTemplateCode();
            ReplaceWithTemplate(sanitizedExpression.Expression, expressionTemplate);
            info.Add(new PreRoslynExpressionTreeNodeData(expression.Expression, expressionTemplate));
            info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
        }

        protected override bool IsValidTopExpressionCore(LogicalInversion expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return !SkipThrough(expression) || ExpressionUtils.IsValidTopExpression(expression.Expression, cache, vsDebugger);
        }

        protected override bool CanBeVisualizedCore(LogicalInversion expression, IDeclarationCache cache)
        {
            return !SkipThrough(expression) || ExpressionUtils.CanBeVisualized(expression.Expression, cache);
        }

        protected override void FillExpressionInfo(ExpressionInfo info, LogicalInversion expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            ExpressionInfo subExpressionInfo = ExpressionUtils.GetExpressionInfo(expression.Expression, cache, vsDebugger);
            // The inversion copies the operand's nested-top and complex-boolean flags, so !(a &&
            // b) is reported as complex just like a && b.
            info.IsValidNestedTopExpression = subExpressionInfo.IsValidNestedTopExpression;
            info.IsComplexBooleanExpression = subExpressionInfo.IsComplexBooleanExpression;
        }

        private bool SkipThrough(LogicalInversion expression)
        {
            return true;
        }
    }
}
