using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Html;
using DevExpress.Refactor.Core.ASP.ASPHelpers;
using Xunit;

namespace Refactor.Core.ASP.Tests
{
	public class AspHelpersTests
	{
		const string Page =
			"<html>\n<body>\n" +
			"  <div id=\"menu\" class=\"nav\">\n    <span class=\"nav\">x</span>\n  </div>\n" +
			"  <p id=\"footer\">end</p>\n" +
			"</body>\n</html>\n";

		[Fact]
		public void TagSearch_FindsTagsByNameIdAndAttribute_InDocumentOrder()
		{
			NodeList nodes = new HtmlParser().ParseString(Page).Nodes;
			List<HtmlElement> withClass = HtmlHelper.GetTagsWithSpecificAttributeName(nodes, "CLASS");
			Assert.Equal(new[] { "div", "span" }, withClass.Select(e => e.Name).ToArray());
			Assert.Equal("footer", IDHelper.GetHtmlElementId(HtmlHelper.GetTagsWithSpecificName(nodes, "P").Single()));
			Assert.Equal("div", HtmlHelper.SearchFirstTagSpecified(nodes, new TagSearchParameters(string.Empty, "menu", string.Empty, string.Empty)).Name);
			Assert.Empty(HtmlHelper.GetTagsWithSpecificAttribute(nodes, HtmlElementType.Unknown, new HtmlAttribute("class", "other")));
			Assert.Equal(2, HtmlHelper.GetTagsWithSpecificAttribute(nodes, HtmlElementType.Unknown, new HtmlAttribute("class", "nav")).Count);
		}
	}
}
