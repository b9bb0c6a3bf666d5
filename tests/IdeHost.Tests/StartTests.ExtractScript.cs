using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's Extract Script from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Extract Script offers the project's .js files as targets, not a data file whose name holds ".js" (data.json): the
		/// script's code went into that file and the page's script tag named it.
		/// </summary>
		[Fact]
		public void ExtractScript_DoesNotOfferAJsonFile()
		{
			string solution = WriteSystemWebSolution("Default.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<head>\n<script type=\"text/javascript\">\nfunction f() { }\n</script>\n</head>\n<body>\n</body>\n</html>\n",
				"data.json", "{ \"a\": 1 }\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:4:3", "Extract Script,data.json");

			Assert.DoesNotContain("data.json", TextOf(output, "Default.aspx"));
		}
	}
}
