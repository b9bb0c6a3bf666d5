using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Tool windows shown from the start, and a selected range reaching a refactoring.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Writes options (names and values, in pairs) of a page of the user's settings, as the options dialog saves it: in the
		/// user's settings folder, and in that of the scheme 110 switches a new user to on the first
		/// run (the options read before the switch come from the first, those read after from the other).
		/// </summary>
		void WriteOption(string category, string page, string section, params string[] namesAndValues)
		{
			string options = string.Empty;
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				options += "   <Option Name=\"" + namesAndValues[i] + "\" Value=\"" + namesAndValues[i + 1] + "\" />\n";
			string settings = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "Settings");
			foreach (string root in new[] { settings, Path.Combine(settings, "Schemes", "FrictionFree") })
			{
				string folder = Path.Combine(root, category.Replace('\\', Path.DirectorySeparatorChar));
				Directory.CreateDirectory(folder);
				File.WriteAllText(Path.Combine(folder, page + ".xml"), "<!--This is a ZenmeRix settings file-->\n<Page Name=\"" + page + "\">\n <Language Name=\"*Neutral*\">\n  <Section Name=\"" + section + "\">\n" + options + "  </Section>\n </Language>\n</Page>");
			}
		}

		[Fact]
		public void ShowMessageLog_ShowsTheMessagesToolWindowHolding120sControl()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point { }");

			string output = Run(file, "ShowMessageLog");

			// 029 creates the window through the shell's CreateToolWindow; its frame is shown with 120's control in it.
			Assert.Contains("Shown tool window Messages.\nRan CodeRush.ShowMessageLog.", output.Replace("\r\n", "\n"));
			Assert.Contains("Tool window Messages holds DX_MessageLog.MessageWindow.", _Log);
		}

		[Fact]
		public void ExtractMethod_OnASelectedStatement_WritesTheNewMethodAndItsCall()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Extract.cs");
			File.WriteAllText(file, "class C\n{\n    int F(int a)\n    {\n        int x = a + 2;\n        System.Console.WriteLine(x);\n        return x * 3;\n    }\n}");
			// The user's option puts new methods below the method they come from, rather than at a place picked with the keyboard.
			WriteOption(@"Editor\Refactoring", "Extract Method", "General", "InsertCode", "AfterTarget");

			// The second statement selected from its start to its end, anchor first.
			string output = Run(file, "SmartTagExecute", "6:9-6:37", "Extract Method");

			string text = output.Replace("\r\n", "\n");
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.Contains("        int x = a + 2;\n", text);
			Assert.Contains("        FExtracted(x);\n        return x * 3;\n    }\n", text);
			Assert.Contains("private static void FExtracted(int x)", text);
			Assert.DoesNotContain("\n        System.Console.WriteLine(x);\n        return", text);
		}
	}
}
