/*
 * Flags a body on an abstract method or on an accessor of an abstract property or event.
 * MethodIsAppropriate chooses which methods are examined, and MethodHasIssue decides whether a
 * chosen one is reported. Both are overrides of BaseMethodsCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AbstractMemberCannotDeclareABodySearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            if (method.IsAbstract)
                return true;

            // An accessor carries no abstract modifier of its own, because the modifier belongs to
            // its owning property or event, so the parent is tested as well.
            IElement parent = method.Parent;
            var parentProperty = parent as IPropertyElement;
            if (parentProperty != null && parentProperty.IsAbstract)
                return true;

            var parentEvent = parent as IEventElement;
            if (parentEvent != null && parentEvent.IsAbstract)
                return true;

            return false;
        }

        protected override bool MethodHasIssue(IMethodElement method)
        {
            // Property and event elements that reach this method are skipped, which leaves plain
            // methods and accessors to be checked for a delimited block.
            if (method is IPropertyElement)
                return false;

            if (method is IEventElement)
                return false;

            return method.HasDelimitedBlock;
        }

        protected override string IssueMessage
        {
            get { return "Abstract member cannot declare a body"; }
        }
    }
}
