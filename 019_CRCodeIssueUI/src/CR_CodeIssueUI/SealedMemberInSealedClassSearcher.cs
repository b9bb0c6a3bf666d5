/*
 * Warns about a sealed modifier on a member whose containing type is itself sealed.
 * MemberIsAppropriate narrows the base searcher's members to sealed ones, and MemberHasIssue then
 * checks the parent type, so a member without a parent type is not reported.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class SealedMemberInSealedClassSearcher : BaseMembersCodeIssueSearcher
  {
    protected override bool MemberIsAppropriate(IMemberElement member)
    {
      return member.IsSealed;
    }
    protected override bool MemberHasIssue(IMemberElement member)
    {
      ITypeElement typeElement = member.ParentType;
      return typeElement != null && ((IMemberElement)typeElement).IsSealed;
    }
    protected override CodeIssueType IssueType
    {
      get { return CodeIssueType.Warning; }
    }
    protected override string IssueMessage
    {
      get { return "Redundant sealed modifier"; }
    }
  }
}
