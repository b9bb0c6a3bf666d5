using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Use Const (Refactor_DefineDirectives) on a C++ macro, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// The const takes C++'s name of the macro's type: a number's type taken from its value is the language's name of
		/// it (it was System.Int32), a signed number has its number's type (it was System.Object), and a string is a
		/// pointer to char (the pointer had no base type, and the generator wrote plain char).
		/// </summary>
		[Fact]
		public void UseConst_DeclaresTheMacroWithItsCppType()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Sizes.cpp");
			File.WriteAllText(file, "#define SIZE 10\n#define NEG -5\n#define NAME \"abc\"\nint Get()\n{\n  return SIZE + NEG;\n}\n");

			Assert.Contains("\nint const SIZE = 10;\n#define NEG -5\n", Run(file, "SmartTagExecute", "1:3", "Use Const").Replace("\r\n", "\n"));
			Assert.Contains("\n#define SIZE 10\nint const NEG = -5;\n", Run(file, "SmartTagExecute", "2:3", "Use Const").Replace("\r\n", "\n"));
			Assert.Contains("\n#define NEG -5\nchar *const NAME = \"abc\";\n", Run(file, "SmartTagExecute", "3:3", "Use Const").Replace("\r\n", "\n"));
		}
	}
}
