using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Rename File to Match Type (Refactor_Files) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Rename File to Match Type on a class's name in a one-project solution renames its file, on disk and in the open
		/// view, to the class's name (the project item's name couldn't be set); on a C++ header, its source file too.
		/// </summary>
		[Fact]
		public void RenameFileToMatchType_RenamesTheFileToTheTypesName()
		{
			string solution = WriteOneFileSolution("Gadget.cs", "namespace A\n{\n    public class Widget\n    {\n        public int Size;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Gadget.cs:3:19", "Rename File to Match Type").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Widget.cs") + ":\nnamespace A\n{\n    public class Widget\n", output);
			Assert.True(File.Exists(Path.Combine(_Home, "A", "Widget.cs")) && !File.Exists(Path.Combine(_Home, "A", "Gadget.cs")));

			// A C++ header's companion source file goes with it (the view of the renamed file had lost its document).
			solution = WriteCppSolution("Gadget.h", "class Widget\n{\npublic:\n    int Size;\n};\n", "Gadget.cpp", "#include \"Gadget.h\"\nint Area(Widget w)\n{\n    return w.Size;\n}\n");
			Run(solution, "SmartTagExecute", "App/Gadget.h:1:8", "Rename File to Match Type");
			Assert.True(File.Exists(Path.Combine(_Home, "App", "Widget.h")) && File.Exists(Path.Combine(_Home, "App", "Widget.cpp")));
		}
	}
}
