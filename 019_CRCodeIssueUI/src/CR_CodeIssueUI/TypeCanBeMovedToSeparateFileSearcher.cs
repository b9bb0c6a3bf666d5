using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags top-level types that share their file with other top-level types and are not the one
    /// the file is named after.
    /// </summary>
    public class TypeCanBeMovedToSeparateFileSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(ITypeElement type)
        {
            return type.ParentType == null && !type.IsNestedType && type.FirstFile != null;
        }
        protected override bool TypeHasIssue(ITypeElement type)
        {
            return TypeNameDoesNotCorrespondToFileNameSearcher.CountTopLevelTypes(type) > 1 && !TypeNameDoesNotCorrespondToFileNameSearcher.NameMatchesFile(type);
        }
        protected override CodeIssueType IssueType
        {
            get { return CodeIssueType.Hint; }
        }

        protected override string IssueMessage
        {
            get { return "Type can be moved to separate file"; }
        }
    }
}
