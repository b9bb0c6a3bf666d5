/*
 * Reuses every HtmlLanguageExtension behaviour and changes only two steps: tokens are produced
 * with LanguageKind.XML, and the parser is created as HtmlParser(true).
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Html;
using DevExpress.CodeRush.StructuralParser.Xml;

namespace BradaLor
{
    public class XmlLanguageExtension : HtmlLanguageExtension
    {

        public override TokenCollection GetTokenCollection(string text)
        {
            return HtmlTokensHelper.GetTokens(text, LanguageKind.XML);
        }

        protected override ParserBase CreateParser()
        {
            return new HtmlParser(true);
        }
    }
}
