/*
 * Expands an increment into one child, its operand, and marks the operator as decor. It
 * regenerates the expression from a sanitized copy with the operand replaced by a template code.
 * It is never valid at the top level and cannot be visualized.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class UnaryIncrementProcessor : BasePreRoslynExpressionProcessor<UnaryIncrement>
	{
		protected override void ExpandCore(ExpressionInfo info, UnaryIncrement expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));
			PreRoslynRuntimeCodeGenerator runtimeCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
			UnaryIncrement sanitizedUnaryIncrement = (UnaryIncrement)runtimeCodeGenerator.SanitizeExpression(expression, cache);
			String templatedCode = info.CreateTemplateCode();
			// Only the sanitized copy is edited with the template code, and the original operand
			// is kept for the child node.
			ReplaceWithTemplate(sanitizedUnaryIncrement.Expression, templatedCode);
			// The cast to UnaryOperatorExpression reaches the operand through that type's
			// Expression member.
			info.Add(new PreRoslynExpressionTreeNodeData(((UnaryOperatorExpression)expression).Expression, templatedCode));
			info.TemplatedCode = runtimeCodeGenerator.GenerateSanitizedExpression(sanitizedUnaryIncrement);
		}

		protected override bool IsValidTopExpressionCore(UnaryIncrement expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return false;
		}

		protected override bool CanBeVisualizedCore(UnaryIncrement expression, IDeclarationCache cache)
		{
			return false;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, UnaryIncrement expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
