using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Inline Recent Assignment and Split Initialization from Declaration (near the reference), from the start: both look at the statements between for uses and writes of what the value reads.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Inline Recent Assignment inlines across a statement that doesn't mention the value's variables, and is
		/// refused across one that writes a variable the value reads.
		/// </summary>
		[Fact]
		public void InlineRecentAssignment_InlinesPastAStatementThatLeavesTheValue_NotPastOneThatChangesIt()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Recent.cs");
			const string text = "class C\n{\n    int F(int c)\n    {\n        int b;\n        b = c + 1;\n        int d = 5;\n        return b + d;\n    }\n    int G(int c)\n    {\n        int b;\n        b = c + 1;\n        c = 5;\n        return b;\n    }\n}\n";
			File.WriteAllText(file, text);

			string output = Run(file, "SmartTagExecute", "8:16", "Inline Recent Assignment").Replace("\r\n", "\n");
			File.WriteAllText(file, text);
			string refused = Run(file, "SmartTagExecute", "15:16", "Inline Recent Assignment").Replace("\r\n", "\n");

			Assert.Contains("        int d = 5;\n        return c + 1 + d;\n", output);
			Assert.Contains("        b = c + 1;\n        c = 5;\n        return b;\n", refused);
		}

		/// <summary>
		/// Split Initialization from Declaration, set to place the assignment near the reference, moves it past a
		/// statement that leaves the initializer's variables alone, and keeps it below the declaration when a
		/// statement between writes one of them.
		/// </summary>
		[Fact]
		public void SplitInitializationNearReference_MovesPastStatementsThatLeaveTheInitializer_NotPastAWriteToIt()
		{
			string settings = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "Settings");
			foreach (string root in new[] { settings, Path.Combine(settings, "Schemes", "FrictionFree") })
			{
				Directory.CreateDirectory(Path.Combine(root, "Editor", "Refactoring"));
				File.WriteAllText(Path.Combine(root, "Editor", "Refactoring", "Split Initialization From Declaration.xml"), "<!--This is a ZenmeRix settings file-->\n<Page Name=\"Split Initialization From Declaration\">\n <Language Name=\"*Neutral*\">\n"
					+ "  <Section Name=\"General\">\n   <Option Name=\"BelowDeclaration\" Value=\"False\" />\n   <Option Name=\"NearReference\" Value=\"True\" />\n  </Section>\n </Language>\n</Page>");
			}
			string file = Path.Combine(_Home, "Split.cs");
			const string text = "class C\n{\n    int F(int c)\n    {\n        int b = c + 1;\n        int d = 5;\n        return b + d;\n    }\n    int G(int c)\n    {\n        int b = c + 1;\n        c = 5;\n        return b;\n    }\n}\n";
			File.WriteAllText(file, text);

			string near = Run(file, "SmartTagExecute", "5:13", "Split Initialization from Declaration").Replace("\r\n", "\n");
			File.WriteAllText(file, text);
			string below = Run(file, "SmartTagExecute", "11:13", "Split Initialization from Declaration").Replace("\r\n", "\n");

			Assert.Contains("        int b;\n        int d = 5;\n        b = c + 1;\n        return b + d;\n", near);
			Assert.Contains("        int b;\n        b = c + 1;\n        c = 5;\n        return b;\n", below);
		}
	}
}
