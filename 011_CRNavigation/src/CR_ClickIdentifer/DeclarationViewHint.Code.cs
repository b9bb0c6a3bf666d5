using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ClickIdentifer
{
    public partial class DeclarationViewHint
    {
        /// <summary>
        /// The declaration's code as the active language writes it, cut to the preview's lines;
        /// a declaration with no element of its own leaves the code as it is.
        /// </summary>
        private void BuildDeclarationCode(ref string declarationCode)
        {
            LanguageElement element = CodeRush.Source.GetLanguageElement(_Declaration);
            if (element == null)
                return;
            declarationCode = RemoveExtraLines(CodeRush.Language.GenerateElement(element));
        }
    }
}
