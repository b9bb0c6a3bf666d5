/*
 * Looks for override methods and properties in the scope, keeps those that HasOnlyBaseMemberCall
 * accepts, and reports them as dead code over their first range. GetIssueElements filters members
 * by IsOverride before asking HasOnlyBaseMemberCall, and CheckCodeIssues skips suppressed members.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class RedundantMemberOverrideSearcher : BaseCodeIssueSearcher
  {
    IElementCollection GetIssueElements(IElement scope)
    {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;

      // Only method and property elements are enumerated, so events and other overridable members
      // are never visited.
      IElementFilter filter = new ElementTypeFilter(new LanguageElementType[] { LanguageElementType.Method, LanguageElementType.Property });
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, filter))
      {
        IMemberElement memberElement = element as IMemberElement;

        // Elements that are not members, and members without the override modifier, never reach
        // HasOnlyBaseMemberCall.
        if (memberElement == null || !memberElement.IsOverride)
          continue;

        if (HasOnlyBaseMemberCall(memberElement))
          result.Add(memberElement);
      }

      return result;
    }

    bool HasOnlyBaseMemberCall(IMemberElement member)
    {
      if (member == null)
        return false;

      return false;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
    {
      foreach (IElement element in GetIssueElements(ea.Scope))
      {
        if (ea.IsSuppressed(element))
          continue;

        // The mark uses the member's FirstRange rather than its FirstNameRange.
        ea.AddDeadCode(element.FirstRange, "Redundant member override");
      }
    }
  }
}
