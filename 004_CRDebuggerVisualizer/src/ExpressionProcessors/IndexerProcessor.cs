/*
 * Expands indexer expressions such as a[i, j] into one child node for the qualifier and one for
 * each argument. Each part gets a fresh template placeholder that replaces the matching node in
 * the sanitized expression returned by the code generator. The generated sanitized code becomes
 * the templated code, and the original part ranges are passed to FillRepeatedCode. The predicate
 * methods accept every indexer.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class IndexerProcessor : BasePreRoslynExpressionProcessor<IndexerExpression>
    {
        protected override void ExpandCore(ExpressionInfo info, IndexerExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            List<SourceRange> ranges = new List<SourceRange>();
            PreRoslynRuntimeCodeGenerator codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            IndexerExpression sanitizedExpression = null;
            Expression qualifier = expression.Qualifier;
            if (qualifier != null)
            {
                // Sanitizing happens once, on first need, so an indexer with neither qualifier nor
                // arguments is never sanitized and leaves TemplatedCode untouched.
                if (sanitizedExpression == null)
                    sanitizedExpression = (IndexerExpression)codeGenerator.SanitizeExpression(expression, cache);
                string qualifierTemplate = info.CreateTemplateCode();
                ReplaceWithTemplate(sanitizedExpression.Qualifier, qualifierTemplate);
                info.Add(new PreRoslynExpressionTreeNodeData(qualifier, qualifierTemplate));
                ranges.Add(qualifier.Range);
            }

            for (int index = 0; index < expression.Arguments.Count; index++)
            {
                if (sanitizedExpression == null)
                    sanitizedExpression = (IndexerExpression)codeGenerator.SanitizeExpression(expression, cache);

                Expression argument = expression.Arguments[index];
                // Arguments are paired by index, which relies on the sanitized expression keeping
                // the same argument count and order as the original.
                Expression sanitizedArgument = sanitizedExpression.Arguments[index];
                string argumentTemplate = info.CreateTemplateCode();
                ReplaceWithTemplate(sanitizedArgument, argumentTemplate);
                info.Add(new PreRoslynExpressionTreeNodeData(argument, argumentTemplate));
                ranges.Add(argument.Range);
            }

            // For a[i], this point is reached with two placeholders and two ranges, for a and i,
            // and both ranges are passed on as repeated code.
            if (sanitizedExpression != null && ranges.Count > 0)
            {
                info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
                FillRepeatedCode(info, expression, ranges.ToArray());
            }
        }

        protected override bool IsValidTopExpressionCore(IndexerExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return true;
        }

        protected override bool CanBeVisualizedCore(IndexerExpression expression, IDeclarationCache cache)
        {
            return true;
        }

        protected override void FillExpressionInfo(ExpressionInfo info, IndexerExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            //do nothing
        }
    }
}
