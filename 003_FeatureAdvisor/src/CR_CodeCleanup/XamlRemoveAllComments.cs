/*
 * Applies the inherited comment-removal rule to XAML by changing only the supported language and
 * the display name.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    /// <summary>
    /// Remove comments
    /// </summary>
    class XamlRemoveAllComments : RemoveAllComments
    {
        public override string Name
        {
            get { return "Remove all comments"; }
        }
        public override ParserLanguageID SupportedLanguage
        {
            get { return ParserLanguageID.XAML; }
        }
    }
}
