/*
 * Reports a parameterless instance constructor declared inside a struct. MemberIsAppropriate keeps
 * only constructors whose parent type is a struct, and MemberHasIssue flags those that have zero
 * parameters.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
  public class StructCannotContainParameterlessConstructor : BaseMembersCodeIssueSearcher
  {
    protected override bool MemberIsAppropriate(IMemberElement member)
    {
      if (!ElementFilters.IsConstructor(member))
        return false;
      if (!(member.ParentType is IStructElement))
        return false;
      return true;
    }

    protected override bool MemberHasIssue(IMemberElement member)
    {
      IMethodElement methodElement = member as IMethodElement;
      if (methodElement == null)
        return false;
      // Static constructors are excluded because a struct may declare a parameterless static
      // constructor.
      return methodElement.Parameters.Count == 0 && !methodElement.IsStatic;
    }
    protected override string IssueMessage
    {
      get { return "Struct cannot contain parameterless constructor"; }
    }
  }
}
