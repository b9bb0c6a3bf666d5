using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's deep declare (DeepDeclareEngine): the members a newly declared type is used with, declared with it.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Enum declares into the new file the element its use names. The type declared was found by none of its
		/// uses: the stand-in's buffer never read as modified (the core took the edited file's symbols from the cache
		/// written while it was empty), the resolver kept, for the whole Smart Tag Execute, the failed lookup of the type's
		/// name made before it existed, and the type search passed over a type named as a qualifier (Shade.Dark).
		/// </summary>
		[Fact]
		public void DeclareEnum_DeclaresTheElementItsUseNames()
		{
			string solution = WriteOneFileSolution("E.cs", "using System;\nclass C\n{\n    public void Use()\n    {\n        Shade s = Shade.Dark;\n    }\n}\n");

			string declared = TextOf(Run(solution, "SmartTagExecute", "A/E.cs:6:9", "Declare Enum"), "Shade.cs");

			Assert.Contains("public enum Shade\n{\n    Dark\n", declared);
		}

		/// <summary>
		/// Declare Enum declares each element its uses name, not only the first: the resolver's full-name cache kept, for the
		/// whole Smart Tag Execute, the enumeration's symbol from before the first element was inserted, which had left its
		/// file when that file's symbols were rebuilt, so the later elements found no enumeration to go in.
		/// </summary>
		[Fact]
		public void DeclareEnum_DeclaresEveryElementItsUsesName()
		{
			string solution = WriteOneFileSolution("E.cs", "using System;\nclass C\n{\n    public void Use()\n    {\n        Shade s = Shade.Dark;\n        s = Shade.Light;\n    }\n}\n");

			string declared = TextOf(Run(solution, "SmartTagExecute", "A/E.cs:6:9", "Declare Enum"), "Shade.cs");

			Assert.Contains("{\n    Dark,\n    Light\n", declared);
		}

		/// <summary>
		/// Declare Enum in a file with no using of System adds it above before the deep declare, and the elements still go in:
		/// the parsed elements followed that edit with their ranges but not with their name ranges, so the uses were taken one
		/// line too high (one at the file's start).
		/// </summary>
		[Fact]
		public void DeclareEnum_DeclaresTheElementsAfterAddingTheUsing()
		{
			string solution = WriteOneFileSolution("E.cs", "class C\n{\n    public void Use()\n    {\n        Shade s = Shade.Dark;\n        s = Shade.Light;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/E.cs:5:9", "Declare Enum");

			Assert.Contains(":\nusing System;\nclass C\n", TextOf(output, "E.cs"));
			Assert.Contains("{\n    Dark,\n    Light\n", TextOf(output, "Shade.cs"));
		}
	}
}
