using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// The method Extract Method writes through the expansion engine is indented as the text editor's options say
		/// (the stand-in's defaults: spaces, four a level), not with the code generator's own tab.
		/// </summary>
		[Fact]
		public void ExtractMethod_WritesTheNewMethodWithTheEditorsIndent()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Extract.cs");
			File.WriteAllText(file, "class C\n{\n  int F(int a)\n  {\n    int x = a + 2;\n    System.Console.WriteLine(x);\n    return x * 3;\n  }\n}");
			WriteOption(@"Editor\Refactoring", "Extract Method", "General", "InsertCode", "AfterTarget");
			string output = Run(file, "SmartTagExecute", "6:5-6:33", "Extract Method");
			string text = output.Replace("\r\n", "\n");
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.DoesNotContain("\t", text);
			Assert.Contains("\n    private static void FExtracted(int x)\n    {\n        System.Console.WriteLine(x);\n    }\n", text);
		}
	}
}
