using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Where refactorings, code providers and editor actions put their lines, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Runs SmartTagExecute with the provider's name in a file of the text; returns the file's text after it.</summary>
		string ApplyInFile(string name, string text, string caret, string provider)
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, name);
			File.WriteAllText(file, text);
			string output = Run(file, "SmartTagExecute", caret, provider).Replace("\r\n", "\n");
			return output.Substring(output.IndexOf("Text of " + file));
		}

		/// <summary>
		/// Declare Method with the target below the type's last member (the picker's last target, at the start of the closing
		/// brace's line) writes the stub with the indent of the member above it, not at the margin.
		/// </summary>
		[Fact]
		public void DeclareMethod_BelowTheLastMemberTakesTheMembersIndent()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Last.cs");
			File.WriteAllText(file, "namespace N\n{\n    class C\n    {\n        int F(int a)\n        {\n            return G(a) * 3;\n        }\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "7:20", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\nnamespace N\n{\n    class C\n    {\n        int F(int a)\n        {\n            return G(a) * 3;\n        }\n"
				+ "        private int G(int a)\n        {\n            throw new System.NotImplementedException();\n        }\n    }\n}", output);
		}

		/// <summary>
		/// Organize Members starts its first region on the line after the type's opening brace (its block starts after the
		/// brace, where the groups went on the brace's line), and the type's closing brace follows the last region.
		/// </summary>
		[Fact]
		public void OrganizeMembers_StartsTheFirstRegionOnALineOfItsOwn()
		{
			string text = PressInFile("class Order\n{\n    public void B()\n    {\n    }\n    private void C()\n    {\n    }\n    public void A()\n    {\n    }\n}", "4:1", "Ctrl+Shift+O",
				new[] { "Organize Members", "", "79", "True" });

			Assert.Contains("class Order\n{\n#region Public members...\n", text);
			Assert.Contains("    private void C()\n    {\n    }\n#endregion\n}", text);
		}

		/// <summary>Add Getter on a one-line property lays the whole property out: the setter and the closing brace get lines of their own.</summary>
		[Fact]
		public void AddGetter_LaysOutAOneLineProperty()
		{
			string text = ApplyInFile("Getter.cs", "class P\n{\n    int _age;\n    public int Age { set { _age = value; } }\n}", "4:16", "Add Getter");

			Assert.Contains("    public int Age\n    {\n        get\n        {\n            return _age;\n        }\n        set { _age = value; }\n    }\n}", text);
		}

		/// <summary>
		/// Break Apart Parameters ends each broken line at the comma (the space after it stayed); Sort Namespace References
		/// puts the sorted usings where they stood, adding no empty line after them.
		/// </summary>
		[Fact]
		public void BreakApartParametersAndSortNamespaceReferences_AddNoWhiteSpace()
		{
			string broken = ApplyInFile("Break.cs", "class K\n{\n    void M(int a, int b, int c)\n    {\n    }\n}", "3:12", "Break Apart Parameters");
			string sorted = ApplyInFile("Sort.cs", "using System.Text;\nusing System;\nclass U\n{\n}", "1:8", "Sort Namespace References");

			Assert.Contains("    void M(int a,\n        int b,\n        int c)\n", broken);
			Assert.Contains(":\nusing System;\nusing System.Text;\nclass U\n", sorted);
		}
	}
}
