using System;
using System.IO;
using System.Linq;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Property to Method(s) and Safe Rename from the start.</summary>
	public partial class StartTests
	{
		/// <summary>The output with each line trimmed: the start's formatter indents inserted members on its own.</summary>
		static string TrimLines(string output)
		{
			return string.Join("\n", output.Replace("\r\n", "\n").Split('\n').Select(line => line.Trim()));
		}

		/// <summary>
		/// Property to Method(s), on a public property's name, puts a setter and a getter method of the property's
		/// visibility in its place, and calls them where the property was assigned and read.
		/// </summary>
		[Fact]
		public void PropertyToMethods_WritesTheMethodsAndCallsThem()
		{
			string solution = WriteOneFileSolution("P.cs", "class C\n{\n  int _x;\n  public int X\n  {\n    get { return _x; }\n    set { _x = value; }\n  }\n  void F()\n  {\n    X = 5;\n    int y = X;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:4:14", "Property to Method(s)");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "P.cs") + ":\nclass C\n{\nint _x;\npublic void SetX(int value)\n{\n_x = value;\n}\npublic int GetX()\n{\nreturn _x;\n}\nvoid F()\n{\nSetX(5);\nint y = GetX();\n}\n}", TrimLines(output));
		}

		/// <summary>
		/// Safe Rename, on a public method's name, renames it (the options' prefix, New) and puts before it a method of the old
		/// name that calls it, marked obsolete and hidden from the editor's lists, importing System.ComponentModel.
		/// </summary>
		[Fact]
		public void SafeRename_KeepsTheOldNameAsAnObsoleteMethodThatCallsTheNewOne()
		{
			string solution = WriteOneFileSolution("S.cs", "class C\n{\n  public int F(int a)\n  {\n    return a * 2;\n  }\n}");

			string output = TrimLines(Run(solution, "SmartTagExecute", "A/S.cs:3:14", "Safe Rename"));

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "S.cs") + ":\nusing System.ComponentModel;\nclass C\n{\n", output);
			Assert.Contains("\n[System.Obsolete(\"Use NewF instead.\")]\n[EditorBrowsable(EditorBrowsableState.Never)]\npublic int F(int a)\n{\nreturn NewF(a);\n}\npublic int NewF(int a)\n{\nreturn a * 2;\n}\n}", output);
		}
	}
}
