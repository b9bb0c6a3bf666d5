/*
 * Expands a checked expression into a single child: the wrapped expression is swapped for a
 * template in the sanitized copy and recorded as node data. TemplatedCode becomes the sanitized
 * expression with that placeholder in place of the operand. No extra info is filled in.
 */
namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    using DevExpress.CodeRush.StructuralParser;

    internal class CheckedProcessor : BasePreRoslynExpressionProcessor<CheckedExpression>
    {
        #region Protected Methods

        protected override void ExpandCore(ExpressionInfo info, CheckedExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            var codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            var sanitizedExpression = (CheckedExpression)codeGenerator.SanitizeExpression(expression, cache);
            string template = info.CreateTemplateCode();
            ReplaceWithTemplate(sanitizedExpression.Expression, template);
            info.Add(new PreRoslynExpressionTreeNodeData(expression.Expression, template));
            info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
        }

        protected override bool IsValidTopExpressionCore(CheckedExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) => true;

        protected override bool CanBeVisualizedCore(CheckedExpression expression, IDeclarationCache cache) => true;

        protected override void FillExpressionInfo(ExpressionInfo info, CheckedExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }

        #endregion Protected Methods
    }
}
