/*
 * Expands a conditional type cast: the type on the right becomes a templated child, and the left
 * operand is expanded recursively into the same ExpressionInfo. The operator text between the two
 * sides becomes decorations. IsValidTopExpressionCore returns false, so the cast is handled only
 * when it sits inside another expression.
 */
namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    using DevExpress.CodeRush.StructuralParser;

    internal class ConditionalTypeCastProcessor : BasePreRoslynExpressionProcessor<ConditionalTypeCast>
    {
        #region Protected Methods

        protected override void ExpandCore(ExpressionInfo info, ConditionalTypeCast expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            var codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            // The sanitized copy is cast to BinaryOperatorExpression, so the code relies on the
            // sanitizer keeping a binary-operator node for the cast.
            var sanitizedExpression = (BinaryOperatorExpression)codeGenerator.SanitizeExpression(expression, cache);
            string template = info.CreateTemplateCode();
            info.Add(new PreRoslynExpressionTreeNodeData(expression.RightSide, template));
            ReplaceWithTemplate(sanitizedExpression.RightSide, template);
            ExpressionUtils.Expand(expression.LeftSide, info, cache, vsDebugger);
            // After the recursive expansion, info.TemplatedCode holds the left operand's templated
            // form when one was produced, and that form replaces the left side. Otherwise the left
            // side's plain generated code is used. The next line then overwrites TemplatedCode
            // with the whole sanitized cast.
            ReplaceWithTemplate(sanitizedExpression.LeftSide, info.TemplatedCode ?? codeGenerator.GenerateExpression(expression.LeftSide, cache));
            info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
            FillRepeatedCode(info, expression, expression.LeftSide.Range, expression.RightSide.Range);
        }

        protected override bool CanBeVisualizedCore(ConditionalTypeCast expression, IDeclarationCache cache) => true;

        protected override bool IsValidTopExpressionCore(ConditionalTypeCast expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) => false;

        protected override void FillExpressionInfo(ExpressionInfo info, ConditionalTypeCast expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }

        #endregion Protected Methods
    }
}
