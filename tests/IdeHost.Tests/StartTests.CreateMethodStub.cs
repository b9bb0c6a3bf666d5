using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's part-1 refactorings, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// 162's Create Method Stub (Refactor_CreateMethodStub) is offered at a call of a method the class lacks: its
		/// target picker starts below the calling method and takes Enter, and the stub is written there, ending its line (the
		/// next member starts on a line of its own).
		/// </summary>
		[Fact]
		public void CreateMethodStub_WritesTheCalledMethodBelowTheCaller()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Stub.cs");
			File.WriteAllText(file, "class C\n{\n  int F(int a)\n  {\n    return G(a) * 3;\n  }\n  void H() { }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "5:12", "Ctrl+Shift+Q, Enter");

			string text = output.Replace("\r\n", "\n");
			Assert.True(text.IndexOf("Text of " + file) >= 0, text);
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.Contains("    return G(a) * 3;\n  }\n  private int G(int a)\n  {\n      throw new System.NotImplementedException();\n  }\n  void H() { }\n}", text);
		}
	}
}
