/*
 * Flags an indexed property that declares no parameters, through overrides of
 * BasePropertiesCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class IndexerMustHaveAtLeastOneParameterSearcher : BasePropertiesCodeIssueSearcher
    {
        protected override bool PropertyIsAppropriate(IPropertyElement property)
        {
            return property.IsIndexed;
        }

        protected override bool PropertyHasIssue(IPropertyElement property)
        {
            // Count is read directly, so Parameters must be non-null for every indexed property
            // that reaches this check.
            return property.Parameters.Count == 0;
        }

        protected override string IssueMessage
        {
            get { return "Indexer must have at least one parameter"; }
        }
    }
}
