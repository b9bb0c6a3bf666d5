using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags partial types that have a single part.
    /// </summary>
    public class RedundantPartialModifierSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(ITypeElement type)
        {
            return type.IsPartial;
        }
        /// <summary>
        /// The project's symbol for the type joins its parts: several name ranges or files mean the parts are already linked; else another part is
        /// looked for beside the type, under the same parent.
        /// </summary>
        protected override bool TypeHasIssue(ITypeElement type)
        {
            type = LiteModelUtils.FindElementInSnapshotStructure(type) as ITypeElement ?? type;
            if (type.NameRanges.Count > 1 || type.Files.Count > 1 || type.Parent == null)
                return false;
            foreach (IElement sibling in type.Parent.Children)
            {
                ITypeElement other = sibling as ITypeElement;
                if (other != null && other != type && other.IsPartial && other.Name == type.Name)
                    return false;
            }
            return true;
        }
        protected override CodeIssueType IssueType
        {
            get { return CodeIssueType.DeadCode; }
        }

        protected override string IssueMessage
        {
            get { return "Partial class has only a single part"; }
        }
    }
}
