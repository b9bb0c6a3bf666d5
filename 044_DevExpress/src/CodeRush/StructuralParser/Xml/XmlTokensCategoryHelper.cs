using DevExpress.CodeRush.StructuralParser.Html;

namespace DevExpress.CodeRush.StructuralParser.Xml
{
	/// <summary>The XML language's token helper: markup read in XML mode (no server code, script or style text).</summary>
	public class XmlTokensCategoryHelper : ITokenCategoryHelper
	{
		public TokenCollection GetTokens(string text)
		{
			return HtmlTokensHelper.GetTokens(text, LanguageKind.Xml);
		}
		public string GetTokenCategory(Token token)
		{
			return HtmlTokensHelper.GetTokenCategory(token);
		}
	}
}
