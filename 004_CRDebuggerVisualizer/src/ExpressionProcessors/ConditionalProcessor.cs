/*
 * Expands a conditional expression into its condition, true branch and false branch, in that
 * order. Each child gets its own template in the sanitized copy and is recorded as node data from
 * the original. The "?" and ":" text between them becomes decorations.
 */
namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    using DevExpress.CodeRush.StructuralParser;

    internal class ConditionalProcessor : BasePreRoslynExpressionProcessor<ConditionalExpression>
    {
        #region Protected Methods

        protected override void ExpandCore(ExpressionInfo info, ConditionalExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            var codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            var sanitizedExpression = (ConditionalExpression)codeGenerator.SanitizeExpression(expression, cache);
            string template = info.CreateTemplateCode();
            ReplaceWithTemplate(sanitizedExpression.Condition, template);
            info.Add(new PreRoslynExpressionTreeNodeData(expression.Condition, template));
            template = info.CreateTemplateCode();
            ReplaceWithTemplate(sanitizedExpression.TrueExpression, template);
            info.Add(new PreRoslynExpressionTreeNodeData(expression.TrueExpression, template));
            template = info.CreateTemplateCode();
            ReplaceWithTemplate(sanitizedExpression.FalseExpression, template);
            info.Add(new PreRoslynExpressionTreeNodeData(expression.FalseExpression, template));
            info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
            // Runs after the templates are recorded. FillRepeatedCode reads only the original
            // ranges, so the order of the three ranges does not matter.
            FillRepeatedCode(info, expression, expression.Condition.Range, expression.TrueExpression.Range, expression.FalseExpression.Range);
        }

        protected override bool IsValidTopExpressionCore(ConditionalExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) => true;

        protected override bool CanBeVisualizedCore(ConditionalExpression expression, IDeclarationCache cache) => true;

        protected override void FillExpressionInfo(ExpressionInfo info, ConditionalExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }

        #endregion Protected Methods
    }
}
