/*
 * Flags an indexed property that is declared static, through overrides of
 * BasePropertiesCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class IndexerCannotBeStaticSearcher : BasePropertiesCodeIssueSearcher
    {
        protected override bool PropertyIsAppropriate(IPropertyElement property)
        {
            // Only indexed properties are examined, so ordinary static properties pass.
            return property.IsIndexed;
        }

        protected override bool PropertyHasIssue(IPropertyElement property)
        {
            return property.IsStatic;
        }

        protected override string IssueMessage
        {
            get { return "Indexer cannot be static"; }
        }
    }
}
