using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags static classes that are also declared abstract.
    /// </summary>
    public class StaticClassCannotBeAbstractSearcher : BaseStaticTypesCodeIssueSearcher
    {
        protected override bool TypeHasIssue(ITypeElement type)
        {
            return type.IsAbstract;
        }

        protected override string IssueMessage
        {
            get { return "Static class cannot be abstract"; }
        }
    }
}
