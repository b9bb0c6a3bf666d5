/*
 * Base for cleanup rules that apply only to XAML, fixing the supported parser language.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.Xaml
{
    abstract class XamlCleanupRuleBase : CodeCleanupRuleBase
    {
        public override ParserLanguageID SupportedLanguage
        {
            get { return ParserLanguageID.XAML; }
        }
    }
}
