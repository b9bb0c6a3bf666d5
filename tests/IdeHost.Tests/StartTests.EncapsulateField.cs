using System.IO;
using System.Linq;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Encapsulate Field (Refactor_Declarations) on a field used in another file of the project.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Encapsulate Field on a public field puts its property among the class's members, indented as they are, and reads
		/// the field through the property in another file of the project that no editor shows (044's restorer finds the
		/// qualified reference the search hands, 029 writes a change of a file with no document).
		/// </summary>
		[Fact]
		public void EncapsulateField_ChangesTheUseInAnUnopenedFile_AndIndentsTheProperty()
		{
			string solution = WriteOneFileSolution("C.cs", "public class C\n{\n  public int count;\n}");
			File.WriteAllText(Path.Combine(_Home, "A", "Q.cs"), "class Q\n{\n  int F(C c)\n  {\n    return c.count;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/C.cs:3:15", "Encapsulate Field").Replace("\r\n", "\n");

			string[] c = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "C.cs"))).Split('\n');
			string property = c.First(line => line.Contains("public int Count"));
			string field = c.First(line => line.Contains("private int count;"));
			Assert.StartsWith(" ", property);
			Assert.Equal(field.Length - field.TrimStart().Length, property.Length - property.TrimStart().Length);
			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Q.cs"), output);
			string q = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "Q.cs")));
			Assert.Contains("return c.Count;", q);
		}
	}
}
