using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings whose text the IDE's HTML formatter lays out, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Add RunAt Attribute and Make ID Unique leave the spaces between the attributes to the format of the tag: one
		/// space before the new attribute (the buffer of an HTML file named no language service to format it).
		/// </summary>
		[Fact]
		public void HtmlFormat_PutsOneSpaceBetweenTheAttributesAProviderWrites()
		{
			Assert.Contains("\n    <div id=\"a\" class=\"b\" runat=\"server\">Text</div>\n",
				RunOnHtml("<html>\n<body>\n    <div id=\"a\" class=\"b\">Text</div>\n</body>\n</html>\n", "3:12", "Add RunAt Attribute"));
			Assert.Contains("\n    <div id=\"a\">one</div>\n    <div ID=\"div1\">two</div>\n",
				RunOnHtml("<html>\n<body>\n    <div id=\"a\">one</div>\n    <div id=\"a\">two</div>\n</body>\n</html>\n", "4:15", "Make ID Unique"));
		}

		/// <summary>
		/// Extract Style (id) writes its rule in the page's &lt;style&gt; element, indented by the depth of the tags and of
		/// the rule's braces, with the end tag of the element under its start tag.
		/// </summary>
		[Fact]
		public void HtmlFormat_IndentsAnExtractedStyleRule()
		{
			string text = RunOnHtml("<html>\n<head>\n    <style type=\"text/css\">\n        .x { color: red; }\n    </style>\n</head>\n<body>\n    <div id=\"d\" style=\"color: blue\">two</div>\n</body>\n</html>\n",
				"8:25", "Extract Style (id)");

			Assert.Contains("\n        .x { color: red; }\n        div#d\n        {\n            color: blue;\n        }\n    </style>\n</head>\n", text);
		}

		/// <summary>
		/// Surround with UpdatePanel writes the panel round the control on one line and leaves its lines to the format of the
		/// form: each block tag on a line of its own, indented by its depth.
		/// </summary>
		[Fact]
		public void HtmlFormat_PutsTheTagsOfAnUpdatePanelOnLinesOfTheirOwn()
		{
			string text = RunOnFile("Default.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n    <form id=\"form1\" runat=\"server\">\n        <asp:TextBox ID=\"TextBox1\" runat=\"server\"></asp:TextBox>\n    </form>\n</body>\n</html>\n",
				"SmartTagExecute", "5:16", "Surround with UpdatePanel");

			Assert.Contains("\n    <form id=\"form1\" runat=\"server\">\n        <asp:ScriptManager id=\"ScriptManager1\" runat=\"server\" />\n        <asp:UpdatePanel id=\"UpdatePanel1\" runat=\"server\">\n"
				+ "            <ContentTemplate>\n                <asp:TextBox ID=\"TextBox1\" runat=\"server\"></asp:TextBox>\n            </ContentTemplate>\n        </asp:UpdatePanel>\n    </form>\n", text);
		}
	}
}
