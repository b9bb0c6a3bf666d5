/*
 * Treats a sizeof expression as always valid at the top level and always visualizable, with its
 * type reference as the only child.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class SizeOfProcessor : BasePreRoslynExpressionProcessor<SizeOfExpression>
	{
		protected override void ExpandCore(ExpressionInfo info, SizeOfExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			// The child gets no template code, and no sanitized copy is made, so the templated
			// code stays unset.
			info.Add(new PreRoslynExpressionTreeNodeData(expression.TypeReference, null));
		}

		protected override bool IsValidTopExpressionCore(SizeOfExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return true;
		}

		protected override bool CanBeVisualizedCore(SizeOfExpression expression, IDeclarationCache cache)
		{
			return true;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, SizeOfExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
