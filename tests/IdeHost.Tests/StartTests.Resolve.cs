using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>What the resolver finds for refactorings from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Introduce Local, on a call of a C++ file's own root-level function, declares the local with the function's
		/// return type (107's parser left the callee a plain element reference, and 044's file cache held none of the
		/// file's root elements, so the call resolved to nothing).
		/// </summary>
		[Fact]
		public void IntroduceLocal_OnACallOfTheCppFilesOwnFunction_DeclaresItsReturnType()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Call.cpp");
			File.WriteAllText(file, "int Twice(int a)\n{\n    return a * 2;\n}\nint f()\n{\n    return Twice(3) + 1;\n}\n");

			string output = Run(file, "SmartTagExecute", "7:12-7:20", "Introduce Local");

			Assert.Contains("int f()\n{\n    int twice = Twice(3);\n    return twice + 1;\n}\n", output.Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Merge Duplicate Variable Declarations, on the second `var a` of a function in a .js file and in an .html file's
		/// script, drops its `var` (044's file cache held none of a script's root elements, so no script scope was
		/// registered, and the restorer took no parsed initialized variable for the symbols' kind of it).
		/// </summary>
		[Fact]
		public void MergeDuplicateVariableDeclarations_InAScriptAndAPagesScript_DropsTheSecondVar()
		{
			Directory.CreateDirectory(_Home);
			string script = "function f() {\n    var a = 1;\n    var a = 2;\n    return a;\n}\n";
			string merged = "function f() {\n    var a = 1;\n    a = 2;\n    return a;\n}\n";
			string file = Path.Combine(_Home, "M.js");
			File.WriteAllText(file, script);
			string page = Path.Combine(_Home, "M.html");
			File.WriteAllText(page, "<html>\n<script type=\"text/javascript\">\n" + script + "</script>\n</html>\n");

			Assert.Contains(merged, Run(file, "SmartTagExecute", "3:9", "Merge Duplicate Variable Declarations").Replace("\r\n", "\n"));
			Assert.Contains("<script type=\"text/javascript\">\n" + merged + "</script>", Run(page, "SmartTagExecute", "5:9", "Merge Duplicate Variable Declarations").Replace("\r\n", "\n"));
		}
	}
}
