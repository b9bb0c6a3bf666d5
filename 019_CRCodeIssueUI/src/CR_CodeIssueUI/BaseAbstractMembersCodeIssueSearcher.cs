/*
 * Narrows the member search so that subclasses only check abstract members of a type.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public abstract class BaseAbstractMembersCodeIssueSearcher : BaseMembersCodeIssueSearcher {
    protected override bool MemberIsAppropriate(IMemberElement member) {
      return member.IsAbstract;
    }
  }
}
