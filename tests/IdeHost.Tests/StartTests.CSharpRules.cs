using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's C# rules from the start: a code issue of a namespace, ForEach to Linq on an implicitly typed loop variable, Convert to System Type in a used home.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// The Code Issues window lists "Namespace name does not correspond to folder structure" once for a file in folder
		/// A/B whose namespaces X and X.Y don't match it: the searcher matched the namespace's file (the parsed tree) with
		/// the project's disk file that the engine checks by object, so the name range was empty and the issue dropped, and
		/// the outer namespace was not seen to hold the inner one.
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsTheInnermostNamespaceThatDoesNotMatchItsFolder()
		{
			string solution = WriteFolderSolution(Path.Combine("A", "B"), "namespace X\n{\n  namespace Y\n  {\n    public class F\n    {\n    }\n  }\n}\n");
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");
			WriteOption("Editor\\Code Analysis", "Code Issues", "General", "Enabled", "True", "SolutionWide", "True");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			string rows = _Log.Replace("\r\n", "\n");
			Assert.Contains("Tool window Code Issues row:   " + Path.Combine(_Home, "P", "A", "B", "F.cs") + "\n", rows);
			Assert.Single(Regex.Matches(rows, "Tool window Code Issues row: +Namespace name does not correspond to folder structure\n"));
		}

		/// <summary>
		/// ForEach to Linq is offered on a loop whose variable is declared with var: its rule asked every loop variable but
		/// a control variable for a declared type to check the collection's element type against.
		/// </summary>
		[Fact]
		public void ForEachToLinq_OnAnImplicitlyTypedLoopVariable_WritesTheQuery()
		{
			string solution = WriteOneFileSolution("V.cs", "using System.Collections.Generic;\nclass C\n{\n    void F(List<int> xs)\n    {\n        var r = new List<int>();\n        foreach (var x in xs)\n            if (x > 0)\n                r.Add(x);\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/V.cs:7:9", "ForEach to Linq").Replace("\r\n", "\n");

			Assert.Contains("        var r = new List<int>();\n        r = (from x in xs where x > 0 select x).ToList();\n    }\n", output);
		}

		/// <summary>
		/// Convert to System Type is offered on int in a home whose assembly cache an earlier run wrote: the metadata models
		/// are released once the first project is parsed, and a lookup made while another thread reloaded mscorlib's model
		/// found it not loaded and gave nothing.
		/// </summary>
		[Fact]
		public void ConvertToSystemType_InAHomeWithAnEarlierRunsAssemblyCache_ConvertsInt()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "T.cs");
			const string text = "class C\n{\n    int F()\n    {\n        return 1;\n    }\n}\n";
			WriteOption(@"Editor\Code Style", "Programming Style", "ProgrammingStyle", "UseBuiltInTypes", "False");
			File.WriteAllText(file, text);
			Run(file, "SmartTagExecute", "3:5", "Convert to System Type");
			File.WriteAllText(file, text);

			string output = Run(file, "SmartTagExecute", "3:5", "Convert to System Type").Replace("\r\n", "\n");

			Assert.Contains("    System.Int32 F()\n", output);
		}
	}
}
