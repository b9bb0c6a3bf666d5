/*
 * Reports static constructors that declare an explicit access modifier. Constructors pass
 * MethodIsAppropriate, and MethodHasIssue needs both static and non-default visibility, so a
 * public instance constructor is not flagged.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class StaticConstructorsCannotHaveAccessModifiersSearcher : BaseMethodsCodeIssueSearcher
  {
    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      return method.IsConstructor;
    }
    protected override bool MethodHasIssue(IMethodElement method)
    {
      return method.IsStatic && !method.IsDefaultVisibility;
    }
    protected override string IssueMessage
    {
      get { return "Static constructors cannot have access modifiers"; }
    }
  }
}
