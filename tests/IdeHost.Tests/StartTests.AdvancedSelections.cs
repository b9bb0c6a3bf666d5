using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>011's advanced selections from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// 011's Expand Selection and Reduce Selection (CR_AdvancedSelections), bound to keys in the user's shortcuts:
		/// from the caret on a name, the first expansion selects the name, the second the whole expression it begins;
		/// a reduction brings back the name alone, which Delete then removes (each run's Delete shows what is selected).
		/// </summary>
		[Fact]
		public void SelectionExpandAndReduce_WidenToTheEnclosingExpressionAndNarrowBack()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Select.cs");
			File.WriteAllText(file, "class C\n{\n  int F(int a)\n  {\n    return a + 2;\n  }\n}");
			WriteShortcuts(new[] { "SelectionExpand", "", "69", "True" }, new[] { "SelectionReduce", "", "68", "True" });
			// The feature engine's first-use window (it can't be placed under Mono) would take the next key: off, as in StartTests.SurroundWith.cs.
			string settings = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "Settings");
			foreach (string root in new[] { settings, Path.Combine(settings, "Schemes", "FrictionFree") })
			{
				Directory.CreateDirectory(Path.Combine(root, "Core"));
				File.WriteAllText(Path.Combine(root, "Core", "Features.xml"), "<!--This is a ZenmeRix settings file-->\n<Page Name=\"Features\">\n <Language Name=\"*Neutral*\">\n"
					+ "  <Section Name=\"General\">\n   <Option Name=\"ShowWindow\" Value=\"False\" />\n  </Section>\n </Language>\n</Page>");
			}

			string wide = Run(file, "Keys", "5:12", "Ctrl+Shift+E, Ctrl+Shift+E, Delete").Replace("\r\n", "\n");
			string narrow = Run(file, "Keys", "5:12", "Ctrl+Shift+E, Ctrl+Shift+E, Ctrl+Shift+D, Delete").Replace("\r\n", "\n");

			Assert.Contains("\n    return ;\n", wide.Substring(wide.IndexOf("Text of " + file)));
			Assert.Contains("\n    return  + 2;\n", narrow.Substring(narrow.IndexOf("Text of " + file)));
		}
	}
}
