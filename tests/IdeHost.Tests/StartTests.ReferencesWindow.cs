using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>019's References window from the start in a fresh home.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Show References, bound to a key, with the caret on a method's name in a solution's file: the window lists the
		/// method's declaration and its two calls and is retitled with what it found, and the stand-in exits once the
		/// package is closed. The search's progress hint (126's WindowBox) runs on a thread of its own: its calls, its
		/// close among them, go to that thread, so its message loop ends with the search and does not take the X events
		/// that the tree's scrolling waits for on the main thread (a hang, most often under load).
		/// The home is fresh: the feature engine has not seen the action; only its first-use hint is turned off, as a
		/// user does (placing it needs WPF, which Mono lacks).
		/// </summary>
		[Fact]
		public void ShowReferences_InAFreshHome_ListsTheDeclarationAndTheCalls_AndTheHostExits()
		{
			string solution = WriteOneFileSolution("Cart.cs", "class Cart\n{\n  int Total()\n  {\n    return 0;\n  }\n  int Twice()\n  {\n    return Total() + Total();\n  }\n}\n");
			WriteShortcuts(new[] { "ShowReferences", "", "81", "True" });
			string core = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "Settings", "Core");
			Directory.CreateDirectory(core);
			File.WriteAllText(Path.Combine(core, "Features.xml"), "<!--This is a ZenmeRix settings file-->\n<Page Name=\"Features\">\n <Language Name=\"*Neutral*\">\n"
				+ "  <Section Name=\"General\">\n   <Option Name=\"ShowWindow\" Value=\"False\" />\n  </Section>\n </Language>\n</Page>");

			string output = Run(solution, "Keys", "A/Cart.cs:3:8", "Ctrl+Shift+Q").Replace("\r\n", "\n");

			Assert.Contains("Shown tool window References.\n", output);
			Assert.Contains("Tool window References retitled References - Total: 3 found.\n", output);
			Assert.Contains("Package closed; core loaded: False", output);
		}
	}
}
