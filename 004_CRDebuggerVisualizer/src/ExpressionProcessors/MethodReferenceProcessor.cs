/*
 * Decides when a bare method reference may stand as its own node. It is never a top-level
 * expression and expands to nothing.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
  class MethodReferenceProcessor : BasePreRoslynExpressionProcessor<MethodReferenceExpression>
  {
    protected override void ExpandCore(ExpressionInfo info, MethodReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
    {
    }

    protected override bool IsValidTopExpressionCore(MethodReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
    {
      return false;
    }

    /// <summary>
    /// Unresolved names are rejected and members that are not methods are accepted. A method is
    /// accepted only when its parent passes arguments and the method declares no parameters.
    /// MethodCallProcessor keeps the whole reference as a child in that same case. Any parent
    /// without arguments is rejected.
    /// </summary>
    protected override bool CanBeVisualizedCore(MethodReferenceExpression expression, IDeclarationCache cache)
    {
      IElement declaration = cache.FindDeclaration(expression);
      if (declaration == null)
        return false;

      IMethodElement method = declaration as IMethodElement;
      if (method == null)
        return true;

			IWithArguments withArgs = expression.Parent as IWithArguments;
			if (withArgs == null)
				return false;

			if (method.Parameters.Count == 0 && withArgs.Args.Count > 0)
				return true;

      return false;
    }

    protected override void FillExpressionInfo(ExpressionInfo info, MethodReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
    {
    }
    static bool IsMethodCall(LanguageElement element)
    {
      return element is MethodCallExpression || element is MethodCall;
    }
  }
}
