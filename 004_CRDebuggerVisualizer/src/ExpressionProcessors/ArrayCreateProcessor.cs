/*
 * Builds templated code for an array creation that has an initializer list. Each initializer
 * element is registered as a tree node tied to a fresh template code, and the matching element in
 * a sanitized copy of the expression is replaced by that template. The sanitized copy is then
 * regenerated into TemplatedCode, and the original element ranges are passed to FillRepeatedCode.
 * Array creations are visualizable but never valid top expressions.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class ArrayCreateProcessor : BasePreRoslynExpressionProcessor<ArrayCreateExpression>
    {
        protected override void ExpandCore(ExpressionInfo info, ArrayCreateExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            PreRoslynRuntimeCodeGenerator codeGen = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            ArrayCreateExpression sanitizedExpression = null;

            var array = expression.Initializer;
            var rangeList = new List<SourceRange>();
            // Without a non-empty initializer list no nodes are registered and TemplatedCode is
            // left untouched, so an expression such as new int[3] produces nothing.
            if (array != null && array.Initializers != null && array.Initializers.Count > 0)
            {
                if (sanitizedExpression == null)
                    sanitizedExpression = (ArrayCreateExpression)codeGen.SanitizeExpression(expression, cache);

                for (int i = 0; i < array.Initializers.Count; i++)
                {
                    var nodeToReplace = array.Initializers[i];

                    var code = info.CreateTemplateCode();
                    info.Add(new PreRoslynExpressionTreeNodeData(nodeToReplace, code));
                    // Index i addresses the same element in the original and sanitized initializer
                    // lists, so the sanitized copy must keep the element order and count.
                    ReplaceWithTemplate(sanitizedExpression.Initializer.Initializers[i], code);
                    rangeList.Add(nodeToReplace.Range);
                }
            }

            if (sanitizedExpression != null && rangeList.Count > 0)
            {
                info.TemplatedCode = codeGen.GenerateSanitizedExpression(sanitizedExpression);
                FillRepeatedCode(info, expression, rangeList.ToArray());
            }
        }

        protected override bool IsValidTopExpressionCore(ArrayCreateExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return false;
        }

        protected override bool CanBeVisualizedCore(ArrayCreateExpression expression, IDeclarationCache cache)
        {
            return true;
        }

        protected override void FillExpressionInfo(ExpressionInfo info, ArrayCreateExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
        }
    }
}
