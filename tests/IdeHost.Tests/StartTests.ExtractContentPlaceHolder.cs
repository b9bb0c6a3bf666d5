using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's Extract ContentPlaceHolder in a master page, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Extract ContentPlaceHolder in a master page that holds no asp:Content puts a place holder where the selected tag
		/// stood and writes a new content page of that master page, which holds the tag.
		/// </summary>
		[Fact]
		public void ExtractContentPlaceHolder_InAMasterPage_WritesANewContentPageOfIt()
		{
			string solution = WriteSystemWebSolution("Site.master", "<%@ Master Language=\"C#\" %>\n<html>\n<body>\n  <div>Text</div>\n</body>\n</html>\n");

			string output = Run(solution, "SmartTagExecute", "A/Site.master:4:3-4:18", "Extract ContentPlaceHolder");

			Assert.Contains("<body>\n  <asp:ContentPlaceHolder id=\"NewContentPlaceHolderId\" runat=\"server\"></asp:ContentPlaceHolder>\n</body>", TextOf(output, "Site.master"));
			Assert.Contains("MasterPageFile=\"Site.master\"", File.ReadAllText(Path.Combine(_Home, "A", "NewCodeFile0.aspx")));
		}
	}
}
