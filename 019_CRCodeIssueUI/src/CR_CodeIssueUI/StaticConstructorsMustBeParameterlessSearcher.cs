/*
 * Reports static constructors that take parameters. MethodIsAppropriate selects constructors, and
 * MethodHasIssue flags a static one with more than zero parameters, so static Foo(int x) is
 * reported but static Foo() is not.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class StaticConstructorsMustBeParameterlessSearcher : BaseMethodsCodeIssueSearcher
  {
    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      return method.IsConstructor;
    }

    protected override bool MethodHasIssue(IMethodElement method)
    {
      return method.IsStatic && method.Parameters.Count > 0;
    }

    protected override string IssueMessage
    {
      get { return "Static constructors must be parameterless"; }
    }
  }
}
