using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Compress to Null Coalescing Operation (Refactor_NullCoalescingOperation) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// x != null ? x : fallback becomes x ?? fallback (the plug-in took the branch that repeats x for the fallback,
		/// writing x ?? x), and x == null ? fallback : x the same.
		/// </summary>
		[Fact]
		public void CompressToNullCoalescingOperation_KeepsTheFallbackBranch()
		{
			string text = "class C\n{\n    string F(string s)\n    {\n        return s != null ? s : \"none\";\n    }\n    string G(string s)\n    {\n        return s == null ? \"none\" : s;\n    }\n}\n";
			string solution = WriteOneFileSolution("N.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/N.cs:5:18", "Compress to Null Coalescing Operation").Replace("\r\n", "\n");
			Assert.Contains("\n        return s ?? \"none\";\n    }\n    string G(string s)\n    {\n        return s == null ? \"none\" : s;\n", output);

			output = Run(solution, "SmartTagExecute", "A/N.cs:9:18", "Compress to Null Coalescing Operation").Replace("\r\n", "\n");
			Assert.Contains("\n        return s != null ? s : \"none\";\n    }\n    string G(string s)\n    {\n        return s ?? \"none\";\n", output);
		}
	}
}
