using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings on a C++ function's locals, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Rename, on a local of a lone .cpp file and of a .vcxproj's file, renames its declaration and its use; Inline Temp,
		/// on an initialized local, puts its value in place of its use (107's parser left a declared local's name range
		/// empty, so the local references searcher and Inline Temp did not take the caret on the name).
		/// </summary>
		[Fact]
		public void RenameAndInlineTemp_TakeACppLocalByItsName()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "R.cpp");
			string text = "int Square(int a)\n{\n    int t = a * a;\n    return t + 1;\n}\n";
			File.WriteAllText(file, text);
			string solution = WriteCppSolution("S.cpp", text);

			string renamed = "int Square(int a)\n{\n    int total = a * a;\n    return total + 1;\n}\n";
			Assert.Contains(renamed, Run(file, "SmartTagExecute", "3:9-3:10", "Rename", "total").Replace("\r\n", "\n"));
			Assert.Contains(renamed, Run(solution, "SmartTagExecute", "App/S.cpp:3:9-3:10", "Rename", "total").Replace("\r\n", "\n"));
			File.WriteAllText(file, text);
			Assert.Contains("int Square(int a)\n{\n    return a * a + 1;\n}\n", Run(file, "SmartTagExecute", "3:9", "Inline Temp").Replace("\r\n", "\n"));
		}
	}
}
