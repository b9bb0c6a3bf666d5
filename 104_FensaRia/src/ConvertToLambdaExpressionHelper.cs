/*
 * Decides whether an anonymous method can be offered for conversion to a lambda, refusing
 * expressions that are already lambdas and Visual Studio versions before VS2008.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace FensaRia {
  public class ConvertToLambdaExpressionHelper : ContentAvailabilityHelperBase {
    public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
      IAnonymousMethodExpression anonMethod = element as IAnonymousMethodExpression;
      if (anonMethod == null)
        return false;
      ILambdaExpression lamdaMethod = anonMethod as ILambdaExpression;
      if (lamdaMethod != null)
        return false;
      if (ParserServices.VSSettingsService.VersionLessThan(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2008))
        return false;
      // A parameterless anonymous method with fewer than two code children is refused when its
      // delegate type can be resolved from the surrounding declaration, assignment or object
      // creation.
      if (anonMethod.Parameters.Count == 0 && anonMethod.CodeChildren.Count < 2 && GetDelegateDeclaration(anonMethod) != null)
        return false;
      return true;
    }
    /// <summary>
    /// Takes the type from a variable declaration's type, an assignment's left side or an object
    /// creation's type, and returns it only if it resolves to a delegate. Any other parent gives
    /// null.
    /// </summary>
    IDelegateElement GetDelegateDeclaration(IAnonymousMethodExpression method) {
      if (method == null)
        return null;
      IExpression type = null;
      IElement parent = method.Parent;
      if (parent is IVariableDeclarationStatement)
        type = (parent as IVariableDeclarationStatement).Type;
      else if (parent is IAssignmentStatement)
        type = (parent as IAssignmentStatement).LeftSide;
      else if (parent is IObjectCreationExpression)
        type = (parent as IObjectCreationExpression).ObjectType;
      if (type == null)
        return null;
      return (type.Resolve(ParserServices.SourceTreeResolver) as IDelegateElement);
    }
  }
}
