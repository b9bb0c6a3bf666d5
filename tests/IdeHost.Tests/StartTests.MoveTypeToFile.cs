using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Move Type to File (Refactor_Files) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Move Type to File on a second type's name takes the type out of its file and writes it into a file named for it, which the IDE's item operations open.</summary>
		[Fact]
		public void MoveTypeToFile_WritesTheTypeIntoAFileOfItsName()
		{
			string solution = WriteOneFileSolution("P.cs", "class Shape\n{\n    public int Area() { return 1; }\n}\nclass Circle\n{\n    public int R;\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:5:8", "Move Type to File").Replace("\r\n", "\n");

			string source = "Text of " + Path.Combine(_Home, "A", "P.cs") + ":\n", moved = "Text of " + Path.Combine(_Home, "A", "Circle.cs") + ":\n";
			Assert.Contains(source + "class Shape\n", output);
			Assert.DoesNotContain("class Circle", output.Substring(output.IndexOf(source), output.IndexOf(moved) - output.IndexOf(source)));
			Assert.Contains(moved + "class Circle\n{\n    public int R;\n}\n", output);
		}

		/// <summary>Move Type to File on a type outside any namespace writes its doc comment once, above it.</summary>
		[Fact]
		public void MoveTypeToFile_OutsideANamespace_WritesTheDocCommentOnce()
		{
			string solution = WriteOneFileSolution("P.cs", "class Shape\n{\n}\n/// <summary>A circle.</summary>\nclass Circle\n{\n    public int R;\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:5:8", "Move Type to File").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Circle.cs") + ":\n/// <summary>A circle.</summary>\nclass Circle\n{\n    public int R;\n}\n", output);
		}
	}
}
