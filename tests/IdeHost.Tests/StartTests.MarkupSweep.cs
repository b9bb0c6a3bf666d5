using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The IDE's HTML formatter's layout of what 163's markup refactorings write, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Remove End Tag on an element after a list whose items have no end tags indents it as the list: the list's end tag
		/// closes the items left open within it (it closed only the last, and the element went two levels deeper).
		/// </summary>
		[Fact]
		public void HtmlFormat_AnEndTagClosesTheElementsLeftOpenWithinIt()
		{
			Assert.Contains("\n    </ul>\n    <p />\n</body>\n",
				RunOnHtml("<html>\n<body>\n    <ul>\n        <li>one\n        <li>two\n    </ul>\n    <p></p>\n</body>\n</html>\n", "7:6", "Remove End Tag"));
		}
	}
}
