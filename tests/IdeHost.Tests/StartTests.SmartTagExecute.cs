using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Smart Tag Execute from the start on C++ and markup files.</summary>
	public partial class StartTests
	{
		[Fact]
		public void SmartTagExecuteInACppFile_Ends_AndInlineTempWritesItsCode()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "c1.cpp");
			File.WriteAllText(file, "#define MAX 10\nint twice(int v)\n{\n    int r = v * 2;\n    return r + MAX;\n}\n");

			// 107's parser gave a return's expression twice to the statement, which looped the local's lookup.
			string output = Run(file, "SmartTagExecute", "5:12", "Inline Temp");

			Assert.Contains("Ran CodeRush.SmartTagExecute.", output);
			Assert.Contains("{\n    return v * 2 + MAX;\n}", output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void RemoveTag_RemovesBothTagsOfAnElement_AndKeepsItsContent()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "r.html");
			File.WriteAllText(file, "<html>\n<body>\n    <div id=\"a\">\n        <p>Hello</p>\n    </div>\n</body>\n</html>\n");

			// The end tag's range follows the deletion of the start tag on its line (the core's edit points).
			string output = Run(file, "SmartTagExecute", "4:10", "Remove Tag");

			Assert.Contains("<div id=\"a\">\n        Hello\n    </div>", output.Replace("\r\n", "\n"));
		}
	}
}
