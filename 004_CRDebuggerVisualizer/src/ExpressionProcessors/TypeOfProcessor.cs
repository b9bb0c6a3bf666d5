/*
 * A typeof expression adds its type reference as a child without a template code and leaves the
 * templated code unset. It is never a top-level expression and cannot be visualized.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class TypeOfProcessor : BasePreRoslynExpressionProcessor<TypeOfExpression>
	{
		protected override void ExpandCore(ExpressionInfo info, TypeOfExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			// With a null template code, the child is listed but not substituted into any
			// generated code.
			info.Add(new PreRoslynExpressionTreeNodeData(expression.TypeReference, null));
		}

		protected override bool IsValidTopExpressionCore(TypeOfExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return false;
		}

		protected override bool CanBeVisualizedCore(TypeOfExpression expression, IDeclarationCache cache)
		{
			return false;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, TypeOfExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
