using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Surround With from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// 162's Surround With (Refactor_SurroundWith) is the core's action only, bound to a key in the user's
		/// shortcuts: the key shows the editor's insertion pop-up, Down and Enter pick its second construct, and the
		/// selected lines are embedded in it. (The feature engine's first-use hint is off: it can't be placed on the
		/// IDE's WPF view under Mono.)
		/// </summary>
		[Fact]
		public void SurroundWith_EmbedsTheSelectedLinesInThePickedConstruct()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Wrap.vb");
			File.WriteAllText(file, "Module M\n  Sub F()\n    Dim a = 1\n    a = a + 2\n  End Sub\nEnd Module\n");
			WriteShortcuts(new[] { "SurroundWith", "", "87", "True" });
			string settings = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "Settings");
			foreach (string root in new[] { settings, Path.Combine(settings, "Schemes", "FrictionFree") })
			{
				Directory.CreateDirectory(Path.Combine(root, "Core"));
				File.WriteAllText(Path.Combine(root, "Core", "Features.xml"), "<!--This is a ZenmeRix settings file-->\n<Page Name=\"Features\">\n <Language Name=\"*Neutral*\">\n"
					+ "  <Section Name=\"General\">\n   <Option Name=\"ShowWindow\" Value=\"False\" />\n  </Section>\n </Language>\n</Page>");
			}

			string output = Run(file, "Keys", "3:1-5:1", "Ctrl+Shift+W, Down, Enter");

			string text = output.Replace("\r\n", "\n");
			Assert.Contains("Committed #Region..#End Region.", text);
			text = text.Substring(text.IndexOf("Text of " + file));
			Assert.Contains("Sub F()\n#Region \" RegionName \"\n        Dim a = 1\n        a = a + 2\n#End Region\n    End Sub", text);
		}
	}
}
