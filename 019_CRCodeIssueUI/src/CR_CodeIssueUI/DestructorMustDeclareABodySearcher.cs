/*
 * Flags a destructor declared without a delimited body, supplying the test and the message as
 * overrides of BaseMethodsCodeIssueSearcher.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class DestructorMustDeclareABodySearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsDestructor;
        }

        protected override bool MethodHasIssue(IMethodElement method)
        {
            // Any destructor without a delimited block is reported.
            return !method.HasDelimitedBlock;
        }

        protected override string IssueMessage
        {
            get { return "Destructor must declare a body"; }
        }
    }
}
