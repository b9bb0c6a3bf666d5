/*
 * Flags a constant field that is also static and words the message by language.
 * IssueMessageIsLanguageSpecific is true, and GetLanguageSpecificIssueMessage picks the wording
 * for each element.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ConstantCannotBeMarkedStaticSearcher : BaseFieldsCodeIssueSearcher
    {
        protected override bool FieldIsAppropriate(IFieldElement variable)
        {
            return variable.IsConst;
        }

        protected override bool FieldHasIssue(IFieldElement variable)
        {
            return variable.IsStatic;
        }

        protected override string GetLanguageSpecificIssueMessage(IElement element)
        {
            // A language ID of exactly "Basic" gets the word shared, and any other ID gets static.
            return ParserServices.LanguageService.GetLanguageID(element) == "Basic"
                ? "Constant cannot be marked shared"
                : "Constant cannot be marked static";
        }

        protected override bool IssueMessageIsLanguageSpecific
        {
            get { return true; }
        }

        protected override string IssueMessage
        {
            // This fixed text matches the wording used for languages other than Basic.
            get { return "Constant cannot be marked static"; }
        }
    }
}
