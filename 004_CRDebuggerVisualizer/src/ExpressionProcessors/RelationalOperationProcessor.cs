/*
 * Splits a relational comparison into its two operands as child nodes and marks the operator as
 * decor. It builds the templated code from a sanitized copy in which both operands are replaced
 * with template codes.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class RelationalOperationProcessor : BasePreRoslynExpressionProcessor<RelationalOperation>
	{
		protected override void ExpandCore(ExpressionInfo info, RelationalOperation expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));
			PreRoslynRuntimeCodeGenerator runtimeCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
			RelationalOperation sanitizedRelationalOperation = (RelationalOperation)runtimeCodeGenerator.SanitizeExpression(expression, cache);
			// The right side's template code is requested and its node added before the left
			// side's.
			String templatedCode = info.CreateTemplateCode();
			ReplaceWithTemplate(sanitizedRelationalOperation.RightSide, templatedCode);
			info.Add(new PreRoslynExpressionTreeNodeData(expression.RightSide, templatedCode));
			templatedCode = info.CreateTemplateCode();
			ReplaceWithTemplate(sanitizedRelationalOperation.LeftSide, templatedCode);
			info.Add(new PreRoslynExpressionTreeNodeData(expression.LeftSide, templatedCode));
			info.TemplatedCode = runtimeCodeGenerator.GenerateSanitizedExpression(sanitizedRelationalOperation);
		}

		protected override bool IsValidTopExpressionCore(RelationalOperation expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			// A comparison that has no parent, or that is used directly as a case label, is not a
			// valid top-level expression.
			return (expression.Parent != null && !(expression.Parent is CaseClause));
		}

		protected override bool CanBeVisualizedCore(RelationalOperation expression, IDeclarationCache cache)
		{
			return true;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, RelationalOperation expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
