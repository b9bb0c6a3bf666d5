using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Make Extension (Refactor_MakeExtensionMethod) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// On a static method of a class that holds no extensions, the picked target gets a new static class with the
		/// method as an extension of its parameter's type, and the call becomes a call on the argument (the new class's
		/// file was taken from the parameter that C#'s rewrite had taken out of the method, and the run threw).
		/// </summary>
		[Fact]
		public void MakeExtension_MovesTheMethodIntoANewStaticClass()
		{
			string solution = WriteOneFileSolution("E.cs", "class Point\n{\n    public int X;\n}\nclass Geometry\n{\n    public static int Twice(Point p)\n    {\n        return p.X * 2;\n    }\n    int Use(Point q)\n    {\n        return Twice(q);\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Make Extension", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/E.cs:7:23", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("\ninternal static class Extensions\n{\n    public static int Twice(this Point p)\n    {\n        return p.X * 2;\n    }\n}\nclass Geometry\n{\n    int Use(Point q)\n    {\n        return q.Twice();\n    }\n}\n", output);
		}
	}
}
