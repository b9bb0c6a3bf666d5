using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  /// <summary>
  /// Base for checks on type members; nested types also match IMemberElement and are excluded.
  /// </summary>
  public abstract class BaseMembersCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
    protected override ElementTypeFilter GetElementTypeFilter() {
      return new ElementTypeFilter(typeof(IMemberElement));
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementIsAppropriate(IElement element) {
      IMemberElement member = element as IMemberElement;
      if (member == null)
        return false;
      // Types are rejected here so subclasses only see real members; so are parameters and
      // locals, variables that are no member of the type, and accessors that take their
      // property's or event's visibility.
      if (member is ITypeElement || !member.IsMember && (member is IBaseVariable || member.IsDefaultVisibility))
        return false;
      return MemberIsAppropriate(member);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
      // Only called for elements that ElementIsAppropriate accepted.
      return MemberHasIssue(element as IMemberElement);
    }

    protected virtual bool MemberIsAppropriate(IMemberElement member) {
      return true;
    }

    protected virtual bool MemberHasIssue(IMemberElement member) {
      // By default nothing is reported, so a subclass must override this to produce issues.
      return false;
    }
  }
}
