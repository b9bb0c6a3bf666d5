using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>What the plug-ins' tool windows list once they are picked from the product's Tool Windows menu.</summary>
	public partial class StartTests
	{
		/// <summary>Writes the C# file into the home and shows the product's menu; gives the file's path.</summary>
		string WriteFileWithMenu(string name, string text)
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, name);
			File.WriteAllText(file, text);
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");
			return file;
		}

		/// <summary>
		/// 018's Unit Test Runner over a solution of an NUnit project lists the project's tests: the window's plug-in
		/// initializes as a designer's code ends, and its model asks the service for the solution's tests.
		/// </summary>
		[Fact]
		public void UnitTestRunnerWindow_ListsTheSolutionsTests()
		{
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");

			Run(UtSolution, "DevExpress|Tool Windows|Unit Test Runner");

			string rows = _Log.Replace("\r\n", "\n");
			Assert.Contains("Tool window Unit Test Runner row:   Fails [NotExecuted]\n", rows);
			Assert.Contains("Tool window Unit Test Runner row:   Passes [NotExecuted]\n", rows);
		}

		/// <summary>109's Expression Lab, shown with the caret in a loop's condition, shows that expression's tree.</summary>
		[Fact]
		public void ExpressionLabWindow_ShowsTheExpressionAtTheCaret()
		{
			string file = WriteFileWithMenu("Loop.cs", "class Loop\n{\n    int Count(int b)\n    {\n        int n = 0;\n        for (int i = 0; i < b; i++)\n            n++;\n        return n;\n    }\n}\n");

			Run(file, "DevExpress|Tool Windows|Expression Lab", "6:27");

			Assert.Contains("Tool window Expression Lab row: RelationalOperation: <\nTool window Expression Lab row:   ElementReferenceExpression: i\n"
				+ "Tool window Expression Lab row:   ElementReferenceExpression: b\n", _Log.Replace("\r\n", "\n"));
		}

		/// <summary>162's Metrics window names the rows of its code tree: the file, its namespace and its class (044's elements give their names).</summary>
		[Fact]
		public void MetricsWindow_NamesTheFileItsNamespaceAndClass()
		{
			string file = WriteFileWithMenu("Shop.cs", "namespace Store\n{\n    class Shop\n    {\n        int Total(int a) { return a; }\n    }\n}\n");

			Run(file, "DevExpress|Tool Windows|Metrics");

			Assert.Contains("Tool window Metrics row: " + file + "\nTool window Metrics row:   Store\nTool window Metrics row:     Shop\n", _Log.Replace("\r\n", "\n"));
		}
	}
}
