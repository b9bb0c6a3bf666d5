/*
 * A type reference adds nothing to the expression info, is never a top-level expression and cannot
 * be visualized, so it stays a leaf wherever it appears.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class TypeReferenceProcessor : BasePreRoslynExpressionProcessor<TypeReferenceExpression>
	{
		/// <summary>
		/// The expansion is empty: no children, no decor and no templated code.
		/// </summary>
		protected override void ExpandCore(ExpressionInfo info, TypeReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}

		protected override bool IsValidTopExpressionCore(TypeReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return false;
		}

		protected override bool CanBeVisualizedCore(TypeReferenceExpression expression, IDeclarationCache cache)
		{
			return false;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, TypeReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
