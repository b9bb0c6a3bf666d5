/*
 * Handles a name = value initializer in two modes. When its parent is a method call statement, a
 * method call expression or an argument direction expression, it is treated as a named argument.
 * In that case expansion, validity, visualizability and expression info all defer to the
 * right-hand value, and the info's range is widened to the whole initializer. Otherwise the right
 * side of a sanitized copy is replaced by a template code and regenerated as TemplatedCode, and
 * the initializer is neither a valid top expression nor visualizable.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class AttributeVariableInitializerProcessor : BasePreRoslynExpressionProcessor<AttributeVariableInitializer>
    {
        protected override void ExpandCore(ExpressionInfo info, AttributeVariableInitializer expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            if (IsNamedArgument(expression))
            {
                // For a named argument only the value is expanded; the name part gets no node or
                // template.
                ExpressionUtils.Expand(expression.RightSide, info, cache, vsDebugger);
            }
            else
            {
                PreRoslynRuntimeCodeGenerator codeGen = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;

                var sanitizedExpression = (AttributeVariableInitializer)codeGen.SanitizeExpression(expression, cache);
                string code = info.CreateTemplateCode();

                info.Add(new PreRoslynExpressionTreeNodeData(expression.RightSide, code));
                ReplaceWithTemplate(sanitizedExpression.RightSide, code);

                info.TemplatedCode = codeGen.GenerateSanitizedExpression(sanitizedExpression);
            }
        }

        protected override void FillExpressionInfo(ExpressionInfo info, AttributeVariableInitializer expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {

        }

        protected override bool IsValidTopExpressionCore(AttributeVariableInitializer expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            if (!IsNamedArgument(expression))
                return false;

            return ExpressionUtils.IsValidTopExpression(expression.RightSide, cache, vsDebugger);
        }

        protected override bool CanBeVisualizedCore(AttributeVariableInitializer expression, IDeclarationCache cache)
        {
            return IsNamedArgument(expression) && ExpressionUtils.CanBeVisualized(expression.RightSide, cache);
        }

        protected override ExpressionInfo GetExpressionInfoCore(AttributeVariableInitializer expression, IDeclarationCache cache,
            IVSDebuggerEngine vsDebugger)
        {
            if (IsNamedArgument(expression))
            {
                var info = ExpressionUtils.GetExpressionInfo(expression.RightSide, cache, vsDebugger);

                // The info is built from the right side alone, so its range is replaced by the
                // full initializer range, and line ranges are recalculated against the referenced
                // variable range.
                info.Range = expression.Range;
                foreach (var lineLocation in CalculateLineRanges(expression, info.ReferencedVariableRange))
                {
                    info.Add(lineLocation);
                }
                return info;
            }

            // Initializers that are not named arguments fall back to the inherited info
            // construction.
            return base.GetExpressionInfoCore(expression, cache, vsDebugger);
        }
        
        bool IsNamedArgument(AttributeVariableInitializer expression)
        {
            if (expression == null)
                return false;

            // Named-argument status is decided only by the parent node's type; a null expression
            // yields false.
            return expression.Parent is IMethodCallStatement 
                || expression.Parent is IMethodCallExpression
                || expression.Parent is IArgumentDirectionExpression;
        }
    }
}
