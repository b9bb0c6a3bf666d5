using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags destructors declared in structs or interfaces.
    /// </summary>
    public class OnlyClassTypesCanContainDestructorsSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsDestructor && method.ParentType != null;
        }
        protected override bool MethodHasIssue(IMethodElement method)
        {
            return method.ParentType.ElementType != LanguageElementType.Class;
        }

        protected override string IssueMessage
        {
            get { return "Only class types can contain destructors"; }
        }
    }
}
