/*
 * Flags a method that has a body when its parent type is an interface.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class InterfaceMemberCannotHaveADefinitionSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            // Constructors are excluded before the interface test, so this rule never reports
            // them.
            if (method.IsConstructor)
                return false;

            return method.ParentType is IInterfaceElement;
        }

        protected override bool MethodHasIssue(IMethodElement method)
        {
            return method.HasDelimitedBlock;
        }

        protected override string IssueMessage
        {
            get { return "Interface member cannot have a definition"; }
        }
    }
}
