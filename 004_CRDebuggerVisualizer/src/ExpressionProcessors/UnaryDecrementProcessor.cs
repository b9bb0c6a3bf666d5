/*
 * Expands a decrement into one child, its operand, and marks the operator as decor. It regenerates
 * the expression from a sanitized copy with the operand replaced by a template code. It is never
 * valid at the top level and cannot be visualized.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class UnaryDecrementProcessor : BasePreRoslynExpressionProcessor<UnaryDecrement>
	{
		protected override void ExpandCore(ExpressionInfo info, UnaryDecrement expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));
			PreRoslynRuntimeCodeGenerator runtimeCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
			UnaryDecrement sanitizedUnaryDecrement = (UnaryDecrement)runtimeCodeGenerator.SanitizeExpression(expression, cache);
			String templatedCode = info.CreateTemplateCode();
			// Only the sanitized copy is edited with the template code, and the original operand
			// is kept for the child node.
			ReplaceWithTemplate(sanitizedUnaryDecrement.Expression, templatedCode);
			// The cast to UnaryOperatorExpression reaches the operand through that type's
			// Expression member.
			info.Add(new PreRoslynExpressionTreeNodeData(((UnaryOperatorExpression)expression).Expression, templatedCode));
			info.TemplatedCode = runtimeCodeGenerator.GenerateSanitizedExpression(sanitizedUnaryDecrement);
		}

		protected override bool IsValidTopExpressionCore(UnaryDecrement expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return false;
		}

		protected override bool CanBeVisualizedCore(UnaryDecrement expression, IDeclarationCache cache)
		{
			return false;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, UnaryDecrement expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
