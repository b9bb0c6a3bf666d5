/*
 * Flags a method whose this parameter appears after the first position, through overrides of
 * BaseMembersCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodThisParameterShouldBeFirstSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            return member is IMethodElement;
        }

        protected override bool MemberHasIssue(IMemberElement member)
        {
            IParameterElementCollection parameters = ((IMethodElement)member).Parameters;
            if (parameters == null || parameters.Count == 0)
                return false;
            // The loop starts at index 1 because a this parameter at index 0 is valid. For
            // example, (int a, this string s) matches at i = 1 and returns true.
            for (int i = 1; i < parameters.Count; i++)
                if (parameters[i] is IExtensionMethodParam)
                    return true;
            return false;
        }

        protected override string IssueMessage
        {
            get { return "Parameter modifier 'this' should be the first parameter of extension method"; }
        }
    }
}
