/*
 * Handles a parenthesized expression by marking both parentheses as decor and passing everything
 * else to the inner expression. Validity, visualizability and the info flags are all taken from
 * the inner expression.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class ParenthesizedProcessor : BasePreRoslynExpressionProcessor<ParenthesizedExpression>
	{
		protected override void ExpandCore(ExpressionInfo info, ParenthesizedExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			// Each decor range spans one character. A '(' at offset 10 covers 10 to 11, and a ')'
			// ending at offset 20 covers 19 to 20.
			info.Add(new ExpressionDecor(new SourceRange(expression.StartLine, expression.StartOffset, expression.StartLine, expression.StartOffset + 1), "("));
			info.Add(new ExpressionDecor(new SourceRange(expression.EndLine, expression.EndOffset - 1, expression.EndLine, expression.EndOffset), ")"));
			if (SkipThrough(expression))
			{
				// The inner expression expands into this same info, so its children become this
				// node's children. Its templated code is then wrapped in parentheses again.
				ExpressionUtils.Expand(expression.Expression, info, cache, vsDebugger);
				info.TemplatedCode = vsDebugger.CodeGenerator.Parenthesize(info.TemplatedCode, cache);
			}
			else
			{
				// In this branch the inner expression becomes a single child, and its template
				// code replaces it inside a sanitized copy.
				PreRoslynRuntimeCodeGenerator runtimeCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
				ParenthesizedExpression sanitizedParenthesized = (ParenthesizedExpression)runtimeCodeGenerator.SanitizeExpression(expression, cache);
				var templatedCode = info.CreateTemplateCode();
				info.Add(new PreRoslynExpressionTreeNodeData(expression.Expression, templatedCode));
				ReplaceWithTemplate(sanitizedParenthesized.Expression, templatedCode);
				info.TemplatedCode = runtimeCodeGenerator.GenerateSanitizedExpression(sanitizedParenthesized);
			}
		}

		protected override bool IsValidTopExpressionCore(ParenthesizedExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return SkipThrough(expression) && ExpressionUtils.IsValidTopExpression(expression.Expression, cache, vsDebugger);
		}

		protected override bool CanBeVisualizedCore(ParenthesizedExpression expression, IDeclarationCache cache)
		{
			return SkipThrough(expression) && ExpressionUtils.CanBeVisualized(expression.Expression, cache);
		}

		protected override void FillExpressionInfo(ExpressionInfo info, ParenthesizedExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			// The inner expression's info is computed here so that these two flags pass through
			// unchanged.
			var expressionInfo = ExpressionUtils.GetExpressionInfo(expression.Expression, cache, vsDebugger);
			info.IsValidNestedTopExpression = expressionInfo.IsValidNestedTopExpression;
			info.IsComplexBooleanExpression = expressionInfo.IsComplexBooleanExpression;
		}

		bool SkipThrough(ParenthesizedExpression expression)
		{
			return true;
		}
	}
}
