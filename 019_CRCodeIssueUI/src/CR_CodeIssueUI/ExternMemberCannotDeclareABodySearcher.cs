/*
 * Flags a body on an extern method or on an accessor of an extern property or event.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExternMemberCannotDeclareABodySearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            if (method.IsExtern)
                return true;

            // An accessor takes extern from its owning property or event, so the parent is tested
            // as well.
            IElement parent = method.Parent;
            if (parent is IPropertyElement && ((IPropertyElement)parent).IsExtern)
                return true;

            if (parent is IEventElement && ((IEventElement)parent).IsExtern)
                return true;

            return false;
        }

        protected override bool MethodHasIssue(IMethodElement method)
        {
            // Unlike the abstract-body rule, property and event elements are not excluded here.
            return method.HasDelimitedBlock;
        }

        protected override string IssueMessage
        {
            get { return "Extern member cannot declare a body"; }
        }
    }
}
